// Stand-in for the Kactus application server's IKAcMovpoWCF service: one object per client session
// (user and company), and one in-memory list of records per MIDAS provider shared by all sessions.
// A data packet here is text, one record a line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KAcMovpoBD.ServiceReference;

namespace KAcMovpoServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KAcMovpoServicio : IKAcMovpoWCF
    {
        private static readonly Dictionary<string, List<string>> proveedores = new Dictionary<string, List<string>>();
        private string usuario;
        private object empresa;

        private static void Registrar(string linea)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + linea);
        }

        private static string Elementos(object[] elementos)
        {
            return elementos.Length + " [" + string.Join(",", elementos.Select(e => e ?? "null")) + "]";
        }

        private static List<string> Registros(string ProviderName)
        {
            List<string> registros;
            if (!proveedores.TryGetValue(ProviderName, out registros))
            {
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            }
            return registros;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates " + ProviderName);
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName))
                {
                    proveedores[ProviderName] = new List<string>();
                }
                proveedores[ProviderName].AddRange(Convert.ToString(Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords " + ProviderName + " '" + CommandText + "' Params: " + Elementos(Params));
            lock (proveedores)
            {
                IEnumerable<string> registros = Registros(ProviderName).Where(r => r.Contains(CommandText));
                string[] salida = (Count == -1 ? registros : registros.Take(Count)).ToArray();
                RecsOut = salida.Length;
                return string.Join("\n", salida);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest " + ProviderName + " Data: " + Elementos(Data));
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (proveedores)
            {
                return string.Join("\n", proveedores.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams " + ProviderName);
            lock (proveedores)
            {
                return Registros(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest " + ProviderName + " " + Row);
            lock (proveedores)
            {
                List<string> registros = Registros(ProviderName);
                int fila = Convert.ToInt32(Row);
                if (fila < 0 || fila >= registros.Count)
                {
                    throw new FaultException("Registro fuera de rango: " + fila);
                }
                return registros[fila];
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute " + ProviderName + " '" + CommandText + "'");
            lock (proveedores)
            {
                Registros(ProviderName).RemoveAll(r => r.Contains(CommandText));
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuarioIN = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            Registrar("ProgramLogin " + usuarioIN);
            if (usuarioIN == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario no informado";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic " + pDataIN.Length + " elementos");
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            if (string.IsNullOrEmpty(pStCodProg))
            {
                throw new FaultException("Código de programa vacío");
            }
            Registrar("ActualizarSalidas: salida del programa " + pStCodProg + " del usuario " + usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo " + pArrPrograma.Length + " programas");
            string parametros = string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams;
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe" + parametros)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT " + pDataIN.Length + " elementos");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = pDataIN[0];
            Registrar("AsignaEmpresa " + empresa);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string sql = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            Registrar("EjecutarSQL " + sql);
            if (sql == "")
            {
                pDataOUT = new object[0];
                pStError = "Texto SQL vacío";
                return 1;
            }
            pDataOUT = new object[] { sql, usuario, empresa };
            pStError = "";
            return 0;
        }
    }
}
