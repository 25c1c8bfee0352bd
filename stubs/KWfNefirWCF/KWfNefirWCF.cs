// Stand-in for the application server that hosts IKWfNefirWCF, which can't be had here. It lets
// the library run: users log in against usuarios.txt beside the program, providers are kept in
// memory for the whole server, every answer is computed from what the calls sent, and each call
// prints one line with the session's user, the operation and what it received.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using KactusDiscovery;
using KWfNefirBD.ServiceReference;

namespace KWfNefirWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KWfNefirService : IKWfNefirWCF
    {
        // A provider's rows and its params as last kept by AS_Execute, by provider name.
        private class Proveedor
        {
            public List<object> Filas = new List<object>();
            public object Params;
        }

        private static Dictionary<string, Proveedor> proveedores = new Dictionary<string, Proveedor>();

        private string usuario = null;
        private string empresa = "";

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(args.Length > 0 ? int.Parse(args[0]) : 8523);
            Console.WriteLine("KWfNefirWCF stand-in at " + host.Description.Endpoints[0].Address + "; Enter stops it");
            Console.ReadLine();
            host.Close();
        }

        /// <summary>Opens the service at net.tcp://localhost:port/KWfNefirWCF.</summary>
        public static ServiceHost Abrir(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KWfNefirService));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKWfNefirWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KWfNefirWCF");
            KnownTypesOperationBehavior.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        private static string Texto(object valor)
        {
            if (valor is object[])
                return "{" + string.Join(", ", ((object[])valor).Select(Texto)) + "}";
            return valor == null ? "null" : valor.ToString();
        }

        // Prints the call, then refuses it when the session has not logged in.
        private void Recibido(string operacion, params object[] valores)
        {
            Console.WriteLine((usuario ?? "-") + " " + operacion + " " + string.Join(" ", valores.Select(Texto)));
            if (usuario == null)
                throw new FaultException("Debe ingresar primero");
        }

        // Buscar and Crear are called under lock (proveedores), which guards every provider.
        private static Proveedor Buscar(string ProviderName)
        {
            Proveedor proveedor;
            if (!proveedores.TryGetValue(ProviderName, out proveedor))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            return proveedor;
        }

        private static Proveedor Crear(string ProviderName)
        {
            if (!proveedores.ContainsKey(ProviderName))
                proveedores[ProviderName] = new Proveedor();
            return proveedores[ProviderName];
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("- ProgramLogin " + Texto(pDataIN[0]));
            string linea = pDataIN[0] + ";" + pDataIN[1];
            if (File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usuarios.txt")).Contains(linea))
            {
                usuario = pDataIN[0].ToString();
                pDataOUT = new object[] { usuario };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave incorrectos";
            return 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibido("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            lock (proveedores)
                Crear(ProviderName).Filas.AddRange((object[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Recibido("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            lock (proveedores)
            {
                List<object> todas = Buscar(ProviderName).Filas;
                object[] filas = (Count < 0 ? todas : todas.Take(Count)).ToArray();
                RecsOut = filas.Length;
                return filas;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Recibido("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Recibido("AS_GetProviderNames");
            lock (proveedores)
                return string.Join(";", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Recibido("AS_GetParams", ProviderName);
            lock (proveedores)
                return proveedores.ContainsKey(ProviderName) ? proveedores[ProviderName].Params : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Recibido("AS_RowRequest", ProviderName, Row, RequestType);
            lock (proveedores)
                return Buscar(ProviderName).Filas[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Recibido("AS_Execute", ProviderName, CommandText, Params);
            lock (proveedores)
                Crear(ProviderName).Params = Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibido("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibido("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibido("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibido("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(empresa + "\\" + programa + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibido("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibido("AsignaEmpresa", pDataIN);
            empresa = pDataIN[0].ToString();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibido("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
