// Stand-in for Microsoft SQL Server and its SQL Browser: a plain program that lets GeoHasher run.
// TDS 7.4 on TCP localhost (port 1433, or the second argument), SSRP on UDP localhost:1434. An Integrated
// Security login's SSPI token is taken as the Windows login without being checked. The databases are held in
// memory, read at start from the data file named as the first argument; only GeoHasher's statements are known.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServer
{
  class Table
  {
    public string Name, DefaultName, DefaultColumn, KeyName, IndexName;
    public string[] KeyColumns = { };
    public List<string> Columns = new List<string>();
    public List<List<object>> Rows = new List<List<object>>();
  }

  class SqlError : Exception
  {
    public SqlError(int number, string message) : base(message)
    {
      Number = number;
    }

    public int Number { get; }
  }

  static class Program
  {
    static readonly StringComparer ignoreCase = StringComparer.OrdinalIgnoreCase;
    static readonly Dictionary<string, Dictionary<string, Table>> databases = new Dictionary<string, Dictionary<string, Table>>(ignoreCase);

    // The data file: "database NAME", then for each table "table NAME", a line of column names and a line a row,
    // the values split by '|'; a value written 0x... is binary.
    static void Main(string[] args)
    {
      Dictionary<string, Table> database = null;
      Table table = null;
      foreach (string name in new[] { "master", "model", "msdb", "tempdb" })
      {
        databases[name] = new Dictionary<string, Table>(ignoreCase);
      }

      foreach (string line in File.ReadAllLines(args[0]).Where(l => l.Trim() != "" && !l.StartsWith("#")))
      {
        string[] words = line.Split(new[] { ' ' }, 2);
        if (words[0] == "database")
        {
          databases[words[1]] = database = new Dictionary<string, Table>(ignoreCase);
        }
        else if (words[0] == "table")
        {
          database[words[1]] = table = new Table { Name = words[1] };
        }
        else if (table.Columns.Count == 0)
        {
          table.Columns.AddRange(line.Split('|'));
        }
        else
        {
          table.Rows.Add(line.Split('|').Select(v => v.StartsWith("0x") ? (object)Enumerable.Range(0, v.Length / 2 - 1).Select(i => Convert.ToByte(v.Substring(2 + 2 * i, 2), 16)).ToArray() : v).ToList());
        }
      }

      int port = args.Length > 1 ? int.Parse(args[1]) : 1433;
      new Thread(() => Browse(port)) { IsBackground = true }.Start();
      var listener = new TcpListener(IPAddress.Loopback, port);
      listener.Start();
      while (true)
      {
        TcpClient client = listener.AcceptTcpClient();
        new Thread(() => Serve(client)) { IsBackground = true }.Start();
      }
    }

    static void Browse(int port)
    {
      byte[] answer = Encoding.ASCII.GetBytes("ServerName;" + Environment.MachineName + ";InstanceName;MSSQLSERVER;IsClustered;No;Version;16.0.1000.6;tcp;" + port + ";;");
      byte[] response = new byte[] { 5, (byte)answer.Length, (byte)(answer.Length >> 8) }.Concat(answer).ToArray();
      var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
      while (true)
      {
        IPEndPoint from = null;
        // Only CLNT_UCAST_EX requests are answered; the SQL Browser also answers others, such as
        // CLNT_UCAST_INST for a single named instance.
        if (udp.Receive(ref from)[0] == 3)
        {
          udp.Send(response, response.Length, from);
        }
      }
    }

    static void Serve(TcpClient client)
    {
      using (client)
      try
      {
        Stream stream = client.GetStream();
        var reader = new BinaryReader(stream);
        Dictionary<string, Table> database = null;
        while (true)
        {
          var message = new MemoryStream();
          byte[] header;
          do
          {
            header = reader.ReadBytes(8);
            if (header.Length < 8)
            {
              return;
            }

            byte[] body = reader.ReadBytes((header[2] << 8 | header[3]) - 8);
            message.Write(body, 0, body.Length);
          }
          while ((header[1] & 1) == 0);

          byte[] data = message.ToArray();
          var output = new BinaryWriter(new MemoryStream());
          try
          {
            if (header[0] == 0x12)
            {
              // PRELOGIN: VERSION 16.0.1000, ENCRYPT_NOT_SUP.
              output.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 3, 0xE8, 0, 0, 2 });
            }
            else if (header[0] == 0x10)
            {
              // LOGIN7: the database is at the offset and length in bytes 68 to 71.
              string name = Encoding.Unicode.GetString(data, BitConverter.ToUInt16(data, 68), 2 * BitConverter.ToUInt16(data, 70));
              // An empty database name opens master, where SQL Server uses the login's default
              // database.
              if (!databases.TryGetValue(name == "" ? "master" : name, out database))
              {
                throw new SqlError(4060, "Cannot open database \"" + name + "\" requested by the login. The login failed.");
              }

              // Only LOGINACK and DONE are sent; SQL Server also sends ENVCHANGE tokens for the
              // database, language, collation and packet size, and INFO messages.
              byte[] program = Encoding.Unicode.GetBytes("Microsoft SQL Server");
              output.Write((byte)0xAD);
              output.Write((ushort)(10 + program.Length));
              output.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(program.Length / 2) });
              output.Write(program);
              output.Write(new byte[] { 16, 0, 3, 0xE8 });
              WriteDone(output, 0, 0);
            }
            else if (header[0] == 1)
            {
              // SQL batch: the text follows ALL_HEADERS, whose total length comes first.
              int skip = BitConverter.ToInt32(data, 0);
              lock (databases)
              {
                Write(output, Execute(database, Encoding.Unicode.GetString(data, skip, data.Length - skip)));
              }
            }
            else
            {
              // RPC requests, such as the sp_executesql calls that SqlCommand sends when it has
              // parameters, get this error, where SQL Server runs them.
              throw new SqlError(40000, "The stand-in does not know TDS message type " + header[0] + ".");
            }
          }
          catch (SqlError error)
          {
            byte[] text = Encoding.Unicode.GetBytes(error.Message);
            output.Write((byte)0xAA);
            output.Write((ushort)(14 + text.Length));
            output.Write(error.Number);
            output.Write(new byte[] { 1, 16 });
            output.Write((ushort)(text.Length / 2));
            output.Write(text);
            output.Write(new byte[] { 0, 0, 1, 0, 0, 0 });
            WriteDone(output, 2, 0);
          }

          byte[] response = ((MemoryStream)output.BaseStream).ToArray();
          // Responses are cut into 4096-byte packets whatever packet size the login asked for; SQL
          // Server uses the negotiated size.
          for (int offset = 0; offset < response.Length; offset += 4088)
          {
            int size = Math.Min(4088, response.Length - offset);
            stream.Write(new byte[] { 4, (byte)(offset + size == response.Length ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, 0, 0 }, 0, 8);
            stream.Write(response, offset, size);
          }
        }
      }
      catch (IOException)
      {
      }
    }

    static void WriteDone(BinaryWriter output, ushort status, long count)
    {
      output.Write((byte)0xFD);
      output.Write(status);
      output.Write((ushort)0);
      output.Write(count);
    }

    // A table is sent as a result set (binary columns as varbinary, the rest as nvarchar), a number as a row count.
    static void Write(BinaryWriter output, object result)
    {
      var table = result as Table;
      if (table == null)
      {
        WriteDone(output, (ushort)(result == null ? 0 : 0x10), Convert.ToInt64(result));
        return;
      }

      output.Write((byte)0x81);
      output.Write((ushort)table.Columns.Count);
      for (int i = 0; i < table.Columns.Count; i++)
      {
        bool binary = table.Rows.Any(row => row[i] is byte[]);
        // A column's type comes only from its values: varbinary if any row holds bytes, else
        // nvarchar, both with a maximum length of 8000 bytes; SQL Server reports each column's
        // declared type.
        output.Write(new byte[] { 0, 0, 0, 0, 1, 0, (byte)(binary ? 0xA5 : 0xE7), 0x40, 0x1F });
        if (!binary)
        {
          output.Write(new byte[] { 9, 4, 0xD0, 0, 0x34 });
        }

        output.Write((byte)table.Columns[i].Length);
        output.Write(Encoding.Unicode.GetBytes(table.Columns[i]));
      }

      foreach (List<object> row in table.Rows)
      {
        output.Write((byte)0xD1);
        foreach (object value in row)
        {
          byte[] bytes = value as byte[] ?? Encoding.Unicode.GetBytes(value.ToString());
          output.Write((ushort)bytes.Length);
          output.Write(bytes);
        }
      }

      WriteDone(output, 0x10, table.Rows.Count);
    }

    static object Execute(Dictionary<string, Table> database, string sql)
    {
      string statement = Regex.Replace(sql.Trim(), @"\s+", " ");
      Match match = null;
      Func<string, bool> matches = pattern => (match = Regex.Match(statement, "^" + pattern.Replace("<N>", @"\[((?:[^\]]|\]\])*)\]").Replace("<S>", "'((?:[^']|'')*)'") + "$", RegexOptions.IgnoreCase)).Success;
      Func<int, string> value = i => match.Groups[i].Value.Replace("]]", "]").Replace("''", "'");
      Func<int, Table> find = i => database.TryGetValue(value(i), out Table found) ? found : null;
      Func<int, Table> table = i => find(i) ?? throw new SqlError(208, "Invalid object name '" + value(i) + "'.");
      Func<Table, string, int> column = (t, name) => t.Columns.FindIndex(c => ignoreCase.Equals(c, name)) is int index && index >= 0 ? index : throw new SqlError(207, "Invalid column name '" + name + "'.");
      Func<string, IEnumerable<string>, Table> names = (name, values) =>
      {
        var result = new Table { Columns = { name } };
        result.Rows.AddRange(values.Where(v => v != null).Select(v => new List<object> { v }));
        return result;
      };

      if (matches(@"select name from sys\.databases"))
      {
        return names("name", databases.Keys);
      }

      if (matches(@"select name from sys\.tables where name like '([^'%]*)%'"))
      {
        return names("name", database.Keys.Where(name => name.StartsWith(value(1), StringComparison.OrdinalIgnoreCase)));
      }

      if (matches(@"select c\.name from sys\.columns c join sys\.tables t on c\.object_id = t\.object_id where c\.name = <S> and t\.name = <S>"))
      {
        return names("name", find(2)?.Columns.Where(name => ignoreCase.Equals(name, value(1))) ?? new string[0]);
      }

      if (matches(@"select dc\.name from sys\.default_constraints dc join sys\.tables t on t\.object_id = dc\.parent_object_id where t\.name = <S>"))
      {
        return names("name", new[] { find(1)?.DefaultName });
      }

      if (matches(@"select name from sys\.indexes where object_id in \(select object_id from sys\.tables where name = <S>\) and type_desc = 'SPATIAL'"))
      {
        return names("name", new[] { find(1)?.IndexName });
      }

      if (matches(@"select constraint_name from information_schema\.table_constraints where table_name = <S>"))
      {
        return names("constraint_name", new[] { find(1)?.KeyName });
      }

      if (matches(@"alter table <N> drop constraint <N>"))
      {
        Table t = table(1);
        if (ignoreCase.Equals(value(2), t.DefaultName))
        {
          t.DefaultName = t.DefaultColumn = null;
        }
        else if (ignoreCase.Equals(value(2), t.KeyName))
        {
          t.KeyName = null;
          t.KeyColumns = new string[0];
        }
        else
        {
          throw new SqlError(3728, "'" + value(2) + "' is not a constraint.");
        }

        return null;
      }

      if (matches(@"drop index <N> on <N>"))
      {
        Table t = table(2);
        if (!ignoreCase.Equals(value(1), t.IndexName))
        {
          throw new SqlError(3701, "Cannot drop the index '" + value(2) + "." + value(1) + "', because it does not exist.");
        }

        t.IndexName = null;
        return null;
      }

      if (matches(@"alter table <N> drop column (\w+)"))
      {
        Table t = table(1);
        int index = column(t, value(2));
        if (ignoreCase.Equals(value(2), t.DefaultColumn) || t.KeyColumns.Contains(value(2), ignoreCase))
        {
          throw new SqlError(5074, "The object '" + (t.DefaultName ?? t.KeyName) + "' is dependent on column '" + value(2) + "'.");
        }

        t.Columns.RemoveAt(index);
        t.Rows.ForEach(row => row.RemoveAt(index));
        return null;
      }

      if (matches(@"alter table <N> add (\w+) nvarchar\(\d+\) not null default\((\w+)\)"))
      {
        Table t = table(1);
        if (t.Columns.Contains(value(2), ignoreCase))
        {
          throw new SqlError(2705, "Column names in each table must be unique. Column name '" + value(2) + "' in table '" + t.Name + "' is specified more than once.");
        }

        t.Columns.Add(value(2));
        t.Rows.ForEach(row => row.Add(value(3)));
        t.DefaultColumn = value(2);
        t.DefaultName = string.Format("DF__{0}__{1}__{2:X8}", t.Name, value(2), Environment.TickCount);
        return null;
      }

      if (matches(@"alter table <N> add constraint <N> primary key clustered \(([\w,]+)\).*"))
      {
        Table t = table(1);
        if (t.KeyName != null)
        {
          throw new SqlError(1779, "Table '" + t.Name + "' already has a primary key defined on it.");
        }

        // Neither the existence of the key columns nor the uniqueness of their values is checked,
        // whereas SQL Server fails the statement on an unknown column or a duplicate key.
        t.KeyName = value(2);
        t.KeyColumns = value(3).Split(',');
        return null;
      }

      // spCreateSpatialIndex is taken as present in every database.
      if (matches(@"exec spCreateSpatialIndex <S>"))
      {
        table(1).IndexName = "SIndx_" + value(1);
        return null;
      }

      if (matches(@"select \* from <N>"))
      {
        return table(1);
      }

      if (matches(@"update <N> set (\w+) = <S> where (\w+) = <S>"))
      {
        Table t = table(1);
        int set = column(t, value(2)), where = column(t, value(4));
        // The match is an exact, case-sensitive string comparison, and a binary value never
        // matches; under a case-insensitive collation SQL Server would also match other letter
        // cases and ignore trailing spaces.
        List<List<object>> rows = t.Rows.Where(row => value(5).Equals(row[where])).ToList();
        rows.ForEach(row => row[set] = value(3));
        return rows.Count;
      }

      throw new SqlError(40000, "The stand-in does not know this statement: " + sql);
    }
  }
}
