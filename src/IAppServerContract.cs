/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://valrevia", ConfigurationName="ServiceReference.IKNmHctorWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
public interface IAppServerContract {
    
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/AS_ApplyUpdates", ReplyAction="http://valrevia/IKNmHctorWCF/AS_ApplyUpdatesResponse")]
    object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
    
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/AS_GetRecords", ReplyAction="http://valrevia/IKNmHctorWCF/AS_GetRecordsResponse")]
    object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
    
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/AS_DataRequest", ReplyAction="http://valrevia/IKNmHctorWCF/AS_DataRequestResponse")]
    object AS_DataRequest(string ProviderName, object[] Data);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/AS_GetProviderNames", ReplyAction="http://valrevia/IKNmHctorWCF/AS_GetProviderNamesResponse")]
    object AS_GetProviderNames();
    
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/AS_GetParams", ReplyAction="http://valrevia/IKNmHctorWCF/AS_GetParamsResponse")]
    object AS_GetParams(string ProviderName, ref object OwnerData);
    
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/AS_RowRequest", ReplyAction="http://valrevia/IKNmHctorWCF/AS_RowRequestResponse")]
    object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
    
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/AS_Execute", ReplyAction="http://valrevia/IKNmHctorWCF/AS_ExecuteResponse")]
    void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/ProgramLogin", ReplyAction="http://valrevia/IKNmHctorWCF/ProgramLoginResponse")]
    int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
    
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/Generic", ReplyAction="http://valrevia/IKNmHctorWCF/GenericResponse")]
    int Generic(object[] pDataIN, out object[] pDataOUT);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/BuscarFechaServidor", ReplyAction="http://valrevia/IKNmHctorWCF/BuscarFechaServidorResponse")]
    System.DateTime BuscarFechaServidor();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/ActualizarSalidas", ReplyAction="http://valrevia/IKNmHctorWCF/ActualizarSalidasResponse")]
    void ActualizarSalidas(string pStCodProg);
    
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/BuscarPathProgramaArreglo", ReplyAction="http://valrevia/IKNmHctorWCF/BuscarPathProgramaArregloResponse")]
    void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
    
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/GenerarRMT", ReplyAction="http://valrevia/IKNmHctorWCF/GenerarRMTResponse")]
    int GenerarRMT(object[] pDataIN);
    
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/AsignaEmpresa", ReplyAction="http://valrevia/IKNmHctorWCF/AsignaEmpresaResponse")]
    void AsignaEmpresa(object[] pDataIN);
    
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKNmHctorWCF/EjecutarSQL", ReplyAction="http://valrevia/IKNmHctorWCF/EjecutarSQLResponse")]
    int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
}
