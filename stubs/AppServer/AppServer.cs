// Stand-in for the app server, which with its database can't be had here. It serves the contract
// that AppServerProxy calls on NetTcp and computes every answer from the call's own input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IAppServerContract
    {
        // The login pair given at the start, and the deltas applied during the run by provider.
        static string User;
        static string Password;
        static Dictionary<string, List<object>> Kept = new Dictionary<string, List<object>>();
        bool logged;

        static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("AppServer stand-in listening on net.tcp://localhost:" + args[0] + "/KBpGaaboWCF");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public static ServiceHost Start(int port, string user, string password)
        {
            User = user;
            Password = password;
            ServiceHost host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IAppServerContract), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/KBpGaaboWCF");
            host.Open();
            return host;
        }

        // Every operation but ProgramLogin needs a logged in session, and the AS_ ones a provider.
        void Check(string ProviderName = "-")
        {
            if (!logged)
                throw new FaultException("La sesión no ha iniciado: ingrese primero");
            if (string.IsNullOrEmpty(ProviderName))
                throw new FaultException("Falta el nombre del proveedor");
        }

        // A list is answered with its length, so that { "" } differs from an empty one.
        static string Text(object[] items)
        {
            return items.Length + ":" + string.Join(",", items);
        }

        // Callers hold the lock on Kept.
        List<object> Rows(string ProviderName)
        {
            if (!Kept.ContainsKey(ProviderName))
                Kept[ProviderName] = new List<object>();
            return Kept[ProviderName];
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Check(ProviderName);
            lock (Kept)
                Rows(ProviderName).Add(Delta);
            Console.WriteLine("AS_ApplyUpdates " + ProviderName + " " + Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Check(ProviderName);
            lock (Kept)
            {
                List<object> rows = Rows(ProviderName);
                RecsOut = rows.Count;
                return (CommandText ?? "(null)") + "|" + Text(Params) + "|" + Text(rows.ToArray());
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Check(ProviderName);
            return ProviderName + "|" + Text(Data);
        }

        public object AS_GetProviderNames()
        {
            Check();
            lock (Kept)
                return string.Join(",", Kept.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Check(ProviderName);
            return ProviderName + "|" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Check(ProviderName);
            return ProviderName + "|" + Row + "|" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Check(ProviderName);
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("Falta el comando");
            Console.WriteLine("AS_Execute " + ProviderName + " " + CommandText + " " + Params);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            logged = User.Equals(pDataIN[0]) && Password.Equals(pDataIN[1]);
            pDataOUT = logged ? new object[] { User } : new object[0];
            pStError = logged ? "" : "Usuario o contraseña errados";
            return logged ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Check();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Check();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Check();
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Check();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Check();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Check();
            Console.WriteLine("AsignaEmpresa " + string.Join(",", pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Check();
            if (string.IsNullOrEmpty(pDataIN[0] as string))
                throw new FaultException("Falta el texto SQL");
            Console.WriteLine("EjecutarSQL " + pDataIN[0]);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
