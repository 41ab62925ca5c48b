namespace KNmEntidBD.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using AppServer;
    using Xunit;

    /// <summary>
    /// Each test opens the stand-in server on a loopback port and reaches it through KNmEntid, as
    /// the desktop client does. The console lines that the stand-in writes are kept in console.
    /// </summary>
    public class KNmEntidTests : IDisposable
    {
        /// <summary>
        /// Text the tests expect at the end of the COMException message when a call that does not
        /// reconnect meets a lost session.
        /// </summary>
        const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Kept so that Dispose can put the real console back after the capture.
        /// </summary>
        readonly TextWriter stdout = Console.Out;
        readonly StringWriter console = new StringWriter();
        readonly int port;
        ServiceHost host;
        readonly KNmEntid entid = new KNmEntid();

        public KNmEntidTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Console.SetOut(console);
            host = KNmEntidService.Open(port, "Clientes", "Pedidos");
            entid.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            host.Abort();
            Console.SetOut(stdout);
        }

        /// <summary>
        /// Logs in with a fixed user and password, which the reconnect tests expect KNmEntid to
        /// reuse.
        /// </summary>
        void Login()
        {
            object data_out;
            string error;
            entid.ProgramLogin(new object[] { "ana", "secreto" }, out data_out, out error);
        }

        /// <summary>
        /// Closing the host ends the session behind KNmEntid's channel, and reopening on the same
        /// port leaves a server there for a new session to reach.
        /// </summary>
        void DropSession()
        {
            host.Close();
            host = KNmEntidService.Open(port, "Clientes", "Pedidos");
        }

        /// <summary>
        /// Counts occurrences of line in the log: splitting "A x A" on "A" gives three pieces, so
        /// the result is two matches.
        /// </summary>
        int Count(string line)
        {
            return console.ToString().Split(new[] { line }, StringSplitOptions.None).Length - 1;
        }

        [Fact]
        public void ProgramLogin_returns_the_server_code_and_data()
        {
            object data_out;
            string error;
            Assert.Equal(0, entid.ProgramLogin(new object[] { "ana", "secreto" }, out data_out, out error));
            Assert.Equal(new object[] { "ana", "secreto" }, data_out);
            Assert.Equal("", error);
        }

        [Fact]
        public void Generic_sends_DBNull_as_one_empty_item()
        {
            object data_out;
            Assert.Equal(1, entid.Generic(DBNull.Value, out data_out));
            Assert.Equal(new object[] { "" }, data_out);
        }

        [Fact]
        public void BuscarFechaServidor_returns_the_server_date()
        {
            Assert.InRange(entid.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_reaches_the_server()
        {
            entid.ActualizarSalidas("NM001");
            Assert.Contains("ActualizarSalidas(NM001)", console.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_returns_the_server_array()
        {
            object data_out;
            entid.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p", "A", "ana", out data_out);
            Assert.Equal(new object[] { "NM001", "NM002" }, data_out);
            // Show prints nested arrays in brackets, so this line proves that the array arrived as
            // two separate items.
            Assert.Contains("BuscarPathProgramaArreglo([NM001, NM002], p, A, ana)", console.ToString());
        }

        [Fact]
        public void GenerarRMT_returns_the_server_code()
        {
            Assert.Equal(2, entid.GenerarRMT(new object[] { "01", "02" }));
        }

        [Fact]
        public void AsignaEmpresa_reaches_the_server()
        {
            entid.AsignaEmpresa(new object[] { "01" });
            Assert.Contains("AsignaEmpresa([01])", console.ToString());
        }

        [Fact]
        public void EjecutarSQL_returns_code_data_and_error()
        {
            object data_out;
            string error;
            // The 1 is the length of the echoed array, not a status code.
            Assert.Equal(1, entid.EjecutarSQL(new object[] { "SELECT 1" }, out data_out, out error));
            Assert.Equal(new object[] { "SELECT 1" }, data_out);
            Assert.Equal("", error);
        }

        [Fact]
        public void AS_GetRecords_normalises_its_inputs()
        {
            int recs;
            object param = DBNull.Value;
            object owner = null;
            Assert.Equal("", entid.AS_GetRecords("Clientes", 5, out recs, 0, null, ref param, ref owner));
            Assert.Equal(5, recs);
            Assert.Equal("", param);
            Assert.Contains("AS_GetRecords(Clientes, 5, 0, , [], )", console.ToString());
        }

        [Fact]
        public void AS_ApplyUpdates_turns_a_null_result_into_DBNull()
        {
            int errors;
            object owner = null;
            Assert.Equal(DBNull.Value, entid.AS_ApplyUpdates("Clientes", "delta", 0, out errors, ref owner));
            Assert.Equal(0, errors);
        }

        [Fact]
        public void AS_DataRequest_returns_the_server_result()
        {
            Assert.Equal("dato", entid.AS_DataRequest("Clientes", new object[] { "dato" }));
        }

        [Fact]
        public void AS_GetProviderNames_returns_the_server_names()
        {
            Assert.Equal("Clientes,Pedidos", entid.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams_returns_the_server_result()
        {
            object owner = "propietario";
            Assert.Equal("propietario", entid.AS_GetParams("Pedidos", ref owner));
        }

        [Fact]
        public void AS_RowRequest_returns_the_server_result()
        {
            object owner = null;
            Assert.Equal("fila", entid.AS_RowRequest("Pedidos", "fila", 1, ref owner));
        }

        [Fact]
        public void AS_Execute_reaches_the_server()
        {
            object param = "p";
            object owner = null;
            entid.AS_Execute("Pedidos", "UPDATE", ref param, ref owner);
            Assert.Contains("AS_Execute(Pedidos, UPDATE, p, )", console.ToString());
        }

        [Fact]
        public void Dispose_closes_the_channel()
        {
            entid.Dispose();
            // Any call after Dispose is expected to fail with a COMException whose text names
            // Dispose.
            COMException e = Assert.Throws<COMException>(() => entid.GenerarRMT(new object[0]));
            Assert.Contains("Dispose", e.Message);
        }

        [Fact]
        public void Set_Appserver_again_closes_the_previous_channel()
        {
            Login();
            entid.Set_Appserver("localhost", port.ToString());
            Login();
            // Only the client ends of these loopback connections have the server port as their
            // remote port. So exactly one match means the first channel's connection was closed
            // when Set_Appserver made the second.
            Assert.Equal(1, IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Count(c => c.RemoteEndPoint.Port == port && c.State == TcpState.Established));
        }

        [Fact]
        public void A_service_fault_reaches_the_caller_with_its_text()
        {
            object owner = null;
            COMException e = Assert.Throws<COMException>(() => entid.AS_GetParams("Otro", ref owner));
            Assert.Equal("Proveedor no registrado: Otro", e.Message);
        }

        [Fact]
        public void A_dropped_session_is_rebuilt_with_the_stored_login()
        {
            object data_out;
            string error;
            Login();
            DropSession();
            Assert.Equal(1, entid.EjecutarSQL(new object[] { "SELECT 1" }, out data_out, out error));
            DropSession();
            int recs;
            object param = DBNull.Value;
            object owner = null;
            Assert.Equal("SELECT 2", entid.AS_GetRecords("Clientes", 3, out recs, 0, "SELECT 2", ref param, ref owner));
            DropSession();
            Assert.Equal(DBNull.Value, entid.AS_ApplyUpdates("Clientes", "delta", 0, out recs, ref owner));
            // One ProgramLogin comes from Login, plus one for each of the three drops.
            // EjecutarSQL, AS_GetRecords and AS_ApplyUpdates are each expected to log in again
            // with the stored user before retrying.
            Assert.Equal(4, Count("ProgramLogin([ana, secreto])"));
        }

        [Fact]
        public void A_dropped_session_ends_the_calls_that_do_not_reconnect()
        {
            object data_out;
            Login();
            DropSession();
            // Generic is expected not to reconnect, so it fails with the inactivity text.
            Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => entid.Generic(DBNull.Value, out data_out)).Message);
            // A fresh channel and login give the second case a live session to drop.
            entid.Set_Appserver("localhost", port.ToString());
            Login();
            DropSession();
            // Here the message is expected to carry two spaces before the inactivity text.
            Assert.EndsWith("  " + Inactividad, Assert.Throws<COMException>(() => entid.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ProgramLogin_reports_a_lost_server_in_its_error_text()
        {
            object data_out;
            string error;
            Login();
            // The host is closed and not reopened, so no server answers any more.
            host.Close();
            // A lost server does not throw from ProgramLogin: it returns 0, with 0 as data and the
            // failure in the error text.
            Assert.Equal(0, entid.ProgramLogin(new object[] { "ana", "secreto" }, out data_out, out error));
            Assert.Equal(0, data_out);
            Assert.NotEmpty(error);
            entid.Dispose();
        }

        [Fact]
        public void A_refused_login_ends_the_reconnecting_call()
        {
            object data_out;
            string error;
            Assert.Equal(1, entid.ProgramLogin(new object[] { "" }, out data_out, out error));
            Assert.Equal("Usuario no informado", error);
            DropSession();
            // The drop makes EjecutarSQL log in again with the stored empty user, and the refusal
            // text is expected as the exception message.
            COMException e = Assert.Throws<COMException>(() => entid.EjecutarSQL(new object[] { "SELECT 1" }, out data_out, out error));
            Assert.Equal("Usuario no informado", e.Message);
        }

        [Fact]
        public void A_value_that_is_not_an_array_is_reported_as_a_cast_error()
        {
            object data_out;
            // A string where an array is expected comes back as a COMException naming the cast
            // error.
            COMException e = Assert.Throws<COMException>(() => entid.BuscarPathProgramaArreglo("NM001", "p", "A", "ana", out data_out));
            Assert.Contains("System.InvalidCastException", e.Message);
        }
    }
}
