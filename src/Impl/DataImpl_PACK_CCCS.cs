/*
 * Internal subclass of DataAbstr; adds nothing to inherited behavior.
 */
using MIVELIX.DLL.Comm;

namespace MIVELIX.DLL.Impl
{
    class DataImpl_PACK_CCCS : DataAbstr
    {

    }
}
