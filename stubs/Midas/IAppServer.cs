// Stand-in for the Midas.IAppServer interface of the MIDAS type library, which no package serves
// here. It holds only the seven members that KWfNefirBD.KWfNefir implements.
using System;

namespace Midas
{
    public interface IAppServer
    {
        Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData);

        Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData);

        Object AS_DataRequest(string ProviderName, Object Data);

        Object AS_GetProviderNames();

        Object AS_GetParams(string ProviderName, ref Object OwnerData);

        Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData);

        void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData);
    }
}
