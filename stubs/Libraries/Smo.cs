// Stand-in for SMO (Microsoft.SqlServer.Management.Smo): only the members that RadForm1 uses.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Common
{
  public class ServerConnection
  {
    public ServerConnection(string serverInstance)
    {
      ServerInstance = serverInstance;
    }

    public string ServerInstance { get; }

    public SqlConnection Open(string databaseName)
    {
      var connection = new SqlConnection(new SqlConnectionStringBuilder { DataSource = ServerInstance, InitialCatalog = databaseName, IntegratedSecurity = true }.ToString());
      connection.Open();
      return connection;
    }
  }
}

namespace Microsoft.SqlServer.Management.Smo
{
  public static class SmoApplication
  {
    // Asks the SQL Browser of this machine (SSRP CLNT_UCAST_EX, UDP port 1434) for its instances.
    public static DataTable EnumAvailableSqlServers(bool localOnly)
    {
      // localOnly is ignored and only this machine is asked; SMO's table also has Server,
      // Instance, IsClustered, Version and IsLocal columns, while this one has only Name.
      var table = new DataTable();
      table.Columns.Add("Name");
      using (var client = new UdpClient())
      {
        client.Client.ReceiveTimeout = 2000;
        client.Connect("localhost", 1434);
        client.Send(new byte[] { 3 }, 1);
        string answer;
        try
        {
          IPEndPoint from = null;
          byte[] response = client.Receive(ref from);
          answer = Encoding.ASCII.GetString(response, 3, response.Length - 3);
        }
        catch (SocketException)
        {
          return table;
        }

        foreach (string instance in answer.Split(new[] { ";;" }, StringSplitOptions.RemoveEmptyEntries))
        {
          string[] fields = instance.Split(';');
          string name = fields[Array.IndexOf(fields, "InstanceName") + 1];
          table.Rows.Add(name == "MSSQLSERVER" ? "localhost" : "localhost\\" + name);
        }
      }

      return table;
    }
  }

  public class Database
  {
    public string Name { get; set; }
  }

  public class Server
  {
    public Server(string name)
    {
      ConnectionContext = new ServerConnection(name);
    }

    public ServerConnection ConnectionContext { get; }

    public List<Database> Databases
    {
      get
      {
        var databases = new List<Database>();
        using (SqlConnection connection = ConnectionContext.Open("master"))
        using (SqlDataReader reader = new SqlCommand("select name from sys.databases", connection).ExecuteReader())
        {
          while (reader.Read())
          {
            databases.Add(new Database { Name = reader.GetString(0) });
          }
        }

        return databases;
      }
    }
  }
}
