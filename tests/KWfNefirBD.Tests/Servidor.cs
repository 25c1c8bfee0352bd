using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KWfNefirWCF;

namespace KWfNefirBD.Tests
{
    /// <summary>
    /// The stand-in server's ServiceHost, opened in the test process on a free loopback port. It
    /// takes 10 sessions at once under Mono, so each test closes the clients it opens.
    /// </summary>
    public class Servidor : IDisposable
    {
        public readonly string Puerto;
        private ServiceHost host;

        public Servidor()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            host = KWfNefirService.Abrir(int.Parse(Puerto));
        }

        /// <summary>Connects a KWfNefir as a COM client does.</summary>
        public KWfNefir Conectar()
        {
            KWfNefir cliente = new KWfNefir();
            cliente.Set_Appserver("localhost", Puerto);
            return cliente;
        }

        /// <summary>Logs the client in; returns what ProgramLogin returned.</summary>
        public static int Ingresar(KWfNefir cliente, string usuario = "ADMIN", string clave = "clave")
        {
            Object pDataOUT;
            string pStError;
            return cliente.ProgramLogin(new object[] { usuario, clave }, out pDataOUT, out pStError);
        }

        /// <summary>Drops every session: aborts the host and opens it again on the same port.</summary>
        public void Reiniciar()
        {
            host.Abort();
            host = KWfNefirService.Abrir(int.Parse(Puerto));
        }

        public void Dispose()
        {
            host.Abort();
        }
    }
}
