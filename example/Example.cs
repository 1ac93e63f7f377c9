// The COM caller's part: logs in to the application server through KNmCrpla and prints a few results.
using System;
using KNmCrplaBD;

namespace Example
{
    public static class Example
    {
        /// <summary>
        /// Renders a value for the console, bracketing object arrays at every depth, so { 1, "A" }
        /// prints as [1, A]; anything else goes through Convert.ToString.
        /// </summary>
        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "[" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "]";
        }

        public static int Main(string[] args)
        {
            // Uso: Example.exe <host> <puerto> <usuario> <clave>
            using (KNmCrpla crpla = new KNmCrpla())
            {
                // Host and port come from the command line as strings; with fewer than four
                // arguments an args index throws IndexOutOfRangeException before any server call.
                crpla.Set_Appserver(args[0], args[1]);
                object salida;
                string error;
                int resultado = crpla.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
                Console.WriteLine("ProgramLogin: " + resultado + " " + Texto(salida) + " " + error);
                // A nonzero login result ends with exit code 1 and skips every later call.
                if (resultado != 0)
                    return 1;
                Console.WriteLine("BuscarFechaServidor: " + crpla.BuscarFechaServidor());
                // The statement and its parameter value 42 travel in one object array, statement
                // first.
                resultado = crpla.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS WHERE CODIGO = ?", 42 }, out salida, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + Texto(salida) + " " + error);
                int registros;
                // Params and OwnerData are passed by ref, so the call may replace them; the
                // example prints only the record count and the returned data.
                object parametros = new object[] { 1, "A" };
                object propietario = null;
                object datos = crpla.AS_GetRecords("dspEmpleados", -1, out registros, 0, null, ref parametros, ref propietario);
                Console.WriteLine("AS_GetRecords: " + registros + " " + Texto(datos));
            }
            return 0;
        }
    }
}
