using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace AppServerBridge.Tests
{
    /// <summary>
    /// Drives AppServerProxy as its host does, Set_Appserver then ProgramLogin, against the app
    /// server's stand-in hosted in this process on a loopback port.
    /// </summary>
    public class AppServerProxyTests : IDisposable
    {
        int port;
        ServiceHost host;
        AppServerProxy proxy;
        /// <summary>
        /// Passed by ref to every AS_ call that takes owner data; it starts as null in each test
        /// because each test gets a new instance.
        /// </summary>
        object ownerData = null;

        public AppServerProxyTests()
        {
            // Binding to port 0 makes the OS pick a free loopback port; the port is read and then
            // released so the host can open on it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.AppServer.Start(port, "admin", "secreto");
            proxy = Connect();
        }

        public void Dispose()
        {
            proxy.Dispose();
            host.Abort();
        }

        AppServerProxy Connect()
        {
            AppServerProxy connected = new AppServerProxy();
            connected.Set_Appserver("localhost", port.ToString());
            object dataOut;
            string txtError;
            Assert.Equal(0, connected.ProgramLogin(new object[] { "admin", "secreto" }, out dataOut, out txtError));
            return connected;
        }

        // Drops every session, as a server restart does.
        void Restart()
        {
            host.Abort();
            host = AppServer.AppServer.Start(port, "admin", "secreto");
        }

        // What the stand-in wrote on its console during the call. The reply is lost, if asked,
        // once the stand-in has written its first line.
        string Printed(Action call, bool replyLost = false)
        {
            TextWriter console = Console.Out;
            ServerLog printed = new ServerLog();
            if (replyLost)
                printed.Lost = Restart;
            Console.SetOut(printed);
            try
            {
                call();
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        class ServerLog : StringWriter
        {
            public Action Lost;

            public override void WriteLine(string value)
            {
                base.WriteLine(value);
                Action lost = Lost;
                Lost = null;
                if (lost != null)
                    lost();
            }
        }

        /// <summary>
        /// Count -1 and Options 0 as in the example client; recsOut is dropped.
        /// </summary>
        object GetRecords(AppServerProxy caller, string provider, string command, ref object param)
        {
            int recsOut;
            return caller.AS_GetRecords(provider, -1, out recsOut, 0, command, ref param, ref ownerData);
        }

        [Fact]
        public void LoginGivesTheUserOrTheServersText()
        {
            object dataOut;
            string txtError;
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "admin", "secreto" }, out dataOut, out txtError));
            Assert.Equal(new object[] { "admin" }, dataOut);
            Assert.Equal(1, proxy.ProgramLogin(new object[] { "admin", "mala" }, out dataOut, out txtError));
            Assert.Equal("Usuario o contraseña errados", txtError);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            proxy.Dispose();
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }

        [Fact]
        public void GetRecordsSendsTheCommandAndWrapsAScalar()
        {
            object param = 5;
            // Traced: the command "select"; the scalar 5 is sent as a one-element array, giving
            // "1:5"; no rows are kept for "clientes", giving "0:". The wrapped array also comes
            // back through ref param.
            Assert.Equal("select|1:5|0:", GetRecords(proxy, "clientes", "select", ref param));
            Assert.Equal(new object[] { 5 }, param);
        }

        [Fact]
        public void AppliedUpdatesAreReadBack()
        {
            int errorCount;
            Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("pedidos", "fila1", 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            int recsOut;
            object param = new object[0];
            // An empty command leaves the first part empty, empty params give "0:", and the single
            // applied delta gives "1:fila1".
            Assert.Equal("|0:|1:fila1", proxy.AS_GetRecords("pedidos", -1, out recsOut, 0, "", ref param, ref ownerData));
            Assert.Equal(1, recsOut);
        }

        [Fact]
        public void ProviderNamesListAppliedProviders()
        {
            int errorCount;
            proxy.AS_ApplyUpdates("facturas", "fila", 0, out errorCount, ref ownerData);
            // Contains rather than Equal, because Kept is static and keeps providers applied by
            // other tests in this process.
            Assert.Contains("facturas", ((string)proxy.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void DataRequestSendsTheData()
        {
            Assert.Equal("clientes|2:a,7", proxy.AS_DataRequest("clientes", new object[] { "a", 7 }));
        }

        [Fact]
        public void GetParamsSendsTheOwnerData()
        {
            ownerData = "dueño";
            Assert.Equal("clientes|dueño", proxy.AS_GetParams("clientes", ref ownerData));
        }

        [Fact]
        public void RowRequestSendsTheRow()
        {
            Assert.Equal("clientes|fila|2", proxy.AS_RowRequest("clientes", "fila", 2, ref ownerData));
        }

        [Fact]
        public void ExecuteReachesTheServer()
        {
            object param = "p";
            Assert.Contains("AS_Execute clientes borrar p", Printed(() => proxy.AS_Execute("clientes", "borrar", ref param, ref ownerData)));
        }

        [Fact]
        public void GenericHandsTheDataOn()
        {
            object dataOut;
            Assert.Equal(2, proxy.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, dataOut);
        }

        [Fact]
        public void ServerDateIsNow()
        {
            Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            Assert.Contains("ActualizarSalidas NOM001", Printed(() => proxy.ActualizarSalidas("NOM001")));
        }

        [Fact]
        public void ProgramPathsComeBackForEachProgram()
        {
            object dataOut;
            proxy.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "", "A", "admin", out dataOut);
            Assert.Equal(new object[] { "A/admin/NOM001", "A/admin/NOM002" }, dataOut);
        }

        [Fact]
        public void GenerarRMTCountsTheItems()
        {
            Assert.Equal(3, proxy.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresaReachesTheServer()
        {
            Assert.Contains("AsignaEmpresa 10,Kactus", Printed(() => proxy.AsignaEmpresa(new object[] { 10, "Kactus" })));
        }

        [Fact]
        public void EjecutarSQLHandsTheDataOn()
        {
            object dataOut;
            string error;
            Assert.Equal(2, proxy.EjecutarSQL(new object[] { "delete from t", 1 }, out dataOut, out error));
            Assert.Equal(new object[] { "delete from t", 1 }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void ServerFaultsComeAsCOMExceptionWithTheServersText()
        {
            AppServerProxy notLogged = new AppServerProxy();
            notLogged.Set_Appserver("localhost", port.ToString());
            Assert.Contains("La sesión no ha iniciado", Assert.Throws<COMException>(() => notLogged.AS_GetProviderNames()).Message);
            // This proxy is logged in; here it is the empty provider name that Check rejects.
            Assert.Contains("Falta el nombre del proveedor", Assert.Throws<COMException>(() => proxy.AS_GetParams("", ref ownerData)).Message);
            notLogged.Dispose();
        }

        [Fact]
        public void ArgumentsAreShapedForTheContract()
        {
            object param = DBNull.Value;
            Assert.Equal("|1:|0:", GetRecords(proxy, "clientes", null, ref param));
            Assert.Equal(new object[] { "" }, param);
            Assert.Equal("clientes|1:", proxy.AS_DataRequest("clientes", DBNull.Value));
            object dataOut;
            Assert.Equal(1, proxy.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            // A plain string Data is not wrapped the way Params of AS_GetRecords is: the proxy
            // throws InvalidCastException itself.
            Assert.Throws<InvalidCastException>(() => proxy.AS_DataRequest("clientes", "a"));
        }

        [Fact]
        public void LostSessionIsRebuiltAndOnlyReadsAreSentAgain()
        {
            AppServerProxy forGeneric = Connect();
            // Both proxy and forGeneric lose their sessions here.
            Restart();

            object param = "x";
            // The read succeeds after the restart; that needs a logged-in session, so the proxy
            // rebuilt it and sent the read again.
            Assert.Equal("select|1:x|0:", GetRecords(proxy, "clientes", "select", ref param));
            object dataOut;
            string error;
            // Generic is not repeated after the lost session; its failure reaches the caller as
            // COMException.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => forGeneric.Generic(new object[] { "a" }, out dataOut)).Message);

            // A write whose reply is lost has already run on the server, so it is not sent again.
            string printed = Printed(() => Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "insert into t" }, out dataOut, out error)), true);
            // Exactly one such line shows the insert ran once and was not sent again after its
            // reply was lost.
            Assert.Single(printed.Split('\n'), line => line.StartsWith("EjecutarSQL insert into t"));
            int errorCount;
            Printed(() => Assert.Throws<COMException>(() => proxy.AS_ApplyUpdates("remesas", "fila", 0, out errorCount, ref ownerData)), true);
            int recsOut;
            object none = new object[0];
            proxy.AS_GetRecords("remesas", -1, out recsOut, 0, "", ref none, ref ownerData);
            // A count of 1 shows the delta whose reply was lost was stored once and not applied
            // again; the restarted host kept it in static Kept.
            Assert.Equal(1, recsOut);
            // After these failures the proxy's session works again; one item gives 1.
            Assert.Equal(1, proxy.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        }
    }
}
