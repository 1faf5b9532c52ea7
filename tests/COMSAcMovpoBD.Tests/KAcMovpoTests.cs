using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KAcMovpoBD;
using Xunit;

namespace COMSAcMovpoBD.Tests
{
    // Each test drives KAcMovpo as a host does, against the stand-in server opened in-process on a free loopback port.
    public class KAcMovpoTests : IDisposable
    {
        /// <summary>
        /// Used both as the endpoint path for Abrir and as the service given to Set_Appserver, so
        /// the client finds the host.
        /// </summary>
        private const string Servicio = "KAcMovpoWCF";
        /// <summary>
        /// Kept for the instance's lifetime so the restart test can reopen the host on the same
        /// address the client already uses.
        /// </summary>
        private readonly int puerto;
        /// <summary>
        /// Not readonly because the restart test replaces the host.
        /// </summary>
        private ServiceHost host;
        private object owner;
        private int cuantos;

        public KAcMovpoTests()
        {
            // Binding to port 0 lets the OS pick a free port, which is read back and then released
            // by Stop so Abrir can bind it.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KAcMovpoServer.Program.Abrir(puerto, Servicio);
        }

        public void Dispose()
        {
            // Abort tears the host down at once, without the graceful close that Close would
            // attempt on sessions still open from clients the tests never dispose.
            host.Abort();
        }

        private KAcMovpo Conectar(string usuario)
        {
            KAcMovpo kactus = new KAcMovpo();
            kactus.Set_Appserver("localhost:" + puerto, Servicio);
            object datos;
            string error;
            // Asserting success here makes a failed login fail the calling test at once.
            Assert.Equal(0, kactus.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error));
            return kactus;
        }

        private object Registros(KAcMovpo kactus, string proveedor, object parametros)
        {
            // A Count of -1 makes the server return every record, and an empty CommandText filters
            // nothing because every string contains "".
            return kactus.AS_GetRecords(proveedor, -1, out cuantos, 0, "", ref parametros, ref owner);
        }

        // The stand-in server prints one line for each call, with what it received.
        private static string LineasDelServidor(Action llamada)
        {
            // Console.Out is restored in finally, so a throwing call still leaves later output
            // going to the real console.
            TextWriter consola = Console.Out;
            StringWriter lineas = new StringWriter();
            Console.SetOut(lineas);
            try
            {
                llamada();
            }
            finally
            {
                Console.SetOut(consola);
            }
            return lineas.ToString();
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuario_OElErrorSinUsuario()
        {
            KAcMovpo kactus = new KAcMovpo();
            kactus.Set_Appserver("localhost:" + puerto, Servicio);
            object datos;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);
            // The same client is reused after a successful login; an empty user makes the server
            // return 1 with its message.
            Assert.Equal(1, kactus.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.Equal("Usuario no informado", error);
        }

        [Fact]
        public void Generic_DevuelveUsuarioYEmpresa_YDBNullLlegaComoUnElementoVacio()
        {
            KAcMovpo kactus = Conectar("ana");
            kactus.AsignaEmpresa(new object[] { "EMP1" });
            object salida;
            Assert.Equal(2, kactus.Generic(new object[] { "x", 5 }, out salida));
            Assert.Equal(new object[] { "ana", "EMP1", "x", 5 }, (object[])salida);
            // The server returns the number of elements it received, so 1 here shows DBNull
            // reached it as a one-element array, echoed after the user and company as "".
            Assert.Equal(1, kactus.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "ana", "EMP1", "" }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            // The five-minute window only allows for the time between the server's clock read and
            // the test's.
            Assert.InRange(Conectar("ana").BuscarFechaServidor(), DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5));
        }

        [Fact]
        public void AS_ApplyUpdatesYGetRecords_GuardanYDevuelvenLosRegistros()
        {
            KAcMovpo kactus = Conectar("ana");
            int errores;
            // The server returns null, and the test expects KAcMovpo to hand the host DBNull.Value
            // instead.
            Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("registros", "uno\ndos", 0, out errores, ref owner));
            Assert.Equal(0, errores);
            object parametros = "filtro";
            object registros = null;
            // CommandText is null here, yet the server's filter r.Contains would throw on null, so
            // getting both records back shows it arrived as "".
            string lineas = LineasDelServidor(() => registros = kactus.AS_GetRecords("registros", -1, out cuantos, 0, null, ref parametros, ref owner));
            Assert.Equal("uno\ndos", registros);
            Assert.Equal(2, cuantos);
            Assert.Contains("AS_GetRecords registros '' Params: 1 [filtro]", lineas);
            // The ref Params is expected back as "", not as the "filtro" sent.
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_GetProviderNamesYGetParams_DanElProveedorYSusRegistros()
        {
            KAcMovpo kactus = Conectar("ana");
            int errores;
            kactus.AS_ApplyUpdates("nombres", "a\nb\nc", 0, out errores, ref owner);
            // Names are newline-joined, and other tests' providers may be listed too, hence
            // Contains rather than Equal.
            Assert.Contains("nombres", ((string)kactus.AS_GetProviderNames()).Split('\n'));
            Assert.Equal(3, kactus.AS_GetParams("nombres", ref owner));
        }

