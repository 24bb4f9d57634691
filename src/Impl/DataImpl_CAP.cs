namespace MIVELIX.DLL.Impl
{
    /// <summary>
    /// CAP(5.10)
    /// </summary>
    public class DataImpl_CAP : DataAbstr
    {
    }
}
