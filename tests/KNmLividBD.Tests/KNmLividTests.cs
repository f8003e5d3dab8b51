/*
 * Tests KNmLivid end to end against the AppServer host opened in this process. The constructor
 * opens the host on a free loopback port and points KNmLivid at it, and Dispose drops the host
 * after each test. The Login and Apply helpers reuse the owner, dataOut, error and count fields as
 * out and ref targets. RestartServer reopens the host on the same port so that KNmLivid's session
 * is lost, which lets the later tests see which calls reconnect, log in again or report the loss
 * as a COMException. The provider map in AppServerService is static and outlives each host, so
 * tests use their own provider names.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmLividBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in application server on a free loopback port and reaches it as
    /// the desktop program does: new KNmLivid, Set_Appserver, ProgramLogin.
    /// </summary>
    public class KNmLividTests : IDisposable
    {
        readonly int port;
        ServiceHost host;
        readonly KNmLivid livid = new KNmLivid();
        object owner = null;
        object dataOut;
        string error;
        int count;

        public KNmLividTests()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once so that the
            // host can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Program.Open(port);
            // The service name must match the path that Program.Open gives the endpoint.
            livid.Set_Appserver("localhost:" + port, "KNmLividWCF");
        }

        public void Dispose()
        {
            // Abort ends the host at once, without waiting for open sessions as Close would.
            host.Abort();
        }

        int Login(string password)
        {
            // The user is always "ana"; an empty password is refused, because the server needs
            // both values.
            return livid.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
        }

        void RestartServer()
        {
            // The new host starts new per-session instances, so the user and company set through
            // the old session are gone.
            host.Close();
            host = AppServer.Program.Open(port);
        }

        object Apply(string provider, string record)
        {
            return livid.AS_ApplyUpdates(provider, record, 0, out count, ref owner);
        }

        [Fact]
        public void LoginIsAcceptedOrRefused()
        {
            Assert.Equal(0, Login("secret"));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal(1, Login(""));
            Assert.Equal("User and password are required", error);
        }

        [Fact]
        public void AppliedRecordsComeBackFromGetRecords()
        {
            Login("secret");
            // The server answers null, which reaches the caller as DBNull.Value.
            Assert.Equal(DBNull.Value, Apply("Orders", "1;Ana"));
            Apply("Orders", "2;Luis");
            object parameters = DBNull.Value;
            Assert.Equal("1;Ana\n2;Luis", livid.AS_GetRecords("Orders", -1, out count, 0, null, ref parameters, ref owner));
            Assert.Equal(2, count);
            // Both "Luis" and ";" must occur in a record: "1;Ana" lacks "Luis", so only "2;Luis"
            // is returned.
            parameters = "Luis";
            Assert.Equal("2;Luis", livid.AS_GetRecords("Orders", -1, out count, 0, ";", ref parameters, ref owner));
            Assert.Equal("", parameters);
        }

        [Fact]
        public void ProviderCallsAnswerFromTheAppliedRecords()
        {
            Login("secret");
            Apply("Items", "a1");
            Apply("Items", "b2");
            // Contains rather than Equal, since the map may hold providers added by other tests.
            Assert.Contains("Items", ((string)livid.AS_GetProviderNames()).Split(';'));
            // AS_GetParams answers with the record count; after AS_Execute removes the records
            // containing "a", it drops to 1.
            Assert.Equal(2, livid.AS_GetParams("Items", ref owner));
            Assert.Equal("b2", livid.AS_RowRequest("Items", "b", 0, ref owner));
            object parameters = null;
            livid.AS_Execute("Items", "a", ref parameters, ref owner);
            Assert.Equal(1, livid.AS_GetParams("Items", ref owner));
            // An object array comes back joined with commas, and DBNull gives an empty string; a
            // single string in place of an array is expected to fail as a COMException.
            Assert.Equal("x,1", livid.AS_DataRequest("Items", new object[] { "x", 1 }));
            Assert.Equal("", livid.AS_DataRequest("Items", DBNull.Value));
            Assert.Throws<COMException>(() => livid.AS_DataRequest("Items", "x"));
        }

        [Fact]
        public void GenericSeesTheCompany()
        {
            Login("secret");
            livid.AsignaEmpresa(new object[] { "07" });
            // DBNull reaches the server as one empty element, so the count is 1 and the output is
            // user, company, "".
            Assert.Equal(1, livid.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "ana", "07", "" }, dataOut);
        }

        [Fact]
        public void ServerDateIsTheServersClock()
        {
            Login("secret");
            // The server runs in this process, so its clock is compared with the local one.
            Assert.InRange(livid.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ServerFaultReachesTheCallerAsComException()
        {
            Login("secret");
            livid.ActualizarSalidas("NM001");
            // The message of the server's FaultException becomes the Message of the COMException.
            Assert.Equal("The program code is required", Assert.Throws<COMException>(() => livid.ActualizarSalidas("")).Message);
        }

        [Fact]
        public void ProgramPathsRmtAndSql()
        {
            Login("secret");
            livid.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "programs/NM001.exe", "programs/NM002.exe" }, dataOut);
            Assert.Equal(3, livid.GenerarRMT(new object[] { 1, 2, 3 }));
            Assert.Equal(0, livid.EjecutarSQL(new object[] { "SELECT * FROM T WHERE A = ?", 5 }, out dataOut, out error));
            // The second element is the count of elements after the SQL text: 2 - 1 = 1.
            Assert.Equal(new object[] { "SELECT * FROM T WHERE A = ?", 1 }, dataOut);
            Assert.Equal(1, livid.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("The SQL is empty", error);
        }

        [Fact]
        public void RetryingCallReconnectsAndLogsInAgain()
        {
            Login("secret");
            RestartServer();
            object parameters = DBNull.Value;
            // AS_GetRecords reconnects and logs in again, so it gets the empty record list of a
            // new provider instead of failing.
            Assert.Equal("", livid.AS_GetRecords("Retried", -1, out count, 0, "", ref parameters, ref owner));
            livid.Generic(new object[0], out dataOut);
            // The replayed login restores the user, but the company is empty because AsignaEmpresa
            // was not replayed.
            Assert.Equal(new object[] { "ana", "" }, dataOut);
        }

        [Fact]
        public void TimedOutUpdateOrSqlIsReportedNotSentAgain()
        {
            // Under Mono the first call after a server restart ends in a TimeoutException.
            Login("secret");
            RestartServer();
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => Apply("Sent", "once")).Message);
            RestartServer();
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => livid.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
            // Neither the update nor the SQL was resent after the timeout; the next EjecutarSQL
            // goes through on the new connection.
            Assert.Equal(0, livid.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        }

        [Fact]
        public void CallThatDoesNotRetryReportsTheLostConnection()
        {
            Login("secret");
            RestartServer();
            // BuscarFechaServidor does not reconnect, so the lost session surfaces as a
            // COMException.
            Assert.Throws<COMException>(() => livid.BuscarFechaServidor());
        }

        [Fact]
        public void RefusedReplayedLoginRaisesComException()
        {
            // The refused login is still remembered and replayed after the restart, where it is
            // refused again and raised with the server's error text.
            Login("");
            RestartServer();
            object parameters = DBNull.Value;
            var e = Assert.Throws<COMException>(() => livid.AS_GetRecords("Orders", -1, out count, 0, "", ref parameters, ref owner));
            Assert.Equal("User and password are required", e.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            // Disposing an instance that never connected must not throw.
            new KNmLivid().Dispose();
            Login("secret");
            livid.Dispose();
            // Calls after Dispose fail with a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => livid.BuscarFechaServidor()).Message);
        }
    }
}
