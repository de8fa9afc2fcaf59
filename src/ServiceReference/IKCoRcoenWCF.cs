using System;
using System.ServiceModel;

namespace KCoRcoenBD.ServiceReference
{
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKCoRcoenWCF", SessionMode=SessionMode.Required)]
    public interface IKCoRcoenWCF
    {

        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKCoRcoenWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/AS_GetRecords", ReplyAction="http://kactus/IKCoRcoenWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/AS_DataRequest", ReplyAction="http://kactus/IKCoRcoenWCF/AS_DataRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKCoRcoenWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/AS_GetParams", ReplyAction="http://kactus/IKCoRcoenWCF/AS_GetParamsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName,ref object OwnerData);

        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/AS_RowRequest", ReplyAction="http://kactus/IKCoRcoenWCF/AS_RowRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName,object Row,int RequestType,ref object OwnerData);

        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/AS_Execute", ReplyAction="http://kactus/IKCoRcoenWCF/AS_ExecuteResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName,string CommandText,ref object Params,ref object OwnerData);

        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/ProgramLogin", ReplyAction="http://kactus/IKCoRcoenWCF/ProgramLoginResponse")]
        [ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/Generic", ReplyAction="http://kactus/IKCoRcoenWCF/GenericResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKCoRcoenWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();

        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/ActualizarSalidas", ReplyAction="http://kactus/IKCoRcoenWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKCoRcoenWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/GenerarRMT", ReplyAction="http://kactus/IKCoRcoenWCF/GenerarRMTResponse")]
        [ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/AsignaEmpresa", ReplyAction="http://kactus/IKCoRcoenWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [OperationContractAttribute(Action="http://kactus/IKCoRcoenWCF/EjecutarSQL", ReplyAction="http://kactus/IKCoRcoenWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
