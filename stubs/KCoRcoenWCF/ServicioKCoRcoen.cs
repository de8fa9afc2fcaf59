// Stand-in del servidor de aplicaciones Kactus (otro programa, con su propia base de datos):
// implementa el contrato IKCoRcoenWCF sobre net.tcp para que KCoRcoen tenga con quien hablar.
// Una instancia por sesión; los paquetes Midas se comparten entre sesiones mientras corre el proceso.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KCoRcoenBD.ServiceReference;

namespace KCoRcoenWCF
{
    // Mono solo devuelve al cliente el mensaje de un FaultException con IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioKCoRcoen : IKCoRcoenWCF
    {
        private static Dictionary<string, object> paquetes = new Dictionary<string, object>();

        private String usuario;
        private object empresa;

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServicioKCoRcoen));
            host.AddServiceEndpoint(typeof(IKCoRcoenWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/KCoRcoenWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Abrir(puerto);
            Console.WriteLine("KCoRcoenWCF escucha en net.tcp://localhost:" + puerto + "/KCoRcoenWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        private void ValidarSesion()
        {
            if (usuario == null)
                throw new FaultException("La sesión no ha iniciado: ejecute ProgramLogin");
        }

        private void Registrar(String texto)
        {
            Console.WriteLine("[" + usuario + "] " + texto);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = pDataIN;
            if (pDataIN == null || pDataIN.Length == 0 || String.IsNullOrEmpty(pDataIN[0] as String))
            {
                pStError = "Debe indicar el usuario";
                return 1;
            }
            usuario = (String)pDataIN[0];
            pStError = "";
            Registrar("inicia sesión");
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarSesion();
            empresa = pDataIN[0];
            Registrar("empresa " + empresa);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarSesion();
            Registrar("sale del programa " + pStCodProg);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarSesion();
            Registrar("genera RMT de " + pDataIN.Length + " elementos");
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = @"C:\Kactus\" + pArrPrograma[i] + ".exe";
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarSesion();
            pDataOUT = null;
            String sentencia = pDataIN[0] as String;
            if (String.IsNullOrEmpty(sentencia))
            {
                pStError = "No hay sentencia SQL";
                return 1;
            }
            Registrar("ejecuta " + sentencia);
            pDataOUT = new object[] { sentencia, empresa };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidarSesion();
            lock (paquetes)
                paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            Registrar("aplica cambios a " + ProviderName);
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarSesion();
            object paquete;
            lock (paquetes)
                paquetes.TryGetValue(ProviderName, out paquete);
            RecsOut = paquete == null ? 0 : 1;
            return paquete ?? new byte[0];
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarSesion();
            return Data[0];
        }

        public object AS_GetProviderNames()
        {
            ValidarSesion();
            lock (paquetes)
                return String.Join(",", paquetes.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarSesion();
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarSesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarSesion();
            Params = CommandText;
        }
    }
}
