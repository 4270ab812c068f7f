// Stand-in for the OLE DB members the service calls (Mono's System.Data.OleDb throws
// NotImplementedException). Declared in the global namespace, so it takes the place of Mono's in the
// files that use System.Data.OleDb; compiled in only off Windows. Every call is handed on to
// System.Data.Odbc (MariaDB Connector/ODBC). A stored procedure runs as {call Name(?, ...)}, and so
// does a text that is a bare procedure name, as SQL Server runs it. MariaDB procedures return no
// value: a ReturnValue parameter takes the first column of the procedure's one-row SELECT.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Text.RegularExpressions;

public class OleDbConnection : IDisposable
{
    internal readonly OdbcConnection Odbc;

    public OleDbConnection(string connectionString)
    {
        Odbc = new OdbcConnection(connectionString);
    }

    public void Open()
    {
        Odbc.Open();
    }

    public void Dispose()
    {
        Odbc.Dispose();
    }
}

public class OleDbParameter
{
    public OleDbParameter()
    {
        Direction = ParameterDirection.Input;
    }

    public OleDbParameter(string name, object value) : this()
    {
        ParameterName = name;
        Value = value;
    }

    public string ParameterName { get; set; }
    public object Value { get; set; }
    public ParameterDirection Direction { get; set; }
}

public class OleDbCommand : IDisposable
{
    private readonly OleDbConnection connection;

    public OleDbCommand(string commandText, OleDbConnection connection)
    {
        CommandText = commandText;
        CommandType = CommandType.Text;
        Parameters = new List<OleDbParameter>();
        this.connection = connection;
    }

    public string CommandText { get; set; }
    public CommandType CommandType { get; set; }
    public List<OleDbParameter> Parameters { get; private set; }

    private OleDbParameter ReturnParameter
    {
        get { return Parameters.FirstOrDefault(p => p.Direction == ParameterDirection.ReturnValue); }
    }

    internal OdbcCommand ToOdbc()
    {
        List<OleDbParameter> inputs = Parameters.Where(p => p.Direction != ParameterDirection.ReturnValue).ToList();
        OdbcCommand cmd = new OdbcCommand(CommandText, connection.Odbc);
        if (CommandType == CommandType.StoredProcedure || Regex.IsMatch(CommandText, @"^\s*\w+\s*$"))
        {
            cmd.CommandText = "{call " + CommandText.Trim() + "(" + string.Join(",", inputs.Select(p => "?")) + ")}";
        }
        foreach (OleDbParameter p in inputs)
        {
            cmd.Parameters.Add(new OdbcParameter(p.ParameterName, p.Value ?? DBNull.Value));
        }
        return cmd;
    }

    public int ExecuteNonQuery()
    {
        using (OdbcCommand cmd = ToOdbc())
        {
            OleDbParameter pReturn = ReturnParameter;
            if (pReturn == null)
            {
                return cmd.ExecuteNonQuery();
            }
            pReturn.Value = cmd.ExecuteScalar() ?? DBNull.Value;
            return -1;
        }
    }

    public object ExecuteScalar()
    {
        using (OdbcCommand cmd = ToOdbc())
        {
            return cmd.ExecuteScalar();
        }
    }

    public void Dispose()
    {
    }
}

public class OleDbDataAdapter
{
    private readonly OleDbCommand selectCommand;

    public OleDbDataAdapter(OleDbCommand selectCommand)
    {
        this.selectCommand = selectCommand;
    }

    public int Fill(DataTable dataTable)
    {
        using (OdbcCommand cmd = selectCommand.ToOdbc())
        {
            return new OdbcDataAdapter(cmd).Fill(dataTable);
        }
    }
}
