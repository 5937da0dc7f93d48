/*
 * Logs in to the application server named on the command line, calls each KNmImser operation once
 * and prints what comes back. The login result gates everything else: a nonzero result ends the
 * run with exit code 1. The later calls go first through KNmImser's own methods, then through its
 * IAppServer interface, and Dispose comes last.
 */
using System;
using System.Linq;
using KNmImserBD;
using Midas;

namespace Example
{
    /// <summary>
    /// Does what a COM client of KNmImserBD.KNmImser does: Example.exe HOST PORT USER.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Arrays print recursively in braces, byte arrays only by length and null as the word
        /// null; for example new object[] { "a", 1 } prints as {a, 1}.
        /// </summary>
        private static string Show(object value)
        {
            if (value is object[])
                return "{" + string.Join(", ", ((object[])value).Select(Show)) + "}";
            if (value is byte[])
                return "byte[" + ((byte[])value).Length + "]";
            return value == null ? "null" : value.ToString();
        }

        /// <summary>
        /// args[0] is the host, args[1] the port and args[2] the user, so fewer than three
        /// arguments throw before any server call.
        /// </summary>
        public static int Main(string[] args)
        {
            KNmImser server = new KNmImser();
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int result = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + Show(dataOut) + " '" + error + "'");
            if (result != 0)
                return 1;

            Console.WriteLine("Generic: " + server.Generic(new object[] { "a", 1 }, out dataOut) + " " + Show(dataOut));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            server.ActualizarSalidas("PROG01");
            Console.WriteLine("ActualizarSalidas: done");
            server.BuscarPathProgramaArreglo(new object[] { "PROG01", "PROG02" }, "-p", "A", args[2], out dataOut);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(dataOut));
            Console.WriteLine("GenerarRMT: " + server.GenerarRMT(new object[] { 1, 2, 3 }));
            server.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: done");
            Console.WriteLine("EjecutarSQL: " + server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error) + " " + Show(dataOut));
            Console.WriteLine("Procesar: " + server.Procesar(new object[] { "P1" }, out dataOut, out error) + " " + Show(dataOut));
            Console.WriteLine("Progreso: " + server.Progreso(new object[] { 50 }, out dataOut, out error) + " " + Show(dataOut));

            // The same instance, already logged in, is used through the Midas interface from here
            // on.
            IAppServer midas = server;
            object owner = null;
            int count;
            // owner starts as null and is passed by reference to each call below, any of which may
            // replace it.
            object packet = midas.AS_ApplyUpdates("Clientes", new byte[] { 1, 2, 3, 4 }, -1, out count, ref owner);
            // Show would print DBNull as an empty string, so it is named outright.
            Console.WriteLine("AS_ApplyUpdates: " + (packet is DBNull ? "DBNull" : Show(packet)) + " errors " + count);
            // Params is declared ref object, so the array must sit in an object variable to be
            // passed by reference.
            object parameters = new object[] { "x", "y" };
            packet = midas.AS_GetRecords("Clientes", -1, out count, 0, "", ref parameters, ref owner);
            Console.WriteLine("AS_GetRecords: " + Show(packet) + " records " + count);
            Console.WriteLine("AS_DataRequest: " + midas.AS_DataRequest("Clientes", new object[] { 1, 2 }));
            Console.WriteLine("AS_GetProviderNames: " + midas.AS_GetProviderNames());
            Console.WriteLine("AS_GetParams: " + midas.AS_GetParams("Clientes", ref owner));
            Console.WriteLine("AS_RowRequest: " + midas.AS_RowRequest("Clientes", 7, 1, ref owner));
            parameters = null;
            midas.AS_Execute("Clientes", "DELETE", ref parameters, ref owner);
            Console.WriteLine("AS_Execute: " + parameters);
            server.Dispose();
            Console.WriteLine("Dispose: done");
            return 0;
        }
    }
}
