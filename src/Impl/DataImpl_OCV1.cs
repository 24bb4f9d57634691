namespace MIVELIX.DLL.Impl
{
    /// <summary>
    /// OCV1(5.4)
    /// </summary>
    public class DataImpl_OCV1:DataAbstr
    {
    }
}
