namespace MIVELIX.DLL.Impl
{
    /// <summary>
    /// OCV3(5.3)
    /// </summary>
    public class DataImpl_OCV3:DataAbstr
    {
    }
}
