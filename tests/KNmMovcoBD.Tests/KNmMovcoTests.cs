using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AppServer;
using KNmMovcoBD;
using Xunit;

namespace KNmMovcoBD.Tests
{
    public class KNmMovcoTests : IDisposable
    {
        readonly string puerto = PuertoLibre();
        readonly StringWriter salida = new StringWriter();
        readonly KNmMovco cliente = new KNmMovco();
        ServiceHost host;

        public KNmMovcoTests()
        {
            Console.SetOut(salida);
            host = ServidorAplicacion.Abrir(puerto);
            cliente.Set_Appserver("localhost", puerto);
        }

        public void Dispose()
        {
            host.Abort();
        }

        static string PuertoLibre()
        {
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto.ToString();
        }

        [Fact]
        public void ProgramLogin_devuelve_los_datos_del_servidor_o_su_rechazo()
        {
            object datos;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana", "clave" }, (object[])datos);

            Assert.Equal(1, cliente.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.Contains("Usuario vacío", error);
        }
    }
}
