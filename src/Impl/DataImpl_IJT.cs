namespace MIVELIX.DLL.Impl
{
    /// <summary>
    /// 数据实现类-IJT(8)
    /// </summary>
    public class DataImpl_IJT : DataAbstr
    {
    }
}
