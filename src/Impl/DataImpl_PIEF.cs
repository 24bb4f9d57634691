namespace MIVELIX.DLL.Impl
{
    /// <summary>
    /// 数据实现类-PIEF(9)
    /// </summary>
    public class DataImpl_PIEF : DataAbstr
    {
    }
}
