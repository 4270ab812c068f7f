/*
 * Wraps OLE DB access to the database named by one connection string. Each public method opens its
 * own connection, builds a command, runs it and disposes both before it returns, so no connection
 * is held between calls. Every stored-procedure call builds its command through ProcedureCommand,
 * and ExeQuery alone runs plain SQL text.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;

namespace TimecheckDataProcess
{
    /// <summary>
    /// Data access of the service: runs its stored procedures and SQL texts on the connection
    /// string "TimecheckConnection" of App.config. Parameters are bound by position. Errors are
    /// thrown to the callers, which log them.
    /// </summary>
    public class DataFunction
    {
        /// <summary>
        /// Read when the instance is created; if the config has no entry with this name, the
        /// indexer yields null and the constructor throws.
        /// </summary>
        private string strConnection = ConfigurationManager.ConnectionStrings["TimecheckConnection"].ConnectionString;

        public DataTable ExeQuery(string strQuery, string strTableName)
        {
            DataTable dtData = new DataTable(strTableName);
            using (OleDbConnection con = new OleDbConnection(strConnection))
            using (OleDbCommand cmd = new OleDbCommand(strQuery, con))
            {
                // Fill opens and closes the connection itself, which is why there is no Open call
                // here; the table keeps the name given by strTableName.
                new OleDbDataAdapter(cmd).Fill(dtData);
            }
            return dtData;
        }

        public DataTable SelectCompanyDetails(string strProcName)
        {
            // An empty array runs the procedure with no parameters through the same path as
            // SelectDatas.
            return SelectDatas(new OleDbParameter[0], strProcName);
        }

        public DataTable SelectDatas(OleDbParameter[] param, string strProcName)
        {
            DataTable dtData = new DataTable();
            using (OleDbConnection con = new OleDbConnection(strConnection))
            using (OleDbCommand cmd = ProcedureCommand(con, param, strProcName))
            {
                new OleDbDataAdapter(cmd).Fill(dtData);
            }
            return dtData;
        }

        public void SP_Execute(OleDbParameter[] param, string strProcName)
        {
            using (OleDbConnection con = new OleDbConnection(strConnection))
            using (OleDbCommand cmd = ProcedureCommand(con, param, strProcName))
            {
                con.Open();
                // The affected-row count is ignored; only an exception tells the caller that the
                // call failed.
                cmd.ExecuteNonQuery();
            }
        }

        public void SP_Execute_NoParam(string strProcName)
        {
            SP_Execute(new OleDbParameter[0], strProcName);
        }

        /// <summary>
        /// The first column of the procedure's first row; 0 when it returns no row.
        /// </summary>
        public int SP_ExecuteScalar(OleDbParameter[] param, string strProcName)
        {
            using (OleDbConnection con = new OleDbConnection(strConnection))
            using (OleDbCommand cmd = ProcedureCommand(con, param, strProcName))
            {
                con.Open();
                // A null result (no row) converts to 0, while a DBNull in the first column makes
                // Convert.ToInt32 throw.
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// The procedure's return value.
        /// </summary>
        public int SP_ExecuteWithReturn(OleDbParameter[] param, string strProcName)
        {
            using (OleDbConnection con = new OleDbConnection(strConnection))
            using (OleDbCommand cmd = ProcedureCommand(con, param, strProcName))
            {
                // The return value is only filled in after ExecuteNonQuery completes, which is why
                // pReturn.Value is read after the call.
                OleDbParameter pReturn = new OleDbParameter();
                pReturn.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(pReturn);
                con.Open();
                cmd.ExecuteNonQuery();
                return Convert.ToInt32(pReturn.Value);
            }
        }

        private OleDbCommand ProcedureCommand(OleDbConnection con, OleDbParameter[] param, string strProcName)
        {
            OleDbCommand cmd = new OleDbCommand(strProcName, con);
            cmd.CommandType = CommandType.StoredProcedure;
            // AddRange keeps the array order, and that order is the binding order. A parameter
            // object already held by another command's collection makes this throw, so callers
            // build a fresh array for each call.
            cmd.Parameters.AddRange(param);
            return cmd;
        }
    }
}
