// Stand-in for the payroll application server, which is not rebuilt here. It hosts the WCF
// contract IKNmCrplaWCF on net.tcp://localhost:{port}/KNmCrplaWCF, one instance per session,
// prints a line for each call, and computes each answer from what the session sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using KNmCrplaBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// Una sesión del servidor de aplicaciones de prueba.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmCrplaWCF
    {
        private string usuario;
        private object empresa;
        private readonly List<object> proveedores = new List<object>();

        public static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8731;
            Abrir(puerto);
            Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://localhost:" + puerto + "/KNmCrplaWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Abre el servidor en el puerto dado y lo devuelve abierto.
        /// </summary>
        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmCrplaWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/KNmCrplaWCF");
            ObjectArrayKnownType.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            if (arreglo != null)
                return "[" + string.Join(", ", arreglo.Select(Texto)) + "]";
            return valor == null ? "null" : valor.ToString();
        }

        private void Registrar(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", argumentos.Select(Texto)) + ")");
            if (usuario == null && operacion != "ProgramLogin")
                throw new FaultException("No hay sesión iniciada: llame primero a ProgramLogin");
        }

        private void Proveedor(string nombre)
        {
            if (!proveedores.Contains(nombre))
                proveedores.Add(nombre);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", (object)pDataIN);
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario vacío: no se puede iniciar sesión";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", (object)pDataIN);
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", (object)pDataIN);
            pDataOUT = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Proveedor(ProviderName);
            RecsOut = Params.Length;
            return new object[] { ProviderName, CommandText }.Concat(Params).ToArray();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Proveedor(ProviderName);
            ErrorCount = 0;
            return Delta;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            Proveedor(ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return proveedores.ToArray();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName, OwnerData);
            Proveedor(ProviderName);
            return new object[] { ProviderName, OwnerData };
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Proveedor(ProviderName);
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Proveedor(ProviderName);
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("CommandText vacío");
            OwnerData = CommandText;
        }
    }
}
