namespace MIVELIX.DLL.Impl
{
    /// <summary>
    /// DEG(5.8)
    /// </summary>
    public class DataImpl_DEG : DataAbstr
    {
    }
}
