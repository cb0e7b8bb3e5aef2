/*
 * Exercises KNmAcdis end to end against KactusService hosted in this same process, both directly
 * and through its Midas.IAppServer interface. xUnit builds a fresh instance for every test, so
 * each test gets its own free port, server host and KNmAcdis, and Dispose tears them down
 * afterwards. Most tests log in first, because the server faults any call made on a session before
 * ProgramLogin. The server echoes or counts the arguments it receives, so each expected answer
 * shows exactly what KNmAcdis put on the wire.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusServer;
using KNmAcdisBD;
using Xunit;

namespace KNmAcdisBD.Tests
{
    // Each test works as the Delphi client does: KNmAcdis against the stand-in server hosted in this process.
    public class KNmAcdisTests : IDisposable
    {
        /// <summary>
        /// Kept so ReiniciarServidor can reopen the server at the same address the KNmAcdis channel
        /// points to.
        /// </summary>
        readonly int port;
        ServiceHost host;
        readonly KNmAcdis acdis = new KNmAcdis();
        /// <summary>
        /// Same object as acdis; the tests call the AS_ members through this interface.
        /// </summary>
        readonly Midas.IAppServer appServer;

        public KNmAcdisTests()
        {
            // Binding to port 0 lets the OS pick a free port; the listener is stopped again so the
            // ServiceHost can take that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KactusService.Abrir(port);
            appServer = acdis;
            acdis.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            acdis.Dispose();
            // Abort drops the host at once instead of waiting for open sessions to close.
            host.Abort();
        }

        int Login(string usuario, out object dataOut, out string error)
        {
            // The user goes as the first element of the login array, where the server reads it; an
            // empty or missing user is refused with result 1.
            return acdis.ProgramLogin(new object[] { usuario }, out dataOut, out error);
        }

        void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("usuario", out dataOut, out error));
        }

        void ReiniciarServidor()
        {
            // Dropping the host ends every server session, so the per-session login is lost while
            // KNmAcdis still holds its old channel; reopening on the same port gives it a fresh
            // server to reach.
            host.Abort();
            host = KactusService.Abrir(port);
        }

        [Fact]
        public void ProgramLogin_AcceptsUserAndRefusesEmptyOne()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("usuario", out dataOut, out error));
            Assert.Equal(new object[] { "usuario" }, (object[])dataOut);
            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Contains("rechazado", error);
        }

        [Fact]
        public void AS_GetRecords_SendsParamsAsArrayAndHandsBackEmptyParams()
        {
            Login();
            int recsOut;
            object ownerData = null;
            object parametros = new object[] { "a", 1 };
            // The server returns the params it received and puts their count in RecsOut, so ["a",
            // 1] and 2 show the array went through unchanged; afterwards KNmAcdis is expected to
            // hand the params back as an empty string.
            Assert.Equal("dsp: \"select\" [\"a\", 1]", appServer.AS_GetRecords("dsp", -1, out recsOut, 0, "select", ref parametros, ref ownerData));
            Assert.Equal(2, recsOut);
            Assert.Equal("", parametros);
            parametros = 7;
            // A single value 7 must reach the server wrapped as a one-element array.
            Assert.Equal("dsp: \"select\" [7]", appServer.AS_GetRecords("dsp", -1, out recsOut, 0, "select", ref parametros, ref ownerData));
            Assert.Equal(1, recsOut);
            parametros = DBNull.Value;
            // DBNull params arrive as [""], and a null command text as an empty string.
            Assert.Equal("dsp: \"\" [\"\"]", appServer.AS_GetRecords("dsp", -1, out recsOut, 0, null, ref parametros, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_ApplyUpdates_NullAnswerBecomesDBNull()
        {
            Login();
            int errorCount;
            object ownerData = "propio";
            // The server hands a null delta straight back with ErrorCount 0, and KNmAcdis is
            // expected to turn that null answer into DBNull.Value.
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("dsp", null, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            byte[] delta = { 1, 2, 3 };
            // A non-null delta comes back whole with ErrorCount 1; OwnerData must stay as the
            // caller passed it.
            Assert.Equal(delta, appServer.AS_ApplyUpdates("dsp", delta, 0, out errorCount, ref ownerData));
            Assert.Equal(1, errorCount);
            Assert.Equal("propio", ownerData);
        }

        [Fact]
        public void AS_GetProviderNamesAndParams()
        {
            // Proveedores is static, so setting it here reaches the session instance the server
            // creates for this test's calls.
            KactusService.Proveedores = new[] { "dspEmpleados", "dspNomina" };
            Login();
            Assert.Equal("dspEmpleados,dspNomina", appServer.AS_GetProviderNames());
            object ownerData = 5;
            Assert.Equal("dspNomina", appServer.AS_GetParams("dspNomina", ref ownerData));
            Assert.Equal(5, ownerData);
        }

        [Fact]
        public void AS_DataRequestRowRequestAndExecute()
        {
            Login();
            // DBNull data reaches the server as [""], like the other DBNull arguments.
            Assert.Equal("dsp [\"\"]", appServer.AS_DataRequest("dsp", DBNull.Value));
            Assert.Equal("dsp [\"x\", 2]", appServer.AS_DataRequest("dsp", new object[] { "x", 2 }));
            object ownerData = null;
            Assert.Equal("fila", appServer.AS_RowRequest("dsp", "fila", 1, ref ownerData));
            object parametros = null;
            // The server writes the command text back into Params, which is how parametros changes
            // from null.
            appServer.AS_Execute("dsp", "delete from t", ref parametros, ref ownerData);
            Assert.Equal("delete from t", parametros);
        }

        [Fact]
        public void Generic_SendsDBNullAsEmptyString()
        {
            Login();
            object dataOut;
            // The server answers with the array length and echoes the array back, so 1 and [""]
            // show how DBNull was sent.
            Assert.Equal(1, acdis.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
            Assert.Equal(2, acdis.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "a", "b" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_GivesServerTime()
        {
            Login();
            Assert.InRange(acdis.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresa_ReachServer()
        {
            Login();
            // These calls return nothing, so the test reads the server's per-call log from the
            // console, which it shares with the in-process host; the old writer is restored in
            // finally so a failing call does not leave later output captured.
            TextWriter salida = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                acdis.ActualizarSalidas("PROG01");
                acdis.AsignaEmpresa(new object[] { "EMP", 3 });
            }
            finally
            {
                Console.SetOut(salida);
            }
            Assert.Contains("ActualizarSalidas(\"PROG01\")", log.ToString());
            Assert.Contains("AsignaEmpresa([\"EMP\", 3])", log.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Login();
            object dataOut;
            acdis.BuscarPathProgramaArreglo(new object[] { "P1" }, "par", "A", "U1", out dataOut);
            // The server appends the three strings to the program array, giving four elements.
            Assert.Equal(new object[] { "P1", "par", "A", "U1" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT()
        {
            Login();
            // The server answers with the array's element count.
            Assert.Equal(3, acdis.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, acdis.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void LostSession_LogsInAgainWhereKNmAcdisRetries()
        {
            Login();
            ReiniciarServidor();
            int recsOut;
            object parametros = "p";
            object ownerData = null;
            // After the restart this call needs a new channel and a new ProgramLogin, because the
            // server faults any call on a session that has not logged in; the test expects
            // KNmAcdis to redo both here.
            Assert.Equal("dsp: \"select\" [\"p\"]", appServer.AS_GetRecords("dsp", -1, out recsOut, 0, "select", ref parametros, ref ownerData));
            ReiniciarServidor();
            object dataOut;
            string error;
            Assert.Equal(0, acdis.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            ReiniciarServidor();
            // Generic is expected not to recover: the lost session surfaces as a COMException with
            // this text.
            COMException ex = Assert.Throws<COMException>(() => acdis.Generic(new object[] { "a" }, out dataOut));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        [Fact]
        public void ServerFault_BecomesCOMExceptionWithItsText()
        {
            // With no Login, the server's FaultException for a call before ProgramLogin must reach
            // the caller as a COMException that keeps its message.
            COMException ex = Assert.Throws<COMException>(() => acdis.GenerarRMT(new object[0]));
            Assert.Contains("la sesion no ha ingresado", ex.Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            Login();
            // The fixture's Dispose disposes acdis a second time after this test.
            acdis.Dispose();
            Assert.Throws<COMException>(() => acdis.BuscarFechaServidor());
        }
    }
}
