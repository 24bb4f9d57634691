namespace MIVELIX.DLL.Impl
{
    /// <summary>
    /// OCV2(5.4)
    /// </summary>
    public class DataImpl_OCV2:DataAbstr
    {
    }
}
