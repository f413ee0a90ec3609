// Stand-in for the IAppServer interface of the MIDAS (DataSnap) type library, which no registry serves:
// only the AS_* members that KNmAcEncBD.KNmAcEnc implements.
using System;

namespace Midas
{
    public interface IAppServer
    {
        Object AS_ApplyUpdates(String ProviderName, Object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref Object OwnerData);
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData);
        Object AS_DataRequest(String ProviderName, Object Data);
        Object AS_GetProviderNames();
        Object AS_GetParams(String ProviderName, ref Object OwnerData);
        Object AS_RowRequest(String ProviderName, Object Row, int RequestType, ref Object OwnerData);
        void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData);
    }
}
