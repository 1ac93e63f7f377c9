namespace KNmCrplaBD.ServiceReference {
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmCrplaWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmCrplaWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmCrplaWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmCrplaWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmCrplaWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmCrplaWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/AS_GetParams", ReplyAction="http://kactus/IKNmCrplaWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmCrplaWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/AS_Execute", ReplyAction="http://kactus/IKNmCrplaWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/ProgramLogin", ReplyAction="http://kactus/IKNmCrplaWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/Generic", ReplyAction="http://kactus/IKNmCrplaWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmCrplaWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmCrplaWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmCrplaWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/GenerarRMT", ReplyAction="http://kactus/IKNmCrplaWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmCrplaWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCrplaWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmCrplaWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
