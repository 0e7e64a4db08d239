// Plain stand-in for the application server: it hosts IKFdUnparWCF on this machine and answers
// each call from its input and the session's login and company. It keeps no data and runs no SQL.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KFdUnparBD.ServiceReference;

namespace KFdUnparServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KFdUnparServicio : IKFdUnparWCF
    {
        /// <summary>Codigos de programa recibidos por ActualizarSalidas, de todas las sesiones.</summary>
        public static readonly List<string> Salidas = new List<string>();

        private string usuario;
        private string empresa = "";
        private string proveedores = "";

        public static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]));
            Console.WriteLine("KFdUnparServer escuchando en net.tcp://localhost:" + args[0] + "/KFdUnparWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KFdUnparServicio));
            host.AddServiceEndpoint(typeof(IKFdUnparWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KFdUnparWCF");
            host.Open();
            return host;
        }

        private void VerificarLogin()
        {
            if (usuario == null)
                throw new FaultException("Sesion sin login: ingrese nuevamente");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usu = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = new object[] { usu };
            if (usu == "")
            {
                pStError = "Usuario no valido";
                return 1;
            }
            usuario = usu;
            pStError = "";
            return 0;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            VerificarLogin();
            proveedores += (proveedores == "" ? "" : ",") + ProviderName;
            RecsOut = Params.Length;
            return ProviderName + "|" + CommandText + "|" + string.Join(",", Params);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            VerificarLogin();
            ErrorCount = 0;
            OwnerData = ProviderName + "|" + Delta;
            return null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            VerificarLogin();
            return ProviderName + "|" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            VerificarLogin();
            return proveedores;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            VerificarLogin();
            return ProviderName + "|" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            VerificarLogin();
            return ProviderName + "|" + RequestType + "|" + Row + "|" + OwnerData;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            VerificarLogin();
            OwnerData = ProviderName + "|" + CommandText + "|" + Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            VerificarLogin();
            pDataOUT = new object[] { usuario, empresa, string.Join(",", pDataIN) };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            VerificarLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            VerificarLogin();
            lock (Salidas) Salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            VerificarLogin();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = pStTipUsua + "/" + pStCodUsua + "/" + pArrPrograma[i] + ".exe " + pStParams;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            VerificarLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            VerificarLogin();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            VerificarLogin();
            string sql = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = new object[] { usuario, empresa, string.Join("|", pDataIN) };
            pStError = sql == "" ? "Sentencia SQL vacia" : "";
            return sql == "" ? 1 : 0;
        }
    }
}
