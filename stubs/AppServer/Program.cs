// Stand-in for the WCF application server behind IAppServerContract, whose database, providers and
// SQL can't be had here. Runs under Mono: mono AppServer.exe PORT USER PASSWORD. Each answer is
// computed from the call's input; provider rows are kept in memory, shared by all sessions.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;

[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
public class AppServer : IAppServerContract
{
    static string user, password;
    static readonly Dictionary<string, List<object>> providers = new Dictionary<string, List<object>>();
    bool loggedIn;

    public static void Main(string[] args)
    {
        user = args[1]; password = args[2];
        var host = new ServiceHost(typeof(AppServer));
        host.AddServiceEndpoint(typeof(IAppServerContract), new NetTcpBinding(SecurityMode.None),
            "net.tcp://127.0.0.1:" + args[0] + "/KNmHctorWCF");
        host.Description.Behaviors.Add(new MonoWorkarounds());
        foreach (var operation in host.Description.Endpoints[0].Contract.Operations)
        {
            operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
            operation.Behaviors.Add(new MonoWorkarounds.KnownObjectArrays(operation));
        }
        host.Open();
        Console.WriteLine("listening on port " + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    void CheckLogin()
    {
        if (!loggedIn) throw new FaultException("La sesion no ha iniciado con ProgramLogin");
    }

    List<object> Rows(string ProviderName)
    {
        lock (providers)
        {
            if (!providers.ContainsKey(ProviderName)) providers[ProviderName] = new List<object>();
            return providers[ProviderName];
        }
    }

    public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
    {
        loggedIn = pDataIN.Length == 2 && Equals(pDataIN[0], user) && Equals(pDataIN[1], password);
        pDataOUT = loggedIn ? new object[] { user } : null;
        pStError = loggedIn ? "" : "Usuario o clave incorrectos";
        return loggedIn ? 0 : 1;
    }

    public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
    {
        CheckLogin();
        var rows = Rows(ProviderName);
        lock (rows) rows.AddRange((object[])Delta);
        ErrorCount = 0;
        return null;
    }

    public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
    {
        CheckLogin();
        List<object> rows;
        lock (providers)
            if (!providers.TryGetValue(ProviderName, out rows)) throw new FaultException("Proveedor desconocido: " + ProviderName);
        lock (rows)
        {
            var records = (Count == -1 ? rows : rows.Take(Count)).ToArray();
            RecsOut = records.Length;
            return records;
        }
    }

    public object AS_DataRequest(string ProviderName, object[] Data) { CheckLogin(); return Data; }

    public object AS_GetProviderNames()
    {
        CheckLogin();
        lock (providers) return string.Join(",", providers.Keys);
    }

    public object AS_GetParams(string ProviderName, ref object OwnerData) { CheckLogin(); return ProviderName; }

    public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) { CheckLogin(); return Row; }

    public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
    {
        CheckLogin();
        var rows = Rows(ProviderName);
        lock (rows) { Params = rows.Count; rows.Clear(); }
    }

    public int Generic(object[] pDataIN, out object[] pDataOUT)
    {
        CheckLogin();
        pDataOUT = pDataIN;
        return pDataIN.Length;
    }

    public DateTime BuscarFechaServidor() { CheckLogin(); return DateTime.Now; }

    public void ActualizarSalidas(string pStCodProg) { CheckLogin(); Console.WriteLine("ActualizarSalidas " + pStCodProg); }

    public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
    {
        CheckLogin();
        pDataOUT = pArrPrograma.Select(p => (object)(p + " " + pStParams)).ToArray();
    }

    public int GenerarRMT(object[] pDataIN) { CheckLogin(); return pDataIN.Length; }

    public void AsignaEmpresa(object[] pDataIN) { CheckLogin(); Console.WriteLine("AsignaEmpresa " + string.Join(",", pDataIN)); }

    public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
    {
        CheckLogin();
        pDataOUT = pDataIN;
        pStError = string.IsNullOrEmpty(pDataIN[0] as string) ? "La sentencia SQL esta vacia" : "";
        return pStError == "" ? 0 : 1;
    }
}

// Works around two faults of Mono's WCF: it ignores [ServiceKnownType] for synchronous operations,
// and it sends a service's fault without RelatesTo and with an empty fault code.
class MonoWorkarounds : IServiceBehavior, IErrorHandler
{
    public class KnownObjectArrays : DataContractSerializerOperationBehavior
    {
        public KnownObjectArrays(OperationDescription operation) : base(operation) { }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }).ToList());
        }
    }

    public void Validate(ServiceDescription description, ServiceHostBase host) { }

    public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

    public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
    {
        foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers) dispatcher.ErrorHandlers.Add(this);
    }

    public bool HandleError(Exception error) { return true; }

    public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
    {
        var code = new FaultCode("Sender", "http://www.w3.org/2003/05/soap-envelope");
        fault = Message.CreateMessage(version, MessageFault.CreateFault(code, error.Message), null);
        fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
    }
}
