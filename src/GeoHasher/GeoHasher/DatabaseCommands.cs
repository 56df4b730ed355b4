/*
 * Wraps the SQL Server calls the form needs: opening a connection with Windows authentication,
 * filling a DataTable from a command, running a statement that returns no rows, and reading a
 * single value. The caller opens the connection with OpenConnection and passes it to the other
 * methods, and none of them closes it. Each catch block rethrows to the caller, so errors reach
 * the form's handlers.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace GeoHasher
{
  public class DatabaseCommands
  {
    internal SqlConnection OpenConnection(string serverName, string databaseName)
    {
      try
      {
        SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();
        connectionStringBuilder.DataSource = serverName;
        connectionStringBuilder.InitialCatalog = databaseName;
        // Integrated security signs in as the Windows account running the process, so the
        // connection string carries no user name or password.
        connectionStringBuilder.IntegratedSecurity = true;
        SqlConnection connection = new SqlConnection(connectionStringBuilder.ToString());
        connection.Open();
        return connection;
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public DataTable GetDataTable(SqlCommand cmd)
    {
      try
      {
        SqlDataAdapter da = new SqlDataAdapter(cmd);
        DataTable dataTable = new DataTable();
        // Fill opens the command's connection if it is closed and returns it to its earlier state
        // afterwards.
        da.Fill(dataTable);
        return dataTable;
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public void ActionSQL(string sqlText, SqlConnection connection)
    {
      try
      {
        SqlCommand cmd = new SqlCommand(sqlText);
        cmd.Connection = connection;
        // A timeout of 0 lets the statement run with no time limit, while ExecuteScalar below
        // keeps the default timeout.
        cmd.CommandTimeout = 0;
        cmd.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        throw ex;
      }

    }

    public object ExecuteScalar(string sqlText, SqlConnection connection)
    {
      try
      {
        SqlCommand cmd = new SqlCommand(sqlText);
        cmd.Connection = connection;
        // Returns the first column of the first row, or null when there are no rows; callers pass
        // the result through Convert.ToString, which turns null into "".
        return cmd.ExecuteScalar();
      }
      catch (Exception ex)
      {
        throw ex;
      }
      
    }

  }
}
