using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KNmMefnaBD;
using Xunit;

namespace KNmMefnaBD.Tests
{
    /// <summary>
    /// Each test opens the stand-in application server in this process on a free loopback port
    /// and uses KNmMefna as a COM client does.
    /// </summary>
    public class KNmMefnaTests : IDisposable
    {
        const string User = "ana";
        const string Password = "secreto";
        int port = FreePort();
        ServiceHost host;
        KNmMefna bridge = new KNmMefna();

        public KNmMefnaTests()
        {
            host = AppServer.AppServer.Open(port, User, Password);
        }

        public void Dispose()
        {
            host.Abort();
        }

        static int FreePort()
        {
            // Port 0 lets the system choose a free port, and the listener is stopped so that the
            // host can bind the same number.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        int Login(string password, out object data, out string error)
        {
            bridge.Set_Appserver("localhost:" + port, "KNmMefnaWCF");
            return bridge.ProgramLogin(new object[] { User, password }, out data, out error);
        }

        [Fact]
        public void ProgramLogin_ChecksTheAccount()
        {
            object data;
            string error;
            Assert.Equal(0, Login(Password, out data, out error));
            Assert.Equal(new object[] { User }, data);
            Assert.Equal("", error);

            // A wrong password gets the server's refusal: code 1, an empty array and a message
            // containing incorrectos.
            Assert.Equal(1, Login("mala", out data, out error));
            Assert.Equal(new object[0], data);
            Assert.Contains("incorrectos", error);
        }

        void LogIn()
        {
            object data;
            string error;
            Assert.Equal(0, Login(Password, out data, out error));
        }

        void RestartServer()
        {
            host.Abort();
            host = AppServer.AppServer.Open(port, User, Password);
        }

        [Fact]
        public void ProviderData_GoesThroughIAppServer()
        {
            LogIn();
            Midas.IAppServer server = bridge;
            int errors, recs;
            object owner = null;
            // The server returns null here, and the assertion expects the bridge to hand that back
            // as DBNull.Value.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("clientes", new object[] { "1;Ana", "2;Luis", "3;Eva" }, 0, out errors, ref owner));
            Assert.Equal(0, errors);

            object parameters = DBNull.Value;
            // Count 2 takes the first two of three rows. The server keeps Params as sent, and
            // AS_GetParams then gives { "" }, so DBNull.Value is expected to travel as a
            // one-element array holding "" and to come back in parameters as "".
            Assert.Equal(new object[] { "1;Ana", "2;Luis" }, server.AS_GetRecords("clientes", 2, out recs, 0, null, ref parameters, ref owner));
            Assert.Equal(2, recs);
            Assert.Equal("", parameters);
            Assert.Equal(new object[] { "" }, server.AS_GetParams("clientes", ref owner));

            parameters = 7;
            server.AS_GetRecords("clientes", -1, out recs, 0, "", ref parameters, ref owner);
            Assert.Equal(3, recs);
            Assert.Equal(new object[] { 7 }, server.AS_GetParams("clientes", ref owner));

            // Row goes through Convert.ToInt32 and serves as a zero-based index, so 1 gives the
            // second row.
            Assert.Equal("2;Luis", server.AS_RowRequest("clientes", 1, 0, ref owner));
            // The test checks Contains rather than Equal because provider rows are static, and
            // other tests in this process add reconexion and lenta.
            Assert.Contains("clientes", ((string)server.AS_GetProviderNames()).Split(','));
            Assert.Equal(new object[] { "" }, server.AS_DataRequest("clientes", DBNull.Value));

            object execParams = new object[] { 1 };
            server.AS_Execute("clientes", "select 1", ref execParams, ref owner);
            Assert.Equal("select 1", owner);
        }

        [Fact]
        public void ServerOperations_ForwardTheCallersValues()
        {
            LogIn();
            object[] input = { "a", 2 };
            object output;
            string error;
            Assert.Equal(1, bridge.Generic(DBNull.Value, out output));
            Assert.Equal(new object[] { "" }, output);

            Assert.Equal(2, bridge.EjecutarSQL(input, out output, out error));
            Assert.Equal(input, output);
            Assert.Equal("", error);
            Assert.Equal(2, bridge.procesar(input, out output, out error));
            Assert.Equal(input, output);
            Assert.Equal(2, bridge.progreso(input, out output, out error));
            Assert.Equal(input, output);
            bridge.BuscarPathProgramaArreglo(input, "p", "t", "u", out output);
            Assert.Equal(input, output);
            Assert.Equal(2, bridge.GenerarRMT(input));

            DateTime before = DateTime.Now.AddSeconds(-1);
            Assert.InRange(bridge.BuscarFechaServidor(), before, DateTime.Now.AddSeconds(1));
            bridge.ActualizarSalidas("P01");
            bridge.AsignaEmpresa(input);
        }

        [Fact]
        public void ServerFault_BecomesCOMExceptionWithoutRetry()
        {
            bridge.Set_Appserver("localhost:" + port, "KNmMefnaWCF");
            int recs;
            object parameters = DBNull.Value, owner = null;
            // Without ProgramLogin, the server's Call throws a FaultException, and its text is
            // expected inside a COMException.
            COMException ex = Assert.Throws<COMException>(() => bridge.AS_GetRecords("clientes", -1, out recs, 0, "", ref parameters, ref owner));
            Assert.Contains("No ha iniciado sesión", ex.Message);
        }

        [Fact]
        public void LostConnection_ReplaysTheLoginWhereTheCodeRetries()
        {
            int errors, recs;
            object output, owner = null, parameters = DBNull.Value;
            string error;
            LogIn();
            // The row goes into the server's static dictionary, so it outlasts RestartServer while
            // the session's login does not.
            bridge.AS_ApplyUpdates("reconexion", new object[] { "fila" }, 0, out errors, ref owner);
            RestartServer();
            // The new host holds no login for this client, so getting the row back expects the
            // bridge to log in again and repeat the read. EjecutarSQL below is expected to do the
            // same.
            Assert.Equal(new object[] { "fila" }, bridge.AS_GetRecords("reconexion", -1, out recs, 0, "", ref parameters, ref owner));
            RestartServer();
            Assert.Equal(1, bridge.EjecutarSQL(new object[] { "select" }, out output, out error));
            Assert.Equal(new object[] { "select" }, output);

            RestartServer();
            // Generic and, after a fresh login, AS_Execute are expected not to repeat. Instead,
            // the lost connection surfaces as a COMException that asks the user to log in again.
            COMException ex = Assert.Throws<COMException>(() => bridge.Generic(new object[] { 1 }, out output));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
            LogIn();
            RestartServer();
            Assert.Throws<COMException>(() => bridge.AS_Execute("reconexion", "x", ref parameters, ref owner));

            LogIn();
            host.Abort();
            // With no host listening, ProgramLogin is expected to return 0 and still fill error
            // with a non-empty text.
            Assert.Equal(0, bridge.ProgramLogin(new object[] { User, Password }, out output, out error));
            Assert.NotEmpty(error);
        }

        /// <summary>
        /// Makes the next call outlast the channel's timeout while the server still does it.
        /// </summary>
        void SlowNextCall()
        {
            // The private com field is read by reflection and its timeout set to one second. The
            // server then sleeps 2000 ms, and Interlocked.Exchange in Call resets the delay, so
            // only one call is slowed.
            object channel = typeof(KNmMefna).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bridge);
            ((IContextChannel)channel).OperationTimeout = TimeSpan.FromSeconds(1);
            AppServer.AppServer.NextCallDelay = 2000;
        }

