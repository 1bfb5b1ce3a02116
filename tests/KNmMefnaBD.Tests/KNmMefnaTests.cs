using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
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

            Assert.Equal(1, Login("mala", out data, out error));
            Assert.Equal(new object[0], data);
            Assert.Contains("incorrectos", error);
        }
    }
}
