/*
 * Public subclass of DataAbstr with no members of its own.
 */
using MIVELIX.DLL.Comm;

namespace MIVELIX.DLL.Impl
{
    public class DataImpl_CCD_FQ : DataAbstr
    {
    }
}
