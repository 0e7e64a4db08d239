/*
 * Runs a console COM client against the application server given by the arguments host, port and
 * user. It connects with Set_Appserver, logs in with ProgramLogin, and then calls one read and one
 * write provider method, Generic, EjecutarSQL and BuscarFechaServidor in that order, printing each
 * result. A COMException from any call is printed and gives exit code 1, and the client is
 * disposed on every exit path.
 */
using System;
using System.Runtime.InteropServices;
using KFdUnparBD;

namespace KFdUnparEjemplo
{
    /// <summary>
    /// Hace la parte del cliente COM: crea KFdUnpar, se conecta, ingresa y hace una llamada de cada grupo.
    /// Argumentos: host puerto usuario.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            KFdUnpar kfd = new KFdUnpar();
            try
            {
                kfd.Set_Appserver(args[0], args[1]);
                object datos;
                string txtError;
                int ret = kfd.ProgramLogin(new object[] { args[2] }, out datos, out txtError);
                Console.WriteLine("ProgramLogin: " + ret + " " + Texto(datos) + " " + txtError);
                // A return of 1 is a rejected login, so the program exits with 1 and makes none of
                // the later calls.
                if (ret == 1) return 1;

                int recs;
                // Parametros goes by ref as an object that holds an object[] of the user and 10.
                object parametros = new object[] { args[2], 10 };
                object owner = "";
                object paquete = kfd.AS_GetRecords("dspEmpleados", -1, out recs, 0, "select * from empleados", ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords: " + paquete + " (" + recs + " registros)");

                int errores;
                object result = kfd.AS_ApplyUpdates("dspEmpleados", "delta de " + args[2], -1, out errores, ref owner);
                // DBNull.ToString gives an empty string, so the DBNull result is printed by name
                // to make it visible.
                Console.WriteLine("AS_ApplyUpdates: " + (result is DBNull ? "DBNull" : result) + ", " + errores + " errores, " + owner);

                ret = kfd.Generic(new object[] { "programa", args[2] }, out datos);
                Console.WriteLine("Generic: " + ret + " " + Texto(datos));

                ret = kfd.EjecutarSQL(new object[] { "select nombre from usuarios where codigo = @codigo", args[2] }, out datos, out txtError);
                Console.WriteLine("EjecutarSQL: " + ret + " " + Texto(datos) + " " + txtError);

                Console.WriteLine("BuscarFechaServidor: " + kfd.BuscarFechaServidor());
                return 0;
            }
            catch (COMException e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
            finally
            {
                // Dispose also runs on the early return after a failed login and after a caught
                // COMException.
                kfd.Dispose();
            }
        }

        static string Texto(object datos)
        {
            // An object[] such as { "ana" } prints as "{ ana }". Any other value goes through
            // Convert.ToString, which gives an empty string for null.
            return datos is object[] ? "{ " + string.Join(", ", (object[])datos) + " }" : Convert.ToString(datos);
        }
    }
}
