// Stand-in for the application server that KNmMefna's channel reaches: a plain WCF host of
// IKNmMefnaWCF that checks one account, keeps provider rows in memory and echoes the rest.
// Usage: mono AppServer.exe PORT USER PASSWORD
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmMefnaBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// Mono sends a FaultException's own text to the client only with exception details on.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmMefnaWCF
    {
        static string accountUser;
        static string accountPassword;
        static Dictionary<string, List<object>> rows = new Dictionary<string, List<object>>();
        static Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// User who logged in on this session; null until then.
        /// </summary>
        string user;

        /// <summary>
        /// Milliseconds that the next logged-in call waits before it does its work, as a slow
        /// server would; a test sets it.
        /// </summary>
        public static int NextCallDelay;

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("AppServer listening on net.tcp://localhost:" + args[0] + "/KNmMefnaWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens the host at net.tcp://localhost:PORT/KNmMefnaWCF for the given account.
        /// </summary>
        public static ServiceHost Open(int port, string user, string password)
        {
            accountUser = user;
            accountPassword = password;
            ServiceHost host = new ServiceHost(typeof(AppServer));
            var endpoint = host.AddServiceEndpoint(typeof(IKNmMefnaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmMefnaWCF");
            KnownTypesBehavior.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        /// <summary>
        /// Prints the call and refuses it on a session that has not logged in.
        /// </summary>
        void Call(string operation)
        {
            Console.WriteLine(operation + " " + (user ?? "(no login)"));
            if (user == null) throw new FaultException("No ha iniciado sesión: llame a ProgramLogin antes de " + operation);
            Thread.Sleep(Interlocked.Exchange(ref NextCallDelay, 0));
        }

        static List<object> Rows(string provider)
        {
            List<object> list;
            if (!rows.TryGetValue(provider, out list)) rows[provider] = list = new List<object>();
            return list;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + (pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] : ""));
            if (pDataIN != null && pDataIN.Length >= 2 && Equals(pDataIN[0], accountUser) && Equals(pDataIN[1], accountPassword))
            {
                user = accountUser;
                pDataOUT = new object[] { user };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o contraseña incorrectos";
            return 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates");
            lock (rows) Rows(ProviderName).AddRange((object[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords");
            object[] result;
            lock (rows)
            {
                List<object> list = Rows(ProviderName);
                result = (Count == -1 ? list : list.Take(Count)).ToArray();
                parameters[ProviderName] = Params;
            }
            RecsOut = result.Length;
            return result;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest");
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (rows) return string.Join(",", rows.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams");
            object kept;
            lock (rows) parameters.TryGetValue(ProviderName, out kept);
            return kept;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest");
            lock (rows) return Rows(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute");
            lock (rows) parameters[ProviderName] = Params;
            OwnerData = CommandText;
        }

        int Echo(string operation, object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call(operation);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            string error;
            return Echo("Generic", pDataIN, out pDataOUT, out error);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            string error;
            Echo("BuscarPathProgramaArreglo", pArrPrograma, out pDataOUT, out error);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Echo("EjecutarSQL", pDataIN, out pDataOUT, out pStError);
        }

        public int procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Echo("procesar", pDataIn, out pDataOut, out pStError);
        }

        public int progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Echo("progreso", pDataIn, out pDataOut, out pStError);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT");
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas");
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa");
        }
    }
}
