/*
 * Exercises each KWfNefir member once against the fixture's shared in-process server, as a COM
 * client would. Most checks compare against values the server computes from what it received:
 * echoed arrays, counts, stored rows and stored params. Every test but the login test logs in
 * first through Servidor.Ingresar as ADMIN. Provider names differ per test because the server
 * keeps providers in one static table shared by every session. Two tests also use Servidor.Lento,
 * counting the server's printed lines to show that a call whose answer timed out was sent only
 * once.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Xunit;

namespace KWfNefirBD.Tests
{
    /// <summary>One test for each job, through KWfNefir as a COM client uses it.</summary>
    public class TrabajosTests : IClassFixture<Servidor>, IDisposable
    {
        private readonly KWfNefir cliente;
        private Object OwnerData = null;

        public TrabajosTests(Servidor servidor)
        {
            cliente = servidor.Conectar();
        }

        public void Dispose()
        {
            cliente.Dispose();
        }

        [Fact]
        public void Set_Appserver_and_ProgramLogin_open_a_session()
        {
            Object pDataOUT;
            string pStError;
            // This passes only if usuarios.txt holds the line "CONSULTA;consulta". pDataOUT then
            // carries the logged-in user's name.
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "CONSULTA", "consulta" }, out pDataOUT, out pStError));
            Assert.Equal(new object[] { "CONSULTA" }, pDataOUT);
            // The server joins provider names with ";", so the answer is a string even when no
            // provider exists.
            Assert.IsType<string>(cliente.AS_GetProviderNames());
        }

        [Fact]
        public void AS_ApplyUpdates_adds_rows_that_AS_GetRecords_returns()
        {
            Servidor.Ingresar(cliente);
            int ErrorCount, RecsOut;
            object[] Delta = { new object[] { 1, "Ana" }, new object[] { 2, "Luis" }, new object[] { 3, "Eva" } };
            // The server appends each element of Delta as one row, giving three rows here.
            cliente.AS_ApplyUpdates("T_REGISTROS", Delta, 0, out ErrorCount, ref OwnerData);
            Assert.Equal(0, ErrorCount);

            Object Params = new object[] { "x" };
            // Count 2 takes the first two of the three rows, and RecsOut is the number actually
            // returned, 2.
            Object filas = cliente.AS_GetRecords("T_REGISTROS", 2, out RecsOut, 0, null, ref Params, ref OwnerData);
            Assert.Equal(new object[] { Delta[0], Delta[1] }, filas);
            Assert.Equal(2, RecsOut);

            // A delta whose answer times out may have been applied: it is not sent again.
            string salida = Servidor.Lento("T_LENTO", conectado => Assert.Throws<COMException>(() => conectado.AS_ApplyUpdates("T_LENTO", Delta, 0, out ErrorCount, ref OwnerData)));
            // Exactly one printed AS_ApplyUpdates T_LENTO line shows the client did not send the
            // delta a second time.
            Assert.Single(Regex.Matches(salida, "AS_ApplyUpdates T_LENTO"));
        }

        [Fact]
        public void AS_GetProviderNames_lists_the_providers()
        {
            Servidor.Ingresar(cliente);
            int ErrorCount;
            cliente.AS_ApplyUpdates("T_NOMBRES", new object[] { "fila" }, 0, out ErrorCount, ref OwnerData);
            // Splitting on ";" mirrors how the server joins the provider names.
            Assert.Contains("T_NOMBRES", ((string)cliente.AS_GetProviderNames()).Split(';'));
        }

        [Fact]
        public void AS_Execute_keeps_params_that_AS_GetParams_returns()
        {
            Servidor.Ingresar(cliente);
            Object Params = new object[] { 7, "siete" };
            cliente.AS_Execute("T_PARAMS", "UPDATE T SET A = :A", ref Params, ref OwnerData);
            // AS_Execute stores Params on the T_PARAMS provider, and AS_GetParams returns the
            // stored value.
            Assert.Equal(Params, cliente.AS_GetParams("T_PARAMS", ref OwnerData));
        }

        [Fact]
        public void AS_RowRequest_returns_the_row_at_its_index()
        {
            Servidor.Ingresar(cliente);
            int ErrorCount;
            cliente.AS_ApplyUpdates("T_FILA", new object[] { "cero", "uno" }, 0, out ErrorCount, ref OwnerData);
            // The rows are "cero" at index 0 and "uno" at index 1, so Row 1 gives "uno".
            Assert.Equal("uno", cliente.AS_RowRequest("T_FILA", 1, 0, ref OwnerData));
        }

        [Fact]
        public void AS_DataRequest_sends_the_data()
        {
            Servidor.Ingresar(cliente);
            Assert.Equal(new object[] { "a", 2 }, cliente.AS_DataRequest("T_DATOS", new object[] { "a", 2 }));
        }

        [Fact]
        public void Generic_returns_what_the_server_answered()
        {
            Servidor.Ingresar(cliente);
            Object pDataOUT;
            // The server returns pDataIN.Length, which is 3, and echoes the array as pDataOUT.
            Assert.Equal(3, cliente.Generic(new object[] { "a", "b", "c" }, out pDataOUT));
            Assert.Equal(new object[] { "a", "b", "c" }, pDataOUT);
        }

        [Fact]
        public void BuscarFechaServidor_returns_the_server_clock()
        {
            Servidor.Ingresar(cliente);
            // Client and server share one machine and clock, so a minute either way is enough
            // margin.
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_reaches_the_server()
        {
            Servidor.Ingresar(cliente);
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            // The server runs in this process and prints "user operation arguments" for each call,
            // so capturing Console.Out shows what reached it.
            Console.SetOut(salida);
            try
            {
                cliente.ActualizarSalidas("PROG01");
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("ADMIN ActualizarSalidas PROG01", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_uses_the_company_of_AsignaEmpresa()
        {
            Servidor.Ingresar(cliente);
            cliente.AsignaEmpresa(new object[] { "EMP1" });
            Object pDataOUT;
            cliente.BuscarPathProgramaArreglo(new object[] { "NOMINA", "PAGOS" }, "-a", "A", "ADMIN", out pDataOUT);
            // Each path is the company, a backslash, the program, ".exe " and pStParams. For
            // example, EMP1 and NOMINA with "-a" give "EMP1\NOMINA.exe -a".
            Assert.Equal(new object[] { "EMP1\\NOMINA.exe -a", "EMP1\\PAGOS.exe -a" }, pDataOUT);
        }

        [Fact]
        public void GenerarRMT_returns_the_server_count()
        {
            Servidor.Ingresar(cliente);
            // The server's GenerarRMT returns the number of elements sent, which is 2.
            Assert.Equal(2, cliente.GenerarRMT(new object[] { "a", "b" }));
        }

        [Fact]
        public void EjecutarSQL_returns_the_server_result()
        {
            Servidor.Ingresar(cliente);
            Object pDataOUT;
            string pStError;
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out pDataOUT, out pStError));
            Assert.Equal(new object[] { "SELECT 1" }, pDataOUT);
            Assert.Equal("", pStError);

            // SQL whose answer times out may have run: it is not sent again.
            string salida = Servidor.Lento("INSERT LENTO", conectado => Assert.Throws<COMException>(() => conectado.EjecutarSQL(new object[] { "INSERT LENTO" }, out pDataOUT, out pStError)));
            // The SQL text is printed each time the server receives it, so a single match means it
            // was sent once.
            Assert.Single(Regex.Matches(salida, "INSERT LENTO"));
        }

        [Fact]
        public void Dispose_closes_the_channel()
        {
            Servidor.Ingresar(cliente);
            cliente.Dispose();
            // After Dispose, any call must fail with COMException.
            Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        }
    }
}
