/*
 * Runs KWfNefir from the command line: it points the client at HOST and PORT, logs in with USER
 * and PASSWORD, sends two rows to the EMPLEADOS provider, reads that provider's rows back and
 * prints each one, then prints the server's date.
 */
using System;
using KWfNefirBD;

namespace Example
{
    /// <summary>
    /// Uses KWfNefir as a COM client would: Example.exe HOST PORT USER PASSWORD.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KWfNefir server = new KWfNefir();
            server.Set_Appserver(args[0], args[1]);

            Object pDataOUT;
            string pStError;
            // A result of 1 is taken as a refused login, and pStError then carries the server's
            // text.
            if (server.ProgramLogin(new object[] { args[2], args[3] }, out pDataOUT, out pStError) == 1)
            {
                Console.WriteLine("Login refused: " + pStError);
                server.Dispose();
                return;
            }

            int ErrorCount, RecsOut;
            Object OwnerData = null;
            Object Params = DBNull.Value;
            object[] Delta = { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
            server.AS_ApplyUpdates("EMPLEADOS", Delta, 0, out ErrorCount, ref OwnerData);

            // Count -1 asks for every row; the server in KWfNefirService answers with all of the
            // provider's rows.
            object[] filas = (object[])server.AS_GetRecords("EMPLEADOS", -1, out RecsOut, 0, "", ref Params, ref OwnerData);
            foreach (object[] fila in filas)
                Console.WriteLine(string.Join(" | ", fila));
            Console.WriteLine("Server date: " + server.BuscarFechaServidor());
            server.Dispose();
        }
    }
}