        [Fact]
        public void AS_RowRequest_DevuelveElRegistroDelIndice()
        {
            KAcMovpo kactus = Conectar("ana");
            int errores;
            kactus.AS_ApplyUpdates("filas", "a\nb\nc", 0, out errores, ref owner);
            Assert.Equal("b", kactus.AS_RowRequest("filas", 1, 0, ref owner));
        }

        [Fact]
        public void AS_DataRequest_EnviaLosElementos_YDBNullComoUnElementoVacio()
        {
            KAcMovpo kactus = Conectar("ana");
            Assert.Equal("a,b", kactus.AS_DataRequest("datos", new object[] { "a", "b" }));
            // The server prints null elements as "null", so "1 []" means DBNull arrived as a
            // single empty string.
            Assert.Contains("AS_DataRequest datos Data: 1 []", LineasDelServidor(() => kactus.AS_DataRequest("datos", DBNull.Value)));
        }

        [Fact]
        public void AS_Execute_BorraLosRegistrosQueCoinciden()
        {
            KAcMovpo kactus = Conectar("ana");
            int errores;
            kactus.AS_ApplyUpdates("ejecutar", "borrar 1\nguardar\nborrar 2", 0, out errores, ref owner);
            object parametros = null;
            // Both "borrar 1" and "borrar 2" contain "borrar" and are removed, leaving only
            // "guardar".
            kactus.AS_Execute("ejecutar", "borrar", ref parametros, ref owner);
            Assert.Equal("guardar", Registros(kactus, "ejecutar", DBNull.Value));
        }

        [Fact]
        public void ActualizarSalidasYBuscarPathProgramaArreglo_LleganAlServidor()
        {
            KAcMovpo kactus = Conectar("ana");
            // The log line carries the session's user, showing the call ran in the session opened
            // by Conectar.
            Assert.Contains("salida del programa NOMINA del usuario ana", LineasDelServidor(() => kactus.ActualizarSalidas("NOMINA")));
            object rutas;
            kactus.BuscarPathProgramaArreglo(new object[] { "KNmPrg", "KAcMovpo" }, "/p", "A", "ana", out rutas);
            // The server appends ".exe" and then a space and the parameters to each program name.
            Assert.Equal(new object[] { "KNmPrg.exe /p", "KAcMovpo.exe /p" }, (object[])rutas);
        }

        [Fact]
        public void GenerarRMT_DevuelveLoCalculadoPorElServidor()
        {
            Assert.Equal(3, Conectar("ana").GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveLosDatos_OElErrorSinTexto()
        {
            KAcMovpo kactus = Conectar("ana");
            object datos;
            string error;
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            // No AsignaEmpresa call was made in this session, so the company comes back null.
            Assert.Equal(new object[] { "SELECT 1", "ana", null }, (object[])datos);
            Assert.Equal(1, kactus.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Texto SQL vacío", error);
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMExceptionConSuTexto()
        {
            KAcMovpo kactus = Conectar("ana");
            // The server throws a FaultException for an unknown provider; the test expects it to
            // surface as a COMException keeping its text.
            COMException e = Assert.Throws<COMException>(() => Registros(kactus, "desconocido", DBNull.Value));
            Assert.Contains("Proveedor desconocido: desconocido", e.Message);
        }

        [Fact]
        public void AS_GetRecords_TrasReiniciarElServidor_ReconectaConElMismoUsuario()
        {
            KAcMovpo kactus = Conectar("luis");
            int errores;
            kactus.AS_ApplyUpdates("reconexion", "r1", 0, out errores, ref owner);
            // Closing and reopening on the same port ends the client's session; the records
            // survive because the provider lists are static.
            host.Close();
            host = KAcMovpoServer.Program.Abrir(puerto, Servicio);
            Assert.Equal("r1", Registros(kactus, "reconexion", DBNull.Value));
            object salida;
            kactus.Generic(new object[0], out salida);
            // A new session has no user until ProgramLogin runs, so "luis" here shows KAcMovpo
            // logged in again with the user of its first login.
            Assert.Equal("luis", ((object[])salida)[0]);
        }

        [Fact]
        public void Dispose_LiberaElCanal()
        {
            KAcMovpo kactus = Conectar("ana");
            kactus.Dispose();
            // Any call after Dispose is expected to fail as a COMException.
            Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
        }
    }
}
