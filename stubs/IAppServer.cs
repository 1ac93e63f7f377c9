// Stand-in for the IAppServer data-provider interface of the Delphi MIDAS type library, which the
// COM caller's datasets call. The real one comes from a COM interop assembly that no registry
// serves; this holds only the members that KNmCrpla implements.
namespace Midas
{
    /// <summary>
    /// Data-provider calls of the COM caller's datasets.
    /// </summary>
    public interface IAppServer
    {
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData);
        object AS_DataRequest(string ProviderName, object Data);
        object AS_GetProviderNames();
        object AS_GetParams(string ProviderName, ref object OwnerData);
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    }
}
