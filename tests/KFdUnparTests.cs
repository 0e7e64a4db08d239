using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KFdUnparBD;
using KFdUnparServer;
using Xunit;

namespace KFdUnparBD.Tests
{
    /// <summary>
    /// Each test drives KFdUnpar as the COM client does, against the stand-in service hosted here
    /// on a free loopback port.
    /// </summary>
    public class KFdUnparTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;

        public KFdUnparTests()
        {
            // Port 0 makes the system assign a free port, which is read back and released before
            // the service host binds to it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            host = KFdUnparServicio.Abrir(port);
        }

        public void Dispose()
        {
            // Abort: under Mono, Close on a host that accepted no connection waits for its timeout.
            host.Abort();
        }

        /// <summary>
        /// The host reopens on the same port, but the server keeps its login per session instance,
        /// so any session that existed before is lost.
        /// </summary>
        private void Reiniciar()
        {
            host.Close();
            host = KFdUnparServicio.Abrir(port);
        }

        /// <summary>
        /// The helper asserts a successful login (0) so that the calls in each test run on a
        /// logged-in session.
        /// </summary>
        private KFdUnpar Conectar(string usuario = "ana")
        {
            KFdUnpar kfd = new KFdUnpar();
            kfd.Set_Appserver("localhost", port.ToString());
            object datos;
            string txtError;
            Assert.Equal(0, kfd.ProgramLogin(new object[] { usuario }, out datos, out txtError));
            return kfd;
        }

        /// <summary>
        /// Provider, command and owner are fixed, so the result shows only how the given parameters
        /// reach the server. For example, "x" gives "dspEmp|select|x".
        /// </summary>
        private static object Leer(KFdUnpar kfd, object parametros, out int recs)
        {
            object owner = "";
            return kfd.AS_GetRecords("dspEmp", -1, out recs, 0, "select", ref parametros, ref owner);
        }

        [Fact]
        public void Login_devuelve_los_datos_o_el_error_del_servidor()
        {
            KFdUnpar kfd = new KFdUnpar();
            kfd.Set_Appserver("localhost", port.ToString());
            object datos;
            string txtError;
            Assert.Equal(0, kfd.ProgramLogin(new object[] { "ana" }, out datos, out txtError));
            Assert.Equal(new object[] { "ana" }, (object[])datos);
            Assert.Equal(1, kfd.ProgramLogin(new object[] { "" }, out datos, out txtError));
            Assert.Equal("Usuario no valido", txtError);
        }

        [Fact]
        public void Lectura_por_proveedor_lleva_los_valores_y_trae_la_respuesta()
        {
            KFdUnpar kfd = Conectar();
            int recs;
            object parametros = new object[] { "a", 7 };
            object owner = "dueno";
            Assert.Equal("dspEmp|select * from emp|a,7", kfd.AS_GetRecords("dspEmp", -1, out recs, 0, "select * from emp", ref parametros, ref owner));
            Assert.Equal(2, recs);
            // The test expects the client to set the ref parametros to an empty string after the
            // call.
            Assert.Equal("", parametros);
            // Provider names build up per session, and only dspEmp has been read so far in this
            // one.
            Assert.Equal("dspEmp", kfd.AS_GetProviderNames());
            Assert.Equal("dspEmp|dueno", kfd.AS_GetParams("dspEmp", ref owner));
            Assert.Equal("dspEmp|3|fila|dueno", kfd.AS_RowRequest("dspEmp", "fila", 3, ref owner));
            Assert.Equal("dspEmp|x,1", kfd.AS_DataRequest("dspEmp", new object[] { "x", 1 }));
        }

        [Fact]
        public void Escritura_por_proveedor()
        {
            KFdUnpar kfd = Conectar();
            int errores = -1;
            object owner = "";
            Assert.Equal(DBNull.Value, kfd.AS_ApplyUpdates("dspEmp", "delta", -1, out errores, ref owner));
            Assert.Equal(0, errores);
            Assert.Equal("dspEmp|delta", owner);
            object parametros = "p";
            kfd.AS_Execute("dspEmp", "update emp", ref parametros, ref owner);
            Assert.Equal("dspEmp|update emp|p", owner);
        }

