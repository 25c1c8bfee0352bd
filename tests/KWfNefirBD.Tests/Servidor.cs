using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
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

        /// <summary>
        /// Runs llamada on a client logged in to a server of its own, with a 1 s operation timeout,
        /// while that server holds the first call that names marca for 3 s before it runs it, as a
        /// slow server does; returns the lines the server printed meanwhile.
        /// </summary>
        public static string Lento(string marca, Action<KWfNefir> llamada)
        {
            using (Servidor propio = new Servidor())
            using (KWfNefir conectado = propio.Conectar())
            {
                Ingresar(conectado);
                IContextChannel canal = (IContextChannel)typeof(KWfNefir).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(conectado);
                canal.OperationTimeout = TimeSpan.FromSeconds(1);
                TextWriter consola = Console.Out;
                Demora salida = new Demora(marca);
                Console.SetOut(salida);
                try
                {
                    llamada(conectado);
                }
                finally
                {
                    Console.SetOut(consola);
                }
                return salida.ToString();
            }
        }

        private class Demora : StringWriter
        {
            private readonly string marca;
            private bool demorado = false;

            public Demora(string marca)
            {
                this.marca = marca;
            }

            public override void WriteLine(string value)
            {
                base.WriteLine(value);
                if (!demorado && value.Contains(marca))
                {
                    demorado = true;
                    Thread.Sleep(3000);
                }
            }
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