        [Fact]
        public void Timeout_DoesNotSendAWriteAgain()
        {
            int errors, recs;
            object output, owner = null, parameters = DBNull.Value;
            string error;
            LogIn();
            SlowNextCall();
            // The client gives up after one second while the server still adds the row, and the
            // two-second sleep lets it finish.
            Assert.Throws<COMException>(() => bridge.AS_ApplyUpdates("lenta", new object[] { "fila" }, 0, out errors, ref owner));
            Thread.Sleep(2000);
            LogIn();
            // Exactly one fila is expected, so the timed-out write was not sent a second time.
            Assert.Equal(new object[] { "fila" }, bridge.AS_GetRecords("lenta", -1, out recs, 0, "", ref parameters, ref owner));

            SlowNextCall();
            // EjecutarSQL, which was repeated after a lost connection, is expected to fail rather
            // than repeat after a timeout.
            Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "insert" }, out output, out error));
        }

        [Fact]
        public void Misuse_ThatTheCodeChecksFor()
        {
            object output;
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
            LogIn();
            // A string where an array or DBNull.Value belongs gives InvalidCastException, not
            // COMException.
            Assert.Throws<InvalidCastException>(() => bridge.AS_DataRequest("clientes", "x"));
            Assert.Throws<InvalidCastException>(() => bridge.Generic("x", out output));
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            LogIn();
            bridge.Dispose();
            // After Dispose, later calls are expected to fail as COMException.
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
        }
    }
}
