namespace MIVELIX.DLL.Impl
{
    /// <summary>
    /// 数据实现类-TTS(7)
    /// </summary>
    public class DataImpl_TSS : DataAbstr
    {
    }
}
