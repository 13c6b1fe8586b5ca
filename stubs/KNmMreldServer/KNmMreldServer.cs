// Stand-in for the Kactus application server, which can't be had here: it serves the contract
// IKNmMreldWCF over net.tcp with one service instance per session, and keeps its data in one
// in-memory SQLite database that all sessions share. Every reply is computed from the request.
using System;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmMreldBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KNmMreldServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmMreldServer : IKNmMreldWCF
    {
        static readonly SqliteConnection db = Open();
        string user, company;

        static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("KNmMreldServer listening on net.tcp://localhost:" + args[0] + "/IKNmMreldWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KNmMreldServer));
            host.AddServiceEndpoint(typeof(IKNmMreldWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + port + "/IKNmMreldWCF");
            host.Open();
            return host;
        }

        static SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = "create table salidas (usuario, programa, fecha)";
            command.ExecuteNonQuery();
            return connection;
        }

        static DataTable Query(string sql, params object[] args)
        {
            lock (db)
            {
                SqliteCommand command = db.CreateCommand();
                command.CommandText = sql;
                foreach (object arg in args)
                    command.Parameters.Add(new SqliteParameter { Value = arg });
                DataTable table = new DataTable();
                using (IDataReader reader = command.ExecuteReader())
                    table.Load(reader);
                return table;
            }
        }

        void CheckLogin()
        {
            if (user == null)
                throw new FaultException("No ha ingresado: llame primero a ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (pDataIN.Length < 2 || String.IsNullOrEmpty(pDataIN[0] as string) || String.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = Convert.ToString(pDataIN[0]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = null;
            pStError = "";
            try
            {
                DataTable table = Query((string)pDataIN[0], pDataIN.Skip(1).ToArray());
                pDataOUT = table.Rows.Cast<DataRow>().Select(row => (object)row.ItemArray.Select(v => v is DBNull ? null : v).ToArray()).ToArray();
                return 0;
            }
            catch (SqliteException e)
            {
                pStError = e.Message;
                return 1;
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            Query(CommandText, Params == null ? new object[0] : new[] { Params });
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            DataTable table = Query(CommandText == "" ? "select * from " + ProviderName : CommandText, Params);
            while (Count >= 0 && table.Rows.Count > Count)
                table.Rows.RemoveAt(Count);
            RecsOut = table.Rows.Count;
            DataSet data = new DataSet();
            data.Tables.Add(table);
            return data.GetXml();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            DataSet delta = new DataSet();
            delta.ReadXml(new System.IO.StringReader((string)Delta));
            DataTable table = delta.Tables[0];
            string columns = String.Join(", ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            string marks = String.Join(", ", table.Columns.Cast<DataColumn>().Select(c => "?"));
            string firstError = null;
            ErrorCount = 0;
            foreach (DataRow row in table.Rows)
            {
                try
                {
                    Query("insert into " + ProviderName + " (" + columns + ") values (" + marks + ")", row.ItemArray);
                }
                catch (SqliteException e)
                {
                    ErrorCount++;
                    firstError = firstError ?? e.Message;
                }
            }
            return firstError;
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            return String.Join(",", Query("select name from sqlite_master where type = 'table'").Rows.Cast<DataRow>().Select(row => row[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return String.Join(",", Query("select * from " + ProviderName + " limit 0").Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return String.Join(",", Data);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return Row;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Query("insert into salidas values (?, ?, ?)", user, pStCodProg, DateTime.Now);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(code => (object)(code + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }
    }
}
