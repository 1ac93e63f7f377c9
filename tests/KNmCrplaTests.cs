/*
 * Integration tests that open the stub application server on a free loopback port and drive
 * KNmCrpla against it the way a COM client would. Each assertion compares the client's output with
 * what the stub computes from the session's inputs. xUnit builds a new instance per test, so each
 * test gets its own port, host and client. Login must come first, because the stub rejects other
 * calls until a session has a user. Reiniciar aborts the host and reopens it on the same port to
 * imitate a server crash.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmCrplaBD;
using Xunit;

namespace KNmCrplaBD.Tests
{
    /// <summary>
    /// Cada prueba abre el servidor de prueba en un puerto libre y llama a KNmCrpla como el cliente COM.
    /// </summary>
    public class KNmCrplaTests : IDisposable
    {
        private readonly int puerto;
        /// <summary>
        /// Not readonly, because Reiniciar replaces the host.
        /// </summary>
        private ServiceHost host;
        private readonly KNmCrpla crpla = new KNmCrpla();
        /// <summary>
        /// Shared out targets for Login and the tests; they hold whatever the last call wrote.
        /// </summary>
        private object salida;
        private string error;

        public KNmCrplaTests()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped right away so the host
            // can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServer.AppServer.Abrir(puerto);
            crpla.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        /// <summary>
        /// The stub checks only that the first element is a non-empty string, keeps it as the
        /// session user and echoes the array back.
        /// </summary>
        private int Login(string usuario)
        {
            return crpla.ProgramLogin(new object[] { usuario, "clave" }, out salida, out error);
        }

        private void Reiniciar()
        {
            // The new host starts with fresh per-session state, so user and company are null until
            // the client logs in again.
            host.Abort();
            host = AppServer.AppServer.Abrir(puerto);
        }

        [Fact]
        public void ProgramLogin_DevuelveLosDatosDelServidor_OElError()
        {
            Assert.Equal(0, Login("ana"));
            Assert.Equal(new object[] { "ana", "clave" }, salida);
            // An empty user fails the stub's IsNullOrEmpty check, which gives result 1 and the
            // "Usuario vacío" error.
            Assert.Equal(1, Login(""));
            Assert.Contains("Usuario vacío", error);
        }

        [Fact]
        public void ProgramLogin_SinServidor_DevuelveCeroConElTextoDelError()
        {
            Login("ana");
            host.Abort();
            // With the server gone, the test expects result 0, salida 0 and a non-empty error
            // text.
            Assert.Equal(0, Login("ana"));
            Assert.Equal(0, salida);
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void OperacionesDeNomina_LleganAlServidor()
        {
            Login("ana");
            Assert.Equal(2, crpla.Generic(new object[] { 1, "a" }, out salida));
            Assert.Equal(new object[] { 1, "a" }, salida);
            // The test expects DBNull to reach the server as { "" }, so the stub echoes that array
            // and returns length 1.
            Assert.Equal(1, crpla.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
            // The one-minute window absorbs clock movement between the server's DateTime.Now and
            // the local one.
            Assert.InRange(crpla.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            crpla.ActualizarSalidas("NM001");
            crpla.BuscarPathProgramaArreglo(new object[] { "NM001" }, "p", "t", "u", out salida);
            Assert.Equal(new object[] { "NM001", "p", "t", "u" }, salida);
            Assert.Equal(3, crpla.GenerarRMT(new object[] { 1, 2, 3 }));
            // AsignaEmpresa must come before EjecutarSQL: the stub prefixes user and company,
            // which gives { "ana", "E01", "SELECT 1" }.
            crpla.AsignaEmpresa(new object[] { "E01" });
            Assert.Equal(0, crpla.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "ana", "E01", "SELECT 1" }, salida);
        }

        [Fact]
        public void LlamadasDelProveedorDeDatos_LleganAlServidor()
        {
            Login("ana");
            int registros;
            object parametros = DBNull.Value;
            object propietario = null;
            // The stub returns { ProviderName, CommandText } followed by Params; the test expects
            // DBNull Params and a null CommandText to arrive as "".
            Assert.Equal(new object[] { "dsp", "", "" }, crpla.AS_GetRecords("dsp", -1, out registros, 0, null, ref parametros, ref propietario));
            Assert.Equal("", parametros);
            parametros = 5;
            Assert.Equal(new object[] { "dsp", "sql", 5 }, crpla.AS_GetRecords("dsp", -1, out registros, 0, "sql", ref parametros, ref propietario));
            parametros = new object[] { 1, 2 };
            Assert.Equal(new object[] { "dsp", "sql", 1, 2 }, crpla.AS_GetRecords("dsp", -1, out registros, 0, "sql", ref parametros, ref propietario));
            // RecsOut is the stub's Params.Length, 2 for { 1, 2 }.
            Assert.Equal(2, registros);
            Assert.Equal("", parametros);

            int errores;
            // The stub returns Delta unchanged, and the test expects a null result to come back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, crpla.AS_ApplyUpdates("dsp", null, 0, out errores, ref propietario));
            Assert.Equal(new object[] { 7 }, crpla.AS_ApplyUpdates("dsp", new object[] { 7 }, 0, out errores, ref propietario));
            Assert.Equal(new object[] { "" }, crpla.AS_DataRequest("dsq", DBNull.Value));
            // The session records provider names in first-use order, without duplicates: "dsp"
            // from the earlier calls, then "dsq".
            Assert.Equal(new object[] { "dsp", "dsq" }, crpla.AS_GetProviderNames());
            propietario = "o";
            Assert.Equal(new object[] { "dsp", "o" }, crpla.AS_GetParams("dsp", ref propietario));
            Assert.Equal("fila", crpla.AS_RowRequest("dsp", "fila", 3, ref propietario));
            // The stub's AS_RowRequest overwrites OwnerData with RequestType, here 3.
            Assert.Equal(3, propietario);
            crpla.AS_Execute("dsp", "UPDATE", ref parametros, ref propietario);
            Assert.Equal("UPDATE", propietario);
        }

        [Fact]
        public void TrasCaerElServidor_SeReconectaYVuelveAIniciarSesion()
        {
            Login("ana");
            int registros;
            int errores;
            object parametros = 1;
            object propietario = null;
            // Bajo Mono la caída del servidor llega como TimeoutException: la sentencia y el delta
            // no se reenvían, porque el servidor pudo haberlos aplicado, pero la sesión se reabre.
            Reiniciar();
            // The test expects the first call after the restart to fail with a COMException that
            // asks the user to log in again, and the next EjecutarSQL to succeed.
            Assert.Contains("ingrese nuevamente", Assert.Throws<COMException>(() => crpla.EjecutarSQL(new object[] { "UPDATE T" }, out salida, out error)).Message);
            Assert.Equal(0, crpla.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            // "ana" shows the login was replayed; the company is null because the new session
            // never received AsignaEmpresa.
            Assert.Equal(new object[] { "ana", null, "SELECT 1" }, salida);
            Reiniciar();
            Assert.Contains("ingrese nuevamente", Assert.Throws<COMException>(() => crpla.AS_ApplyUpdates("dsp", new object[] { 7 }, 0, out errores, ref propietario)).Message);

            Reiniciar();
            // Unlike EjecutarSQL and AS_ApplyUpdates, the first AS_GetRecords after a restart is
            // expected to succeed.
            Assert.Equal(new object[] { "dsp", "sql", 1 }, crpla.AS_GetRecords("dsp", -1, out registros, 0, "sql", ref parametros, ref propietario));

            Reiniciar();
            Assert.Throws<COMException>(() => crpla.AS_Execute("dsp", "UPDATE", ref parametros, ref propietario));
        }

        [Fact]
        public void Errores_LleganComoCOMException()
        {
            // Without a login, the stub's Registrar throws a FaultException; the test expects it
            // to reach the caller as a COMException carrying that message.
            Assert.Contains("No hay sesión iniciada", Assert.Throws<COMException>(() => crpla.GenerarRMT(new object[0])).Message);
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => crpla.BuscarPathProgramaArreglo("x", "p", "t", "u", out salida)).Message);
            // Here a plain InvalidCastException is expected, not one wrapped in a COMException.
            Assert.Throws<InvalidCastException>(() => crpla.Generic("x", out salida));
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login("ana");
            crpla.Dispose();
            // A call after Dispose is expected to fail with a COMException that names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => crpla.GenerarRMT(new object[0])).Message);

            KNmCrpla otro = new KNmCrpla();
            otro.Set_Appserver("localhost", puerto.ToString());
            otro.ProgramLogin(new object[] { "ana" }, out salida, out error);
            // The host is aborted before Dispose, so the test fails if disposing a client whose
            // server is gone throws.
            host.Abort();
            otro.Dispose();
        }
    }
}
