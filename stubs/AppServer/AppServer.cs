// Stand-in for the remote application server, which can't be had here: it hosts IKactusWcfService over
// net.tcp and answers every call from one in-memory SQLite database that lives as long as the process.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KGnAsudkBD.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusService : IKactusWcfService
    {
        private static SqliteConnection db;
        private static string g_user;
        private static string g_password;

        private string user = null;
        private string company = null;

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("AppServer listening on net.tcp://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Start(int port, string user, string password)
        {
            g_user = user;
            g_password = password;
            db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            Run("create table salidas(codigo, usuario, empresa, fecha)", null);
            Run("create table programas(codigo, ruta)", null);
            Run("create table rmt(id integer primary key autoincrement, empresa, datos)", null);
            ServiceHost host = new ServiceHost(typeof(KactusService));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKactusWcfService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/");
            KactusDiscovery.KnownTypesOperationBehavior.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        // Runs sql with values bound in order to its ? parameters; returns the rows, each an object[].
        private static object[] Run(string sql, object[] values)
        {
            lock (db)
            {
                using (SqliteCommand cmd = new SqliteCommand(sql, db))
                {
                    if (values != null)
                        foreach (object value in values)
                            cmd.Parameters.Add(new SqliteParameter { Value = value });
                    List<object> rows = new List<object>();
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            object[] row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            for (int i = 0; i < row.Length; i++)
                                if (row[i] is DBNull) row[i] = null;
                            rows.Add(row);
                        }
                    }
                    return rows.ToArray();
                }
            }
        }

        private static object[] Rest(object[] data)
        {
            object[] rest = new object[data.Length - 1];
            Array.Copy(data, 1, rest, 0, rest.Length);
            return rest;
        }

        private void CheckLogin()
        {
            if (user == null) throw new FaultException("La sesion no ha iniciado con ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (!g_user.Equals(pDataIN[0]) || !g_password.Equals(pDataIN[1]))
            {
                pStError = "Usuario o clave no validos";
                return 1;
            }
            user = g_user;
            pDataOUT = new object[] { user, DateTime.Now };
            pStError = "";
            return 0;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = null;
            pStError = "";
            try
            {
                pDataOUT = Run((string)pDataIN[0], Rest(pDataIN));
                return 0;
            }
            catch (SqliteException exc)
            {
                pStError = exc.Message;
                return 1;
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = Run((string)pDataIN[0], Rest(pDataIN));
            return pDataOUT.Length;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            object[] rows = CommandText == "" ? Run("select * from " + ProviderName, null) : Run(CommandText, Params);
            if (Count >= 0 && Count < rows.Length) Array.Resize(ref rows, Count);
            RecsOut = rows.Length;
            return rows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            List<object> errors = new List<object>();
            foreach (object[] row in (object[])Delta)
            {
                try
                {
                    Run("insert into " + ProviderName + " values (" + string.Join(",", Array.ConvertAll(row, v => "?")) + ")", row);
                }
                catch (SqliteException)
                {
                    errors.Add(row);
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : errors.ToArray();
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            object[] rows = Run("select name from sqlite_master where type = 'table' order by name", null);
            return string.Join(",", Array.ConvertAll(rows, r => ((object[])r)[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return Array.ConvertAll(Run("pragma table_info(" + ProviderName + ")", null), r => ((object[])r)[1]);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            object key = ((object[])AS_GetParams(ProviderName, ref OwnerData))[0];
            object[] rows = Run("select * from " + ProviderName + " where " + key + " = ?", new object[] { Row });
            return rows.Length == 0 ? null : rows[0];
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            object[] rows = Run((string)Data[0], Rest(Data));
            return rows.Length == 0 ? null : ((object[])rows[0])[0];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            Run(CommandText, Params as object[] ?? new object[] { Params });
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = Convert.ToString(pDataIN[0]);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Run("insert into salidas values (?, ?, ?, ?)", new object[] { pStCodProg, user, company, DateTime.Now });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = Array.ConvertAll(pArrPrograma, code =>
            {
                object[] rows = Run("select ruta from programas where codigo = ?", new object[] { code });
                return rows.Length == 0 ? null : ((object[])rows[0])[0];
            });
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            object[] rows = Run("insert into rmt(empresa, datos) values (?, ?); select last_insert_rowid()", new object[] { company, string.Join("|", pDataIN) });
            return Convert.ToInt32(((object[])rows[0])[0]);
        }
    }
}
