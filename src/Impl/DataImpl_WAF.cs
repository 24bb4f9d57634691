namespace MIVELIX.DLL.Impl
{
    /// <summary>
    /// WAF(5.5)
    /// </summary>
    public class DataImpl_WAF:DataAbstr
    {
    }
}
