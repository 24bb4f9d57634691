namespace MIVELIX.DLL.Impl
{
    /// <summary>
    /// WID-AOI外观(12)
    /// </summary>
    public class DataImpl_WID : DataAbstr
    {
    }
}
