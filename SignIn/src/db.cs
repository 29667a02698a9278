/*
 * Accesses the Jet database at App_Data\db.mdb beside the executable. The nested Config class,
 * which inside db hides SignIn.Config, reads a settings row by ConfigID and provides three
 * UpdateConfigTran overloads. Each overload opens a connection and starts a transaction, has the
 * matching UpdateConfig fill in that command's SQL and parameters, then commits. It rolls back on
 * OleDbException. TranTimeOut, set once by the static constructor, is the command timeout in
 * seconds for these transactions.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace SignIn
{
    public class db
    {
        protected static int TranTimeOut;

        static db()
        {
            TranTimeOut = 15;
        }

        public class Config
        {
            public static DataTable GetConfig(int ConfigID)
            {
                // Fill opens and closes the connection itself, so no explicit Open is needed.
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    try
                    {
                        string strSql = "Select * from Config ";
                        strSql += " where  ConfigID = @ConfigID";
                        OleDbCommand Comm = new OleDbCommand(strSql, Conn);
                        Comm.Parameters.Add("@ConfigID", OleDbType.Integer).Value = ConfigID;
                        OleDbDataAdapter Adapter = new OleDbDataAdapter();
                        Adapter.SelectCommand = Comm;
                        DataSet ds = new DataSet();
                        Adapter.Fill(ds);
                        // An unmatched ConfigID yields an empty table rather than an exception.
                        return ds.Tables[0];
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }

            /// <summary>
            /// Returns true once committed; failures surface as exceptions, never as false.
            /// </summary>
            public static bool UpdateConfigTran(string ServiceUrl, string UserName, string Password, int RePwd, int AutoLogin, int ConfigID)
            {
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Tran = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    // OleDb requires a command on a connection with a pending transaction to carry
                    // that transaction, so it is attached before UpdateConfig runs.
                    Comm.Transaction = Tran;
                    try
                    {
                        UpdateConfig(Comm, ServiceUrl, UserName, Password, RePwd, AutoLogin, ConfigID);
                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        // The using block disposes the connection again afterwards.
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }

            internal static bool UpdateConfig(OleDbCommand Comm, string ServiceUrl, string UserName, string Password, int RePwd, int AutoLogin, int ConfigID)
            {
                // OleDb binds parameters by position and ignores their names, so the Add calls
                // below must follow the placeholder order in this text.
                Comm.CommandText = "Update Config set ";
                Comm.CommandText += " ServiceUrl = @ServiceUrl, ";
                Comm.CommandText += " UserName = @UserName, ";
                // Brackets keep Password from being read as an SQL keyword.
                Comm.CommandText += " [Password] = @Password, ";
                Comm.CommandText += " RePwd = @RePwd, ";
                Comm.CommandText += " AutoLogin = @AutoLogin ";
                Comm.CommandText += " where  ConfigID = @ConfigID";
                // Clears parameters left from earlier use of the same command.
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@ServiceUrl", OleDbType.VarChar, 255).Value = ServiceUrl;
                Comm.Parameters.Add("@UserName", OleDbType.VarChar, 50).Value = UserName;
                Comm.Parameters.Add("@Password", OleDbType.VarChar, 50).Value = Password;
                Comm.Parameters.Add("@RePwd", OleDbType.Integer).Value = RePwd;
                Comm.Parameters.Add("@AutoLogin", OleDbType.Integer).Value = AutoLogin;
                Comm.Parameters.Add("@ConfigID", OleDbType.Integer).Value = ConfigID;
                // The affected-row count is ignored, so true is returned even if no row has this
                // ConfigID.
                Comm.ExecuteNonQuery();
                return true;
            }

            /// <summary>
            /// Chosen over the first overload when the fourth argument is a string; it writes
            /// PortName and BaudRate instead of RePwd and AutoLogin.
            /// </summary>
            public static bool UpdateConfigTran(string ServiceUrl, string UserName, string Password, string PortName, int BaudRate, int ConfigID)
            {
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Tran = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        UpdateConfig(Comm, ServiceUrl, UserName, Password, PortName, BaudRate, ConfigID);
                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }

            internal static bool UpdateConfig(OleDbCommand Comm, string ServiceUrl, string UserName, string Password, string PortName, int BaudRate, int ConfigID)
            {
                Comm.CommandText = "Update Config set ";
                Comm.CommandText += " ServiceUrl = @ServiceUrl, ";
                Comm.CommandText += " UserName = @UserName, ";
                Comm.CommandText += " [Password] = @Password, ";
                Comm.CommandText += " PortName = @PortName, ";
                Comm.CommandText += " BaudRate = @BaudRate ";
                Comm.CommandText += " where  ConfigID = @ConfigID";
                // Order ServiceUrl, UserName, Password, PortName, BaudRate, ConfigID mirrors the
                // placeholders.
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@ServiceUrl", OleDbType.VarChar, 255).Value = ServiceUrl;
                Comm.Parameters.Add("@UserName", OleDbType.VarChar, 50).Value = UserName;
                Comm.Parameters.Add("@Password", OleDbType.VarChar, 50).Value = Password;
                Comm.Parameters.Add("@PortName", OleDbType.VarChar, 50).Value = PortName;
                Comm.Parameters.Add("@BaudRate", OleDbType.Integer).Value = BaudRate;
                Comm.Parameters.Add("@ConfigID", OleDbType.Integer).Value = ConfigID;
                Comm.ExecuteNonQuery();
                return true;
            }

            /// <summary>
            /// Touches only port, baud rate and ShowPhoto, leaving the service and login columns
            /// unchanged.
            /// </summary>
            public static bool UpdateConfigTran(string PortName, int BaudRate, int ShowPhoto, int ConfigID)
            {
                using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    OleDbTransaction Tran = Conn.BeginTransaction();
                    Comm.CommandTimeout = TranTimeOut;
                    Comm.Transaction = Tran;
                    try
                    {
                        UpdateConfig(Comm, PortName, BaudRate, ShowPhoto, ConfigID);
                        Tran.Commit();
                        return true;
                    }
                    catch (OleDbException ex)
                    {
                        Tran.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Comm.Dispose();
                        Conn.Close();
                    }
                }
            }

            internal static bool UpdateConfig(OleDbCommand Comm, string PortName, int BaudRate, int ShowPhoto, int ConfigID)
            {
                Comm.CommandText = "Update Config set ";
                Comm.CommandText += " PortName = @PortName, ";
                Comm.CommandText += " BaudRate = @BaudRate, ";
                Comm.CommandText += " ShowPhoto = @ShowPhoto ";
                Comm.CommandText += " where  ConfigID = @ConfigID";
                // Order PortName, BaudRate, ShowPhoto, ConfigID matches the placeholders, as
                // positional binding requires.
                Comm.Parameters.Clear();
                Comm.Parameters.Add("@PortName", OleDbType.VarChar, 50).Value = PortName;
                Comm.Parameters.Add("@BaudRate", OleDbType.Integer).Value = BaudRate;
                Comm.Parameters.Add("@ShowPhoto", OleDbType.Integer).Value = ShowPhoto;
                Comm.Parameters.Add("@ConfigID", OleDbType.Integer).Value = ConfigID;
                Comm.ExecuteNonQuery();
                return true;
            }

        }
        /// <summary>
        /// 连接字符串
        /// </summary>
        public static string ConnectionString
        {
            get { return connectionString; }
        }

        /// <summary>
        /// 连接字符串
        /// </summary>
        private static string connectionString
        {
            get
            {
                // Rebuilt on each read from Application.StartupPath, so the database is found
                // beside the executable whatever the working directory.
                return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Application.StartupPath + "\\App_Data\\db.mdb";
            }
        }

        /// <summary>
        /// 事务执行超时时间
        /// </summary>
        public static int TimeOut
        {
            get { return TranTimeOut; }
        }
    }
}
