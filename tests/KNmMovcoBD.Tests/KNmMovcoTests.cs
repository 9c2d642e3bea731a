/*
 * Runs the KNmMovco client against the in-process ServidorAplicacion on a loopback port, with a
 * fresh client and server for each test. The constructor sends Console output to a StringWriter,
 * so the line the server writes for each call can be checked as text alongside the return values.
 * Rows saved by AS_ApplyUpdates live in the server's static table and survive Reiniciar, while a
 * login belongs to a session and is lost with it. Most tests call Ingresar first because the
 * server refuses other calls until ProgramLogin succeeds.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmMovcoBD;
using Xunit;

namespace KNmMovcoBD.Tests
{
    public class KNmMovcoTests : IDisposable
    {
        /// <summary>
        /// PuertoLibre runs during field initialization, so the port is known before the
        /// constructor opens the host on it.
        /// </summary>
        readonly string puerto = PuertoLibre();
        readonly StringWriter salida = new StringWriter();
        readonly KNmMovco cliente = new KNmMovco();
        ServiceHost host;

        public KNmMovcoTests()
        {
            // Console.SetOut is process-wide, and the server runs in this process, so its call log
            // lands in salida.
            Console.SetOut(salida);
            host = ServidorAplicacion.Abrir(puerto);
            cliente.Set_Appserver("localhost", puerto);
        }

        public void Dispose()
        {
            host.Abort();
        }

        /// <summary>
        /// Binding to port 0 lets the operating system pick a free loopback port. The listener is
        /// stopped at once so that ServidorAplicacion.Abrir can listen on the same number.
        /// </summary>
        static string PuertoLibre()
        {
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto.ToString();
        }

        /// <summary>
        /// The result and the error are ignored, so this only opens a session. With an empty user
        /// the login is refused and the session stays closed.
        /// </summary>
        void Ingresar(string usuario)
        {
            object datos;
            string error;
            cliente.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error);
        }

        /// <summary>
        /// Aborting and reopening on the same port drops every session, and the server's conectado
        /// flag with it, while the static provider table keeps its rows.
        /// </summary>
        void Reiniciar()
        {
            host.Abort();
            host = ServidorAplicacion.Abrir(puerto);
        }

        [Fact]
        public void ProgramLogin_devuelve_los_datos_del_servidor_o_su_rechazo()
        {
            object datos;
            string error;
            // The server echoes pDataIN as pDataOUT, so datos comes back holding the same user and
            // password.
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana", "clave" }, (object[])datos);

            // An empty user makes the server return 1 and put its refusal text in error.
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.Contains("Usuario vacío", error);
        }

        [Fact]
        public void AS_ApplyUpdates_AS_GetRecords_y_AS_GetProviderNames_guardan_y_devuelven_las_filas()
        {
            Ingresar("ana");
            int errores, registros;
            object dueno = "d", parametros = DBNull.Value;
            // The server returns null here, and the client is expected to turn it into
            // DBNull.Value.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("clientes", new object[] { "uno", "dos" }, -1, out errores, ref dueno));
            Assert.Equal(0, errores);

            // CommandText goes in as null and parametros as DBNull.Value. Afterwards parametros is
            // expected to be an empty string, and registros to be 2, the two rows saved just
            // above.
            Assert.Equal(new object[] { "uno", "dos" }, (object[])cliente.AS_GetRecords("clientes", -1, out registros, 0, null, ref parametros, ref dueno));
            Assert.Equal(2, registros);
            Assert.Equal("", parametros);

            parametros = 7;
            cliente.AS_GetRecords("clientes", -1, out registros, 0, "", ref parametros, ref dueno);
            // The server logs ProviderName, Count, Options, CommandText, Params and OwnerData in
            // that order, with arrays in brackets. The empty CommandText prints as nothing, and
            // the scalar 7 arrives as the one-item array [7].
            Assert.Contains("AS_GetRecords(clientes, -1, 0, , [7], d)", salida.ToString());
            Assert.Equal("", parametros);

            // Contains rather than Equal, since the static provider table may still hold names
            // left by other tests.
            Assert.Contains("clientes", (object[])cliente.AS_GetProviderNames());
        }

        [Fact]
        public void Pedidos_al_proveedor_llegan_y_vuelven()
        {
            Ingresar("ana");
            object dueno = "d", parametros = new object[] { 1, 2 };
            Assert.Equal("clientes", cliente.AS_GetParams("clientes", ref dueno));
            // DBNull.Value is expected to reach the server as a one-item array holding an empty
            // string, which AS_DataRequest echoes back.
            Assert.Equal(new object[] { "" }, (object[])cliente.AS_DataRequest("clientes", DBNull.Value));
            Assert.Equal(new object[] { "x", 3 }, (object[])cliente.AS_DataRequest("clientes", new object[] { "x", 3 }));
            Assert.Equal("fila", cliente.AS_RowRequest("clientes", "fila", 1, ref dueno));

            // The server leaves its ref arguments untouched, so both come back as they were sent.
            cliente.AS_Execute("clientes", "delete", ref parametros, ref dueno);
            Assert.Contains("AS_Execute(clientes, delete, [1, 2], d)", salida.ToString());
            Assert.Equal(new object[] { 1, 2 }, (object[])parametros);
            Assert.Equal("d", dueno);
        }

        [Fact]
        public void Generic_envia_un_DBNull_como_cadena_vacia()
        {
            Ingresar("ana");
            object datos;
            // The server returns the array's length, so DBNull.Value sent as { "" } gives 1.
            Assert.Equal(1, cliente.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, (object[])datos);
            Assert.Equal(2, cliente.Generic(new object[] { "a", "b" }, out datos));
            Assert.Equal(new object[] { "a", "b" }, (object[])datos);
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_la_fecha_del_servidor()
        {
            Ingresar("ana");
            var antes = DateTime.Now;
            var fecha = cliente.BuscarFechaServidor();
            // Client and server share the machine clock, so the server's DateTime.Now must fall
            // within a second of the times read around the call.
            Assert.InRange(fecha, antes.AddSeconds(-1), DateTime.Now.AddSeconds(1));
        }

        [Fact]
        public void ActualizarSalidas_llega_al_servidor()
        {
            Ingresar("ana");
            cliente.ActualizarSalidas("P01");
            Assert.Contains("ActualizarSalidas(P01)", salida.ToString());
        }

        [Fact]
        public void AsignaEmpresa_llega_al_servidor()
        {
            Ingresar("ana");
            cliente.AsignaEmpresa(new object[] { "E1", 2 });
            Assert.Contains("AsignaEmpresa([E1, 2])", salida.ToString());
        }

        [Fact]
        public void GenerarRMT_devuelve_la_respuesta_del_servidor()
        {
            Ingresar("ana");
            // The server answers with the array's length, here 3.
            Assert.Equal(3, cliente.GenerarRMT(new object[] { "a", "b", "c" }));
            Assert.Contains("GenerarRMT([a, b, c])", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_devuelve_la_respuesta_del_servidor()
        {
            Ingresar("ana");
            object datos;
            cliente.BuscarPathProgramaArreglo(new object[] { "PRG" }, "p", "T", "U", out datos);
            Assert.Equal(new object[] { "PRG" }, (object[])datos);
            Assert.Contains("BuscarPathProgramaArreglo([PRG], p, T, U)", salida.ToString());
        }

        [Fact]
        public void EjecutarSQL_devuelve_la_respuesta_del_servidor()
        {
            Ingresar("ana");
            object datos;
            string error;
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])datos);
            Assert.Equal("", error);
        }

        [Fact]
        public void Tras_reiniciar_el_servidor_reconecta_e_ingresa_de_nuevo()
        {
            Ingresar("ana");
            int errores, registros;
            object dueno = null, parametros = DBNull.Value, datos;
            string error;
            // Saves "p1" under pedidos before the restarts. The static table keeps it through both
            // of them.
            cliente.AS_ApplyUpdates("pedidos", new object[] { "p1" }, -1, out errores, ref dueno);

            Reiniciar();
            // After the restart the new session has no login, so this call succeeds only if the
            // client logs in again before it is sent.
            Assert.Equal(new object[] { "p1" }, (object[])cliente.AS_GetRecords("pedidos", -1, out registros, 0, "", ref parametros, ref dueno));
            Reiniciar();
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            // Splitting on the log line gives one more piece than there are occurrences. That
            // means three logins: the first from Ingresar and one after each Reiniciar.
            Assert.Equal(3, salida.ToString().Split(new[] { "ProgramLogin([ana, clave])" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void Tras_reiniciar_el_servidor_un_ingreso_rechazado_llega_como_COMException()
        {
            // The test expects the client to repeat this refused login after the restart, and to
            // report the server's refusal text as a COMException from the next call.
            Ingresar("");
            int registros;
            object dueno = null, parametros = DBNull.Value;
            Reiniciar();
            var ex = Assert.Throws<COMException>(() => cliente.AS_GetRecords("pedidos", -1, out registros, 0, "", ref parametros, ref dueno));
            Assert.Contains("Usuario vacío", ex.Message);
        }

        [Fact]
        public void Las_fallas_del_servidor_llegan_como_COMException_con_su_texto()
        {
            // There has been no login yet, so the server's Registrar throws a FaultException. The
            // test expects its text inside a COMException.
            Assert.Contains("no ha ingresado", Assert.Throws<COMException>(() => cliente.BuscarFechaServidor()).Message);
            Ingresar("ana");
            int registros;
            object dueno = null, parametros = DBNull.Value;
            // "nadie" was never written, and AS_GetRecords looks providers up without creating
            // them, so the server faults with this text.
            Assert.Contains("Proveedor desconocido: nadie", Assert.Throws<COMException>(() => cliente.AS_GetRecords("nadie", -1, out registros, 0, "", ref parametros, ref dueno)).Message);
            Assert.Contains("Código de programa vacío", Assert.Throws<COMException>(() => cliente.ActualizarSalidas("")).Message);
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            Ingresar("ana");
            cliente.Dispose();
            // After Dispose the channel is closed, and any call is expected to fail as a
            // COMException.
            Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        }
    }
}
