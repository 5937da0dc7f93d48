using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmImserBD.Tests
{
    /// <summary>
    /// Drives KNmImser as a COM client does, against the stand-in server hosted in-process on a
    /// port of its own for each test. What the stand-in prints tells what it received.
    /// </summary>
    public class KNmImserTests : IDisposable
    {
        /// <summary>
        /// Incremented once per test instance, so the first instance uses port 18601 and the next
        /// 18602.
        /// </summary>
        private static int nextPort = 18600;
        private readonly int port = ++nextPort;
        private readonly StringWriter printed = new StringWriter();
        /// <summary>
        /// Saved before the constructor redirects Console, so Dispose can put it back.
        /// </summary>
        private readonly TextWriter console = Console.Out;
        /// <summary>
        /// Not readonly because Restart swaps in a new host.
        /// </summary>
        private ServiceHost host;
        private readonly KNmImser server = new KNmImser();
        private object dataOut;
        private string error;
        /// <summary>
        /// Stays null; passed as OwnerData to every AS_ call.
        /// </summary>
        private object owner;
        private int count;

        public KNmImserTests()
        {
            Console.SetOut(printed);
            host = AppServer.Program.Open(port);
            server.Set_Appserver("127.0.0.1", port.ToString());
        }

        /// <summary>
        /// KNmImser is disposed before the host goes away. Abort ends the host at once rather than
        /// waiting for open sessions, and the console is restored last.
        /// </summary>
        public void Dispose()
        {
            server.Dispose();
            host.Abort();
            Console.SetOut(console);
        }

        private int Login(string user)
        {
            return server.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        /// <summary>
        /// The new host starts with no sessions, so the next call from KNmImser finds its old
        /// session gone.
        /// </summary>
        private void Restart()
        {
            host.Close();
            host = AppServer.Program.Open(port);
        }

        [Fact]
        public void ProgramLoginAcceptsAUserAndRefusesNone()
        {
            Assert.Equal(0, Login("ana"));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal(1, Login(""));
            Assert.Equal("Usuario requerido", error);
        }

        [Fact]
        public void Generic()
        {
            Login("ana");
            Assert.Equal(2, server.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Login("ana");
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas()
        {
            Login("ana");
            server.ActualizarSalidas("PROG01");
            Assert.Contains("ActualizarSalidas(PROG01)", printed.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Login("ana");
            server.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "-x", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "P1 -x", "P2 -x" }, dataOut);
        }

        [Fact]
        public void GenerarRMT()
        {
            Login("ana");
            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresa()
        {
            Login("ana");
            server.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Contains("AsignaEmpresa({EMP01})", printed.ToString());
        }

        [Fact]
        public void EjecutarSQL()
        {
            Login("ana");
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            // Under Mono the first call after a restart times out: the statement is not sent again.
            Restart();
            Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "DELETE" }, out dataOut, out error));
            Assert.DoesNotContain("EjecutarSQL({DELETE})", printed.ToString());
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error));
        }

        [Fact]
        public void Procesar()
        {
            Login("ana");
            Assert.Equal(0, server.Procesar(new object[] { "P" }, out dataOut, out error));
            Assert.Equal(new object[] { "P" }, dataOut);
        }

        [Fact]
        public void Progreso()
        {
            Login("ana");
            Assert.Equal(0, server.Progreso(new object[] { 50 }, out dataOut, out error));
            Assert.Equal(new object[] { 50 }, dataOut);
        }

        [Fact]
        public void AS_ApplyUpdatesKeepsThePacketAndReturnsDBNull()
        {
            Login("ana");
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Apply", new byte[] { 1, 2 }, -1, out count, ref owner));
            Assert.Equal(2, server.AS_GetParams("Apply", ref owner));
            Restart();
            // The first call after the restart throws, and the length stays 2, so the three-byte
            // packet was not stored.
            Assert.Throws<COMException>(() => server.AS_ApplyUpdates("Apply", new byte[] { 1, 2, 3 }, -1, out count, ref owner));
            Assert.Equal(2, server.AS_GetParams("Apply", ref owner));
        }

        [Fact]
        public void AS_GetRecords()
        {
            Login("ana");
            server.AS_ApplyUpdates("Records", new byte[] { 7, 8, 9 }, -1, out count, ref owner);
            object parameters = new object[] { "x", "y" };
            Assert.Equal(new byte[] { 7, 8, 9 }, server.AS_GetRecords("Records", -1, out count, 0, "", ref parameters, ref owner));
            Assert.Equal(2, count);
        }

        [Fact]
        public void AS_DataRequest()
        {
            Login("ana");
            Assert.Equal(3, server.AS_DataRequest("P", new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AS_GetProviderNames()
        {
            Login("ana");
            server.AS_ApplyUpdates("Names2", new byte[] { 1 }, -1, out count, ref owner);
            server.AS_ApplyUpdates("Names1", new byte[] { 1 }, -1, out count, ref owner);
            // The store is sorted by name, so Names1 precedes Names2 whatever the insertion order.
            // Contains allows for packets that other tests left in the shared static store.
            Assert.Contains("Names1,Names2", (string)server.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams()
        {
            Login("ana");
            // A provider with no stored packet gives 0.
            Assert.Equal(0, server.AS_GetParams("None", ref owner));
        }

        [Fact]
        public void AS_RowRequest()
        {
            Login("ana");
            Assert.Equal(7, server.AS_RowRequest("P", 7, 1, ref owner));
        }

        [Fact]
        public void AS_ExecuteReturnsParamsThroughTheRef()
        {
            Login("ana");
            object parameters = null;
            server.AS_Execute("P", "DELETE", ref parameters, ref owner);
            Assert.Equal("DELETE", parameters);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login("ana");
            server.Dispose();
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }

        [Fact]
        public void AServerFaultReachesTheCallerAsCOMException()
        {
            Assert.Equal("Sesion sin ingreso", Assert.Throws<COMException>(() => server.GenerarRMT(new object[] { 1 })).Message);
        }

        [Fact]
        public void AS_GetRecordsNormalizesItsInputs()
        {
            Login("ana");
            object parameters = 5;
            // A non-array 5 is sent as the one-element array {5}, and a null command text as an
            // empty string. The test then expects the variable to hold "" after the call.
            server.AS_GetRecords("P", 0, out count, 0, null, ref parameters, ref owner);
            Assert.Equal(1, count);
            Assert.Equal("", parameters);
            parameters = DBNull.Value;
            server.AS_GetRecords("P", 0, out count, 0, "Q", ref parameters, ref owner);
            Assert.Equal(1, count);
            Assert.Contains("AS_GetRecords(P, 0, 0, , {5})", printed.ToString());
            Assert.Contains("AS_GetRecords(P, 0, 0, Q, {})", printed.ToString());
        }

        [Fact]
        public void DBNullIsSentAsOneEmptyStringAndOtherNonArraysFail()
        {
            Login("ana");
            // DBNull is sent as one empty string, so Generic counts 1 and echoes { "" }.
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.Equal(1, server.AS_DataRequest("P", DBNull.Value));
            // For the non-array 5, Generic and AS_DataRequest throw InvalidCastException, while
            // GenerarRMT throws COMException.
            Assert.Throws<InvalidCastException>(() => server.Generic(5, out dataOut));
            Assert.Throws<InvalidCastException>(() => server.AS_DataRequest("P", 5));
            Assert.Throws<COMException>(() => server.GenerarRMT(5));
        }

        [Fact]
        public void ARetryingJobReconnectsAndLogsInAgain()
        {
            Login("ana");
            Restart();
            Assert.Equal(0, server.Progreso(new object[] { 50 }, out dataOut, out error));
            Assert.Equal(new object[] { 50 }, dataOut);
            // Splitting on the login line gives one more part than it has occurrences. A count of
            // 2 means KNmImser logged in again with the remembered user after the restart.
            Assert.Equal(2, printed.ToString().Split(new[] { "ProgramLogin({ana})" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void AReconnectWhoseLoginIsRefusedThrowsItsError()
        {
            Login("");
            Restart();
            // The remembered empty login is refused on reconnect, and its error text becomes the
            // exception message.
            Assert.Equal("Usuario requerido", Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { 1 }, out dataOut, out error)).Message);
        }

        [Fact]
        public void ProcesarReportsALostServerInItsError()
        {
            Login("ana");
            host.Close();
            // With the host closed and not reopened, Procesar does not throw. It returns 0 with
            // the int 0 as its data and a non-empty error.
            Assert.Equal(0, server.Procesar(new object[] { "P" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEqual("", error);
        }
    }
}
