// Stand-in for the application server behind IKNmEntidWCF, which is not to be had here. It hosts the
// contract on net.tcp://localhost:<port>/IKNmEntidWCF, writes one console line a call and answers
// from each call's own input. Run: mono AppServer.exe <port> [provider ...]
namespace AppServer
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using KNmEntidBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmEntidService : IKNmEntidWCF
    {
        static string[] providers = new string[0];

        /// <summary>
        /// Opens the host on the given port with the provider names that the AS_ calls know.
        /// </summary>
        public static ServiceHost Open(int port, params string[] providerNames)
        {
            providers = providerNames;
            ServiceHost host = new ServiceHost(typeof(KNmEntidService));
            host.AddServiceEndpoint(typeof(IKNmEntidWCF), new NetTcpBinding(SecurityMode.None),
                                    "net.tcp://localhost:" + port + "/IKNmEntidWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("AppServer escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        static void Log(string name, params object[] args)
        {
            Console.WriteLine(name + "(" + string.Join(", ", args.Select(Show)) + ")");
        }

        static string Show(object value)
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString(value) : "[" + string.Join(", ", items.Select(Show)) + "]";
        }

        static void Provider(string name)
        {
            if (!providers.Contains(name))
                throw new FaultException("Proveedor no registrado: " + name);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Provider(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Provider(ProviderName);
            RecsOut = Count;
            return CommandText;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            Provider(ProviderName);
            return Data[0];
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName, OwnerData);
            Provider(ProviderName);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Provider(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Provider(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", (object)pDataIN);
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "Usuario no informado";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
