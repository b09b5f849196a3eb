using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmGHCppBD.Tests
{
    // Each test opens the stand-in application server on a free localhost port and goes through
    // KNmGHCpp as a client program does.
    public class KNmGHCppTests : IDisposable
    {
        private readonly string serverAddress;
        private ServiceHost host;
        private readonly KNmGHCpp server = new KNmGHCpp();
        private object dataOut;
        private string error;

        public KNmGHCppTests()
        {
            // Port 0 makes the OS pick a free port, and the listener stops at once so the host can
            // bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            serverAddress = "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Reopen();
        }

        private void Reopen()
        {
            if (host != null)
            {
                // Closing the host ends its per-session AppServer instances, and with them each
                // session's user and company.
                host.Close();
            }
            host = AppServer.AppServer.Open("net.tcp://" + serverAddress + "/KNmGHCpp");
        }

        private int Login(string user)
        {
            server.Set_Appserver(serverAddress, "KNmGHCpp");
            return server.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        public void Dispose()
        {
            server.Dispose();
            host.Close();
        }

        [Fact]
        public void ProgramLogin_ReturnsTheServersAnswerOrTheConnectionError()
        {
            Assert.Equal(0, Login("ana"));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal(1, Login(""));
            Assert.Equal("Usuario requerido", error);
            // With the host closed, the login is expected to return 0 with dataOut 0 and an error
            // text rather than throw.
            host.Close();
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void AS_GetRecords_WrapsParamsAndClearsThemAfterwards()
        {
            Login("ana");
            object parameters = 5;
            object ownerData = "o";
            int recsOut;
            // Worked example: the null CommandText shows as '' and parameters 5 arrives wrapped as
            // {5}, so RecsOut is Params.Length, which is 1. The empty company gives the two spaces
            // after ana. Afterwards parameters is expected to be an empty string.
            object result = server.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal("ana  AS_GetRecords 'Empleados' -1 0 '' {5} 'o'", result);
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_ApplyUpdates_ReturnsDBNullForNullAndTheOwnerData()
        {
            Login("ana");
            object ownerData = "o";
            int errorCount;
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Empleados", "delta", 3, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal("ana  AS_ApplyUpdates 'Empleados' 'delta' 3 'o'", ownerData);
        }

        [Fact]
        public void ProviderCalls_ReachTheServerWithTheirValues()
        {
            Login("ana");
            object ownerData = "o";
            object parameters = 7;
            // DBNull.Value as Data is expected to arrive as a one-element array holding an empty
            // string.
            Assert.Equal("ana  AS_DataRequest 'P' {''}", server.AS_DataRequest("P", DBNull.Value));
            Assert.Equal("ana  AS_GetProviderNames", server.AS_GetProviderNames());
            Assert.Equal("ana  AS_GetParams 'P' 'o'", server.AS_GetParams("P", ref ownerData));
            Assert.Equal("ana  AS_RowRequest 'P' 2 1 'o'", server.AS_RowRequest("P", 2, 1, ref ownerData));
            server.AS_Execute("P", "cmd", ref parameters, ref ownerData);
            Assert.Equal("ana  AS_Execute 'P' 'cmd' 7 'o'", ownerData);
        }

        [Fact]
        public void BridgeCalls_ReachTheServerWithTheirValues()
        {
            Login("ana");
            Assert.Equal(2, server.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "ana  Generic {'a', 1}" }, dataOut);
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            server.ActualizarSalidas("P01");
            server.BuscarPathProgramaArreglo(new object[] { "P01" }, "x", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "ana  BuscarPathProgramaArreglo {'P01'} 'x' 'A' 'ana'" }, dataOut);
            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
            server.AsignaEmpresa(new object[] { "E1" });
            Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            // AsignaEmpresa set the session's company to E1, which fills the gap after ana.
            Assert.Equal(new object[] { "ana E1 EjecutarSQL {'select 1'}" }, dataOut);
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia vacia", error);
        }

        [Fact]
        public void Errors_ComeBackAsCOMExceptions()
        {
            server.Set_Appserver(serverAddress, "KNmGHCpp");
            Assert.Equal("Sesion no iniciada", Assert.Throws<COMException>(() => server.AS_GetProviderNames()).Message);
            Login("ana");
            COMException ex = Assert.Throws<COMException>(() => server.BuscarPathProgramaArreglo("P01", "", "", "", out dataOut));
            Assert.StartsWith("System.InvalidCastException", ex.Message);
        }

        [Fact]
        public void LostConnection_ReconnectsWhereTheCodeSaysSo()
        {
            Login("ana");
            // Keeps the channel that the client's private field com holds before the reopen.
            IClientChannel lost = (IClientChannel)typeof(KNmGHCpp).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            Reopen();
            object parameters = 5;
            object ownerData = "o";
            int recsOut;
            Assert.Equal("ana  AS_GetRecords 'P' 1 0 '' {5} 'o'", server.AS_GetRecords("P", 1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal(CommunicationState.Closed, lost.State);
            Reopen();
            Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana  EjecutarSQL {'select 1'}" }, dataOut);
            Reopen();
            // Generic and AS_Execute are expected not to reconnect: after a reopen both throw a
            // COMException.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out dataOut)).Message);
            Reopen();
            Assert.Throws<COMException>(() => server.AS_Execute("P", "cmd", ref parameters, ref ownerData));
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            new KNmGHCpp().Dispose();
            Login("ana");
            server.Dispose();
            // A call after Dispose is expected to fail as a COMException.
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }
    }
}
