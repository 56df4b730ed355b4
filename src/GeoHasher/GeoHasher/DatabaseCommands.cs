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
        DataTable ds = new DataTable();
        da.Fill(ds);
        return ds;
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public void ActionSQL(string sqlText, SqlConnection connectionString)
    {
      try
      {
        SqlCommand cmd = new SqlCommand(sqlText);
        cmd.Connection = connectionString;
        cmd.CommandTimeout = 0;
        cmd.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        throw ex;
      }

    }

    public object ExecuteScalar(string sqlText, SqlConnection connectionString)
    {
      try
      {
        object returnValue;
        SqlCommand cmd = new SqlCommand(sqlText);
        cmd.Connection = connectionString;
        returnValue = cmd.ExecuteScalar();
        return returnValue;
      }
      catch (Exception ex)
      {
        throw ex;
      }
      
    }

  }
}