        [Fact]
        public void Programas_estandar()
        {
            KFdUnpar kfd = Conectar();
            kfd.AsignaEmpresa(new object[] { "E01" });
            object datos;
            // Generic returns the input count, 2, and its output holds the user, the company set
            // by AsignaEmpresa and the joined input.
            Assert.Equal(2, kfd.Generic(new object[] { "g", 1 }, out datos));
            Assert.Equal(new object[] { "ana", "E01", "g,1" }, (object[])datos);
            Assert.InRange(kfd.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            // Salidas is static and shared by every session and test, so the code includes the
            // port to tell this test's entry apart.
            kfd.ActualizarSalidas("PRG" + port);
            Assert.Contains("PRG" + port, KFdUnparServicio.Salidas);
            kfd.BuscarPathProgramaArreglo(new object[] { "nomina" }, "-p", "A", "ana", out datos);
            Assert.Equal(new object[] { "A/ana/nomina.exe -p" }, (object[])datos);
            Assert.Equal(3, kfd.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_trae_la_salida_y_el_error()
        {
            KFdUnpar kfd = Conectar();
            object datos;
            string txtError;
            Assert.Equal(0, kfd.EjecutarSQL(new object[] { "select @a", 5 }, out datos, out txtError));
            // The company is empty because AsignaEmpresa was not called in this session.
            Assert.Equal(new object[] { "ana", "", "select @a|5" }, (object[])datos);
            Assert.Equal(1, kfd.EjecutarSQL(new object[] { "" }, out datos, out txtError));
            Assert.Equal("Sentencia SQL vacia", txtError);
        }

        [Fact]
        public void Sesion_perdida_se_reconecta_y_repite_el_login()
        {
            // Logging in as luis rather than the default user shows at the end that the same user
            // was logged in again after each restart.
            KFdUnpar kfd = Conectar("luis");
            int recs;
            // After each restart the test expects AS_GetRecords, AS_ApplyUpdates and EjecutarSQL
            // to succeed without a new ProgramLogin.
            Reiniciar();
            Assert.Equal("dspEmp|select|x", Leer(kfd, "x", out recs));
            Reiniciar();
            int errores;
            object owner = "";
            Assert.Equal(DBNull.Value, kfd.AS_ApplyUpdates("dspEmp", "d", -1, out errores, ref owner));
            Reiniciar();
            object datos;
            string txtError;
            Assert.Equal(0, kfd.EjecutarSQL(new object[] { "select 1" }, out datos, out txtError));
            Assert.Equal("luis", ((object[])datos)[0]);
        }

        [Fact]
        public void Errores_llegan_como_COMException()
        {
            KFdUnpar sinLogin = new KFdUnpar();
            sinLogin.Set_Appserver("localhost", port.ToString());
            object datos;
            // Without ProgramLogin the server raises a FaultException, and the test expects it to
            // arrive as a COMException that carries the server's message.
            Assert.Contains("Sesion sin login", Assert.Throws<COMException>(() => sinLogin.Generic(new object[] { "g" }, out datos)).Message);

            KFdUnpar kfd = Conectar();
            KFdUnpar kfd2 = Conectar();
            Reiniciar();
            object parametros = "p", owner = "";
            // After a restart, AS_Execute and Generic are expected to fail with this message
            // rather than reconnect. This holds for both clients.
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => kfd.AS_Execute("dspEmp", "update", ref parametros, ref owner)).Message);
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => kfd2.Generic(new object[] { "g" }, out datos)).Message);
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            KFdUnpar kfd = Conectar();
            kfd.Dispose();
            object datos;
            // A call after Dispose is expected to give a COMException whose message contains
            // "Disposed".
            Assert.Contains("Disposed", Assert.Throws<COMException>(() => kfd.Generic(new object[] { "g" }, out datos)).Message);
        }

        [Fact]
        public void Forma_de_los_parametros_enviados()
        {
            KFdUnpar kfd = Conectar();
            int recs;
            // DBNull as parameters is expected to reach the server as a one-element array whose
            // value prints empty, which gives recs = 1.
            Assert.Equal("dspEmp|select|", Leer(kfd, DBNull.Value, out recs));
            Assert.Equal(1, recs);
            Assert.Equal("dspEmp|select|5", Leer(kfd, 5, out recs));
            Assert.Equal("dspEmp|", kfd.AS_DataRequest("dspEmp", DBNull.Value));
            object datos;
            // Generic with DBNull returns 1, so it is also sent as a one-element array, and its
            // joined text is empty.
            Assert.Equal(1, kfd.Generic(DBNull.Value, out datos));
            Assert.Equal("", ((object[])datos)[2]);
        }

        [Fact]
        public void Entradas_que_no_son_arreglo()
        {
            KFdUnpar kfd = Conectar();
            object datos;
            string txtError;
            // A non-array input throws InvalidCastException directly from AS_DataRequest and
            // Generic. EjecutarSQL wraps it in a COMException that names the cast error, and
            // ProgramLogin also fails with a COMException.
            Assert.Throws<InvalidCastException>(() => kfd.AS_DataRequest("dspEmp", "x"));
            Assert.Throws<InvalidCastException>(() => kfd.Generic("x", out datos));
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => kfd.EjecutarSQL("x", out datos, out txtError)).Message);
            Assert.Throws<COMException>(() => kfd.ProgramLogin("ana", out datos, out txtError));
        }

        [Fact]
        public void Llamada_antes_de_Set_Appserver()
        {
            KFdUnpar kfd = new KFdUnpar();
            object datos;
            // A call before Set_Appserver is expected to give a COMException whose message names a
            // NullReferenceException. Dispose is still called after it.
            Assert.Contains("NullReferenceException", Assert.Throws<COMException>(() => kfd.Generic(new object[] { "g" }, out datos)).Message);
            kfd.Dispose();
        }
    }
}
