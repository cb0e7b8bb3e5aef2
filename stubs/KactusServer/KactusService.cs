// Stand-in for the Kactus application server, which cannot be had here: it hosts IKNmAcdisWCF over
// net.tcp, one instance a session, logs every call it receives and answers from the call's own arguments.
// Run: mono KactusServer.exe [port] [provider ...]  (port 8523 when none; the providers AS_GetProviderNames names)
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmAcdisBD.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusService : IKNmAcdisWCF
    {
        public static string[] Proveedores = new string[0];
        string usuario;

        public static ServiceHost Abrir(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KactusService));
            host.AddServiceEndpoint(typeof(IKNmAcdisWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKNmAcdisWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Proveedores = args.Skip(1).ToArray();
            ServiceHost host = Abrir(port);
            Console.WriteLine("Kactus stand-in listening at " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        static string Texto(object valor)
        {
            Array arreglo = valor as Array;
            if (arreglo != null) return "[" + string.Join(", ", arreglo.Cast<object>().Select(Texto)) + "]";
            if (valor is string) return "\"" + valor + "\"";
            return valor == null ? "null" : valor.ToString();
        }

        void Registrar(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", argumentos.Select(Texto)) + ")");
            if (usuario == null && operacion != "ProgramLogin")
                throw new FaultException(operacion + ": la sesion no ha ingresado (falta ProgramLogin)");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", (object)pDataIN);
            string user = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(user))
            {
                pDataOUT = new object[0];
                pStError = "Usuario no indicado: ingreso rechazado";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        // Nothing to apply the delta to: a delta comes back whole as the error packet and counts as one error.
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = Delta == null ? 0 : 1;
            return Delta;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return ProviderName + ": " + Texto(CommandText) + " " + Texto(Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            return ProviderName + " " + Texto(Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return string.Join(",", Proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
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

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
