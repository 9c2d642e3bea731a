// Hace la parte del cliente MIDAS de Delphi, que llama a KNmMovco por COM.
// Argumentos: host puerto usuario clave [proveedor fila...]
using System;
using System.Linq;
using KNmMovcoBD;

namespace Ejemplo
{
    /// <summary>
    /// Acts as a command-line client for KNmMovco. The first two arguments give the server's host
    /// and port, and the third and fourth give the user and password.
    /// </summary>
    class Ejemplo
    {
        static void Main(string[] args)
        {
            var servidor = new KNmMovco();
            servidor.Set_Appserver(args[0], args[1]);

            object datos;
            string error;
            // User and password go in as a two-item array. A result of 0 means the server accepted
            // the login, and the error text is printed whether or not it did.
            int resultado = servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + error);

            if (resultado == 0)
            {
                Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
                // A fifth argument names a provider. Any arguments after it are sent to that
                // provider as rows, and then all of its rows are read back and printed.
                if (args.Length > 4)
                {
                    int errores, registros;
                    object dueno = null, parametros = DBNull.Value;
                    servidor.AS_ApplyUpdates(args[4], args.Skip(5).ToArray<object>(), -1, out errores, ref dueno);
                    var filas = (object[])servidor.AS_GetRecords(args[4], -1, out registros, 0, "", ref parametros, ref dueno);
                    Console.WriteLine(args[4] + ": " + string.Join(", ", filas));
                }
            }
            // Closes the channel, so any later call on servidor fails.
            servidor.Dispose();
        }
    }
}
