/*
 * Runs KNmAcEnc against the KNmAcEncWCF server hosted in this same process, on a free loopback
 * port. xUnit builds a new instance of the class for every test, so the constructor opens a fresh
 * host and points the client at it, and Dispose tears both down afterwards. Most tests call
 * ProgramLogin first, because the server faults any other call in a session that has no login.
 * Reiniciar closes and reopens the host on the same port to drop the client's session. The
 * server's static provider dictionaries keep their entries across hosts and tests.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmAcEncBD;
using Xunit;

namespace KNmAcEncBD.Tests
{
    // Cada prueba: el servidor de aplicaciones (stand-in) en un puerto libre de localhost y KNmAcEnc como lo usa un cliente COM
    public class KNmAcEncTests : IDisposable
    {
        private readonly int g_puerto;
        private ServiceHost g_host;
        private readonly KNmAcEnc g_enc = new KNmAcEnc();
        /// <summary>
        /// Passed by ref to the AS_ calls that take OwnerData; AS_Execute on the server overwrites
        /// it with the command text.
        /// </summary>
        private object g_ownerData = "";
        private object g_dataOUT;
        private string g_stError;

        public KNmAcEncTests()
        {
            // Binding to port 0 lets the OS pick a free port; the listener is stopped only to
            // release that port for the host.
            TcpListener lvListener = new TcpListener(IPAddress.Loopback, 0);
            lvListener.Start();
            g_puerto = ((IPEndPoint)lvListener.LocalEndpoint).Port;
            lvListener.Stop();
            g_host = KNmAcEncWCF.Abrir(g_puerto);
            // Every test relies on this target being set before its first call.
            g_enc.Set_Appserver("localhost", g_puerto.ToString());
        }

        /// <summary>
        /// The client is disposed before the host is aborted. This can run after a test has already
        /// disposed g_enc (Dispose_CierraLaConexion) or closed the host (ConexionPerdida), so both
        /// calls must tolerate a second teardown.
        /// </summary>
        public void Dispose()
        {
            g_enc.Dispose();
            g_host.Abort();
        }

        /// <summary>
        /// Returns ProgramLogin's code (0 accepted, 1 rejected by KNmAcEncWCF) and leaves the
        /// echoed input in g_dataOUT and the message in g_stError.
        /// </summary>
        private int Login(string pUsuario)
        {
            return g_enc.ProgramLogin(new object[] { pUsuario }, out g_dataOUT, out g_stError);
        }

        /// <summary>
        /// A new host means new per-session server objects with no g_login, so the client's old
        /// session is gone, while the static g_paquetes and g_params keep their entries.
        /// </summary>
        private void Reiniciar()
        {
            g_host.Close();
            g_host = KNmAcEncWCF.Abrir(g_puerto);
        }

        #region "Jobs"

        [Fact]
        public void ProgramLogin_AceptaUnUsuarioYRechazaUnoVacio()
        {
            Assert.Equal(0, Login("admin"));
            Assert.Equal(new object[] { "admin" }, g_dataOUT);
            Assert.Equal("", g_stError);
            // Generic succeeds only after a login and returns the item count, here 2.
            Assert.Equal(2, g_enc.Generic(new object[] { "a", 7 }, out g_dataOUT));
            Assert.Equal(new object[] { "a", 7 }, g_dataOUT);

            // An empty user is rejected with code 1 and the server's message.
            Assert.Equal(1, Login(""));
            Assert.Contains("usuario no valido", g_stError);
        }

        [Fact]
        public void LeerProveedor()
        {
            int lvRecsOut;
            Login("admin");
            // lvRecsOut receives ErrorCount here; the call stores "paquete" under "Leer", which
            // the next AS_GetRecords returns with RecsOut 1.
            g_enc.AS_ApplyUpdates("Leer", "paquete", 0, out lvRecsOut, ref g_ownerData);

            object lvParams = DBNull.Value;
            Assert.Equal("paquete", g_enc.AS_GetRecords("Leer", -1, out lvRecsOut, 0, null, ref lvParams, ref g_ownerData));
            Assert.Equal(1, lvRecsOut);
            // DBNull.Value as Params reaches the server as a one-item array, so the stored count
            // is 1; the two-item array below gives 2.
            Assert.Equal(1, g_enc.AS_GetParams("Leer", ref g_ownerData));
            lvParams = new object[] { "a", 2 };
            g_enc.AS_GetRecords("Leer", -1, out lvRecsOut, 0, "", ref lvParams, ref g_ownerData);
            Assert.Equal(2, g_enc.AS_GetParams("Leer", ref g_ownerData));

            Assert.Equal("fila", g_enc.AS_RowRequest("Leer", "fila", 0, ref g_ownerData));
            // Uses Contains rather than Equal because g_paquetes is static and still holds
            // providers written by other tests in the same run.
            Assert.Contains("Leer", ((string)g_enc.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void EscribirProveedor()
        {
            int lvErrorCount;
            Login("admin");
            // The server returns null, and the client is expected to hand it on as DBNull.Value;
            // ErrorCount is always 0 from KNmAcEncWCF.
            Assert.Equal(DBNull.Value, g_enc.AS_ApplyUpdates("Escribir", new byte[] { 1, 2 }, 0, out lvErrorCount, ref g_ownerData));
            Assert.Equal(0, lvErrorCount);

            object lvParams = "";
            // The server sets OwnerData to the command text, so this checks that the ref value
            // comes back through the client.
            g_enc.AS_Execute("Escribir", "update t", ref lvParams, ref g_ownerData);
            Assert.Equal("update t", g_ownerData);
        }

        [Fact]
        public void AS_DataRequest_DBNullVaComoUnItem()
        {
            Login("admin");
            // DBNull.Value travels as a one-item array, and the server answers with the array
            // length: 1, then 3.
            Assert.Equal(1, g_enc.AS_DataRequest("Datos", DBNull.Value));
            Assert.Equal(3, g_enc.AS_DataRequest("Datos", new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void Generic_DBNullVaComoUnItemVacio()
        {
            Login("admin");
            // DBNull.Value is expected to become { "" }, so the count is 1 and that array is
            // echoed back.
            Assert.Equal(1, g_enc.Generic(DBNull.Value, out g_dataOUT));
            Assert.Equal(new object[] { "" }, g_dataOUT);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Login("admin");
            // Server and test share the machine clock, so a two-minute window around now is
            // enough.
            Assert.InRange(g_enc.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AsignaEmpresaYActualizarSalidas_LleganAlServidor()
        {
            // Because the host runs in this process, the server's Console.WriteLine output can be
            // captured by swapping Console.Out. The login comes before the swap, and finally
            // restores the writer for the tests that follow.
            TextWriter lvConsola = Console.Out;
            StringWriter lvSalida = new StringWriter();
            Login("admin");
            Console.SetOut(lvSalida);
            try
            {
                g_enc.AsignaEmpresa(new object[] { "01", "02" });
                g_enc.ActualizarSalidas("KNmEmple");
            }
            finally
            {
                Console.SetOut(lvConsola);
            }
            // The server joins the company items with commas, so { "01", "02" } prints 01,02.
            Assert.Contains("AsignaEmpresa: 01,02", lvSalida.ToString());
            Assert.Contains("ActualizarSalidas: KNmEmple", lvSalida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArregloYGenerarRMT()
        {
            Login("admin");
            // The server echoes the program array, and GenerarRMT counts its items.
            g_enc.BuscarPathProgramaArreglo(new object[] { "KNmEmple", "KNmCargo" }, "", "U", "admin", out g_dataOUT);
            Assert.Equal(new object[] { "KNmEmple", "KNmCargo" }, g_dataOUT);
            Assert.Equal(2, g_enc.GenerarRMT(new object[] { "r1", "r2" }));
        }

        [Fact]
        public void EjecutarSQL()
        {
            Login("admin");
            // EjecutarSQL runs through Procesar and Generic on the server, so it returns the count
            // 1 and an empty error.
            Assert.Equal(1, g_enc.EjecutarSQL(new object[] { "select 1" }, out g_dataOUT, out g_stError));
            Assert.Equal(new object[] { "select 1" }, g_dataOUT);
            Assert.Equal("", g_stError);
        }

        [Fact]
        public void ProcesarYProgreso()
        {
            Login("admin");
            Assert.Equal(2, g_enc.Procesar(new object[] { "p", 1 }, out g_dataOUT, out g_stError));
            Assert.Equal(new object[] { "p", 1 }, g_dataOUT);
            // Progreso also goes through Procesar: one item gives 1.
            Assert.Equal(1, g_enc.Progreso(new object[] { 50 }, out g_dataOUT, out g_stError));
            Assert.Equal(new object[] { 50 }, g_dataOUT);
        }

        #endregion

        #region "Reconnect and errors"

        [Fact]
        public void TrasReiniciarElServidor_ReconectaConElLoginGuardado()
        {
            int lvRecsOut;
            object lvParams = DBNull.Value;
            Login("admin");

            // Each restart loses the server-side login, so ValidarLogin would fault unless the
            // client logs in again with the saved "admin". Three kinds of call (AS_GetRecords,
            // EjecutarSQL, Progreso) are each tried after a separate restart.
            Reiniciar();
            g_enc.AS_GetRecords("Reconectar", -1, out lvRecsOut, 0, "", ref lvParams, ref g_ownerData);
            // No package is stored under "Reconectar", so RecsOut is 0.
            Assert.Equal(0, lvRecsOut);
            Reiniciar();
            Assert.Equal(1, g_enc.EjecutarSQL(new object[] { "select 1" }, out g_dataOUT, out g_stError));
            Reiniciar();
            Assert.Equal(1, g_enc.Progreso(new object[] { 50 }, out g_dataOUT, out g_stError));
        }

        [Fact]
        public void TrasReiniciarElServidor_UnLoginRechazadoTerminaEnCOMException()
        {
            int lvRecsOut;
            object lvParams = DBNull.Value;
            // The rejected login's code is not checked here; only the later call is.
            Login("");

            Reiniciar();
            // The expected text is ProgramLogin's rejection, not ValidarLogin's message, so the
            // call is expected to retry the stored empty login and raise its error as a
            // COMException.
            COMException lvEx = Assert.Throws<COMException>(() => g_enc.AS_GetRecords("Reconectar", -1, out lvRecsOut, 0, "", ref lvParams, ref g_ownerData));
            Assert.Contains("usuario no valido", lvEx.Message);
        }

        [Fact]
        public void UnFalloDelServidor_LlegaComoCOMException()
        {
            // Without a login, the server throws a FaultException that names ProgramLogin, which
            // is expected to reach the caller as a COMException.
            COMException lvEx = Assert.Throws<COMException>(() => g_enc.Generic(new object[] { "a" }, out g_dataOUT));
            Assert.Contains("ProgramLogin", lvEx.Message);
        }

        [Fact]
        public void ConexionPerdida_ProgramLoginYProcesarDevuelvenElError()
        {
            Login("admin");
            // lvOtro logs in with its own session before the host closes and makes no later login,
            // so its Procesar is its first call to meet the closed connection.
            KNmAcEnc lvOtro = new KNmAcEnc();
            lvOtro.Set_Appserver("localhost", g_puerto.ToString());
            lvOtro.ProgramLogin(new object[] { "admin" }, out g_dataOUT, out g_stError);

            g_host.Close();
            // After the close, ProgramLogin and Procesar still return 0 but are expected to report
            // the failure in pStError rather than throw.
            Assert.Equal(0, Login("admin"));
            Assert.NotEmpty(g_stError);
            Assert.Equal(0, lvOtro.Procesar(new object[] { "p" }, out g_dataOUT, out g_stError));
            Assert.NotEmpty(g_stError);
        }

        [Fact]
        public void Dispose_CierraLaConexion()
        {
            Login("admin");
            g_enc.Dispose();
            // After Dispose, a call is expected to throw COMException; the class's Dispose then
            // disposes g_enc a second time.
            Assert.Throws<COMException>(() => g_enc.Generic(new object[] { "a" }, out g_dataOUT));
        }

        #endregion
    }
}
