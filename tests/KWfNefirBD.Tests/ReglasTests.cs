/*
 * Checks KWfNefir's error and session rules against the in-process server that Servidor opens.
 * Server faults must arrive as COMException carrying the server's text. A session lost to a host
 * restart must be renewed by replaying the login it was opened with. DBNull and null arguments
 * must reach the service converted. The reconnect tests open a Servidor of their own, so
 * restarting it leaves the fixture's shared server and its sessions alone. Each test's client is
 * disposed in Dispose because the server accepts only a limited number of sessions.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KWfNefirBD.Tests
{
    /// <summary>
    /// The rules the jobs rest on: server faults as COMException, reconnect with login replay after
    /// a lost session, and the DBNull and null conversions.
    /// </summary>
    public class ReglasTests : IClassFixture<Servidor>, IDisposable
    {
        private readonly KWfNefir cliente;
        private Object OwnerData = null;
        private int RecsOut;

        public ReglasTests(Servidor servidor)
        {
            cliente = servidor.Conectar();
        }

        public void Dispose()
        {
            cliente.Dispose();
        }

        private Object LeerTodo(KWfNefir conectado, string ProviderName)
        {
            Object Params = DBNull.Value;
            // RecsOut and OwnerData are fields only so that the out and ref arguments have
            // somewhere to go. Count -1 makes the server return every row.
            return conectado.AS_GetRecords(ProviderName, -1, out RecsOut, 0, "", ref Params, ref OwnerData);
        }

        [Fact]
        public void Server_faults_reach_the_caller_as_COMException_with_their_text()
        {
            // Before any login, the server's Recibido throws FaultException "Debe ingresar
            // primero". The test requires exactly that text as the COMException's Message.
            Assert.Equal("Debe ingresar primero", Assert.Throws<COMException>(() => cliente.AS_GetProviderNames()).Message);
            Servidor.Ingresar(cliente);
            // No call ever created NINGUNO, so the server's Buscar throws its unknown-provider
            // fault.
            Assert.Equal("Proveedor desconocido: NINGUNO", Assert.Throws<COMException>(() => LeerTodo(cliente, "NINGUNO")).Message);
        }

        [Fact]
        public void Refused_login_returns_1_with_the_server_text()
        {
            Object pDataOUT;
            string p_txtError;
            // The server looks up the line "ADMIN;mala" in usuarios.txt. That line is not there,
            // so it returns 1 and sets the refusal text.
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "ADMIN", "mala" }, out pDataOUT, out p_txtError));
            Assert.Equal("Usuario o clave incorrectos", p_txtError);
        }

        [Fact]
        public void After_a_lost_session_reconnecting_members_replay_the_login()
        {
            using (Servidor propio = new Servidor())
            using (KWfNefir conectado = propio.Conectar())
            {
                Servidor.Ingresar(conectado);
                int ErrorCount;
                conectado.AS_ApplyUpdates("T_RECONEXION", new object[] { "fila" }, 0, out ErrorCount, ref OwnerData);

                // Provider rows live in a static table, so they survive the restart. The new
                // session starts with no user, though, so this read succeeds only if the client
                // reconnects and logs in again.
                propio.Reiniciar();
                Assert.Equal(new object[] { "fila" }, LeerTodo(conectado, "T_RECONEXION"));

                // Here the first call after a lost session times out: EjecutarSQL renews the session
                // without running the SQL again, and the next call runs on it.
                propio.Reiniciar();
                Object pDataOUT;
                string pStError;
                Assert.Throws<COMException>(() => conectado.EjecutarSQL(new object[] { "SELECT 1" }, out pDataOUT, out pStError));
                Assert.Equal(0, conectado.EjecutarSQL(new object[] { "SELECT 1" }, out pDataOUT, out pStError));
            }
        }

        [Fact]
        public void After_a_lost_session_other_members_report_the_inactivity_message()
        {
            using (Servidor propio = new Servidor())
            using (KWfNefir conectado = propio.Conectar())
            {
                Servidor.Ingresar(conectado);
                propio.Reiniciar();
                Object pDataOUT;
                // Generic is not one of the members that replay the login. After the restart it
                // must fail with the inactivity message instead.
                COMException error = Assert.Throws<COMException>(() => conectado.Generic(new object[] { "a" }, out pDataOUT));
                Assert.Contains("El tiempo de inactividad ha sido superado", error.Message);
            }
        }

        [Fact]
        public void A_refused_replayed_login_throws_the_server_text()
        {
            using (Servidor propio = new Servidor())
            using (KWfNefir conectado = propio.Conectar())
            {
                // This login is refused and its result is ignored. After the restart, the replayed
                // login is refused the same way, and its pStError text becomes the exception
                // message.
                Servidor.Ingresar(conectado, "ADMIN", "mala");
                propio.Reiniciar();
                Assert.Equal("Usuario o clave incorrectos", Assert.Throws<COMException>(() => LeerTodo(conectado, "T_REGISTROS")).Message);
            }
        }

        [Fact]
        public void DBNull_and_null_are_converted_for_the_service()
        {
            Servidor.Ingresar(cliente);
            int ErrorCount;
            // The server's AS_ApplyUpdates returns null, and the client must hand that back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("T_CONVERSION", new object[] { "fila" }, 0, out ErrorCount, ref OwnerData));

            Object Params = DBNull.Value;
            // Params goes out as DBNull.Value with a null CommandText. The test expects Params to
            // come back as "".
            cliente.AS_GetRecords("T_CONVERSION", -1, out RecsOut, 0, null, ref Params, ref OwnerData);
            Assert.Equal("", Params);

            // The server echoes Data, so DBNull.Value sent here must arrive as the one-element
            // array {""}.
            Assert.Equal(new object[] { "" }, cliente.AS_DataRequest("T_CONVERSION", DBNull.Value));
            Object pDataOUT;
            // The server's Generic returns pDataIN.Length. DBNull.Value becomes {""}, so the count
            // is 1, and the echo is {""}.
            Assert.Equal(1, cliente.Generic(DBNull.Value, out pDataOUT));
            Assert.Equal(new object[] { "" }, pDataOUT);
        }
    }
}
