/*
 * Lets the user pick a SQL Server instance and a non-system database, then gives every table whose
 * name matches MGeoZoom% a 12-character GeoHash column that, together with ID, forms its clustered
 * primary key. Load lists the servers, choosing a server lists its databases, and the button
 * checks the choices before starting a BackgroundWorker. The worker runs CreateGeoHash and then
 * hides the waiting bar. CreateGeoHash makes two passes over the same tables on one connection:
 * the first changes the schema, and the second writes a geohash for each row from the center of
 * its shape.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using ThinkGeo.MapSuite.Core;

namespace GeoHasher
{
  public partial class RadForm1 : RadForm
  {
    /// <summary>
    /// Set when a server is chosen and read by FillDatabases; CreateGeoHash reads the drop-down
    /// text instead.
    /// </summary>
    string serverName = "";
    DatabaseCommands dbc = new DatabaseCommands();

    public RadForm1()
    {
      try
      {
        InitializeComponent();
      }
      catch
      {
        throw;
      }
    }

    private void RadForm1_Load(object sender, EventArgs e)
    {
      try
      {
        StartPosition = FormStartPosition.CenterScreen;
        serverDropDown.Focus();
        FillServer();
        RadMessageBox.SetThemeName("TelerikMetroBlue");
      }
      catch (Exception ex)
      {
        RadMessageBox.Show(this, ex.Message, "", MessageBoxButtons.OK, RadMessageIcon.Error);
      }

    }

    private void serverDropDown_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
    {
      serverName = serverDropDown.Text;
      FillDatabases();
    }

    private void FillServer()
    {
      try
      {
        // Passing false asks for network instances as well as local ones; each row of the returned
        // table has a Name column.
        var dataTable = SmoApplication.EnumAvailableSqlServers(false);
        foreach (DataRow tableRow in dataTable.Rows)
        {
          serverDropDown.Items.Add(tableRow["Name"].ToString());
        }
      }
      catch (Exception ex)
      {
        RadMessageBox.Show(this, ex.Message, "", MessageBoxButtons.OK, RadMessageIcon.Error);
      }
    }

    private void FillDatabases()
    {
      try
      {
        // Cleared first so a failed lookup does not leave the databases of the previously chosen
        // server in the list.
        databasesDropDown.Items.Clear();
        Server server = new Server(serverName);
        var dbList = server.Databases;
        List<string> valueList = new List<string>();
        // An empty database collection becomes an exception, so the catch below reports it in a
        // message box.
        if (dbList.Count == 0)
        {
          throw new ArgumentNullException();
        }


        // The pipes make each match a whole name: "|msdb|" is found, but a database named "db"
        // gives "|db|", which is not found, so that database is kept.
        string systemDbs = "|master|model|msdb|tempdb|";
        for (int i = 0; i < dbList.Count; i++)
        {
          if (systemDbs.IndexOf("|" + dbList[i].Name + "|") == -1)
          {
            valueList.Add(dbList[i].Name);
          }

        }

        databasesDropDown.DataSource = valueList;
        databasesDropDown.DisplayMember = "DatabaseName";
        databasesDropDown.ValueMember = "DatabaseName";
      }
      catch (Exception ex)
      {
        RadMessageBox.Show(this, ex.Message, "", MessageBoxButtons.OK, RadMessageIcon.Error);
      }
    }

    private void GeoHashButton_Click(object sender, EventArgs e)
    {
      try
      {
        // Until the user chooses, the drop-downs show their placeholder texts "Server" and
        // "Database", so these checks compare against those texts.
        if (serverDropDown.Text == "Server" && databasesDropDown.Text == "Database")
        {
          RadMessageBox.Show(this, "Please select a server and database.", "", MessageBoxButtons.OK, RadMessageIcon.Exclamation);
          return;
        }

        if (databasesDropDown.Text == "Database")
        {
          RadMessageBox.Show(this, "Please select a Database.", "", MessageBoxButtons.OK, RadMessageIcon.Exclamation);
          return;
        }

        radWaitingBar1.Visible = true;
        radWaitingBar1.Text = "GeoHashing...";
        radWaitingBar1.StartWaiting();
        // RunWorkerAsync throws InvalidOperationException if the worker is still busy, and the
        // catch below shows that message.
        backgroundWorker1.RunWorkerAsync();
      }
      catch (Exception ex)
      {
        RadMessageBox.Show(this, ex.Message, "", MessageBoxButtons.OK, RadMessageIcon.Error);
      }
    }

    private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
    {
      try
      {
        // CreateGeoHash catches and shows its own errors, so this catch sees only what escapes it.
        CreateGeoHash();
      }
      catch (Exception ex)
      {
        RadMessageBox.Show(this, ex.Message, "", MessageBoxButtons.OK, RadMessageIcon.Error);
      }

    }

    private void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
    {
      // Because DoWork handles its own exceptions, this handler runs with no error set and shows
      // the completion message in every case.
      radWaitingBar1.Visible = false;
      radWaitingBar1.StopWaiting();
      RadMessageBox.Show(this, "GeoHashing Complete!", "", MessageBoxButtons.OK, RadMessageIcon.Info, MessageBoxDefaultButton.Button1);
    }

    private static string QuoteName(string name)
    {
      // Brackets an identifier and doubles any closing bracket, so my]table becomes [my]]table].
      return "[" + name.Replace("]", "]]") + "]";
    }

    private static string QuoteString(string value)
    {
      // Doubles single quotes for use inside a '...' literal, so O'Hare becomes O''Hare; the
      // caller supplies the outer quotes.
      return value.Replace("'", "''");
    }

    private void CreateGeoHash()
    {
      try
      {
        List<string> tableList = new List<string>();
        // One connection serves every statement below, and its connection string also feeds the
        // feature source in the second pass.
        SqlConnection connection = dbc.OpenConnection(serverDropDown.Text, databasesDropDown.Text);
        string sqlText = "select name from sys.tables where name like 'MGeoZoom%'";
        SqlCommand tablesCommand = new SqlCommand(sqlText, connection);
        DataTable tables = dbc.GetDataTable(tablesCommand);
        if (tables.Rows.Count > 0)
        {
          for (int i = 0; i < tables.Rows.Count; i++)
          {
            DataRow dr = tables.Rows[i];
            tableList.Add(dr["Name"].ToString());
          }
        }

        for (int i = 0; i < tableList.Count; i++)
        {
          string tableName = tableList[i];
          // Finds an existing geohash column; when no row matches, the scalar is null and
          // hasGeoHash becomes "".
          sqlText = string.Format("SELECT c.NAME FROM sys.columns c JOIN sys.tables t ON c.object_id = t.object_id WHERE  c.NAME = 'geohash' AND t.NAME = '{0}'", QuoteString(tableName));
          string hasGeoHash = Convert.ToString(dbc.ExecuteScalar(sqlText, connection));
          // SQL Server will not drop a column that a default constraint, an index or a key depends
          // on, so those go first; each query drops only the first name it returns.
          if (hasGeoHash != "")
          {
            sqlText = string.Format("select dc.name from sys.default_constraints dc join sys.tables t on t.object_id = dc.parent_object_id where t.name = '{0}'", QuoteString(tableName));
            string defaultName = Convert.ToString(dbc.ExecuteScalar(sqlText, connection));
            if (defaultName != "")
            {
              sqlText = string.Format("alter table {0} drop constraint {1}", QuoteName(tableName), QuoteName(defaultName));
              dbc.ActionSQL(sqlText, connection);
            }

            sqlText = string.Format("select name from sys.indexes where object_id in (select object_id from sys.tables where name = '{0}') and type_desc = 'SPATIAL'", QuoteString(tableName));
            string oldIndexName = Convert.ToString(dbc.ExecuteScalar(sqlText, connection));
            if (oldIndexName != "")
            {
              sqlText = string.Format("drop index {0} on {1}", QuoteName(oldIndexName), QuoteName(tableName));
              dbc.ActionSQL(sqlText, connection);
            }

            sqlText = string.Format("select constraint_name from information_schema.table_constraints where table_name = '{0}'", QuoteString(tableName));
            string oldKeyName = Convert.ToString(dbc.ExecuteScalar(sqlText, connection));
            if (oldKeyName != "")
            {
              sqlText = string.Format("alter table {0} drop constraint {1}", QuoteName(tableName), QuoteName(oldKeyName));
              dbc.ActionSQL(sqlText, connection);
            }



            sqlText = string.Format("alter table {0} drop column geohash", QuoteName(tableName));
            dbc.ActionSQL(sqlText, connection);
          }

          // A NOT NULL column added to a table that already has rows needs a default, so every row
          // starts at '1' until the second pass writes the real hash.
          sqlText = string.Format("alter table {0} add GeoHash NVARCHAR(12) NOT NULL DEFAULT(1)", QuoteName(tableName));
          dbc.ActionSQL(sqlText, connection);

          // Repeats the lookups for tables that had no geohash column, whose spatial index and key
          // still exist; the old key must go before PK_<table> is created.
          sqlText = string.Format("select name from sys.indexes where object_id in (select object_id from sys.tables where name = '{0}') and type_desc = 'SPATIAL'", QuoteString(tableName));
          string indexName = Convert.ToString(dbc.ExecuteScalar(sqlText, connection));
          if (indexName != "")
          {
            sqlText = string.Format("drop index {0} on {1}", QuoteName(indexName), QuoteName(tableName));
            dbc.ActionSQL(sqlText, connection);
          }

          sqlText = string.Format("select constraint_name from information_schema.table_constraints where table_name = '{0}'", QuoteString(tableName));
          string keyName = Convert.ToString(dbc.ExecuteScalar(sqlText, connection));
          if (keyName != "")
          {
            sqlText = string.Format("alter table {0} drop constraint {1}", QuoteName(tableName), QuoteName(keyName));
            dbc.ActionSQL(sqlText, connection);
          }

          // At this point every GeoHash value is '1', so uniqueness of the new key rests on ID
          // alone.
          sqlText = String.Format("ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY CLUSTERED (GeoHash,ID) WITH( STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]", QuoteName(tableName), QuoteName("PK_" + tableName));
          dbc.ActionSQL(sqlText, connection);

          // Passes the table name to the stored procedure as a quoted string literal.
          sqlText = String.Format("EXEC spCreateSpatialIndex '{0}'", QuoteString(tableName));

          dbc.ActionSQL(sqlText, connection);
        }

        // Runs only after the schema changes for every table are done, and reads each table
        // through the feature source with ID as its key column.
        for (int i = 0; i < tableList.Count; i++)
        {
          string tableName = tableList[i];
          string idColumnName = "ID";
          var sqlServerFeatureSource = new MsSql2008FeatureSource(connection.ConnectionString, tableName, idColumnName);
          sqlServerFeatureSource.Open();
          Collection<Feature> allFeatures = sqlServerFeatureSource.GetAllFeatures(ReturningColumnsType.AllColumns);
          foreach (Feature feature in allFeatures)
          {
            // The lat/long parameters are the internal side, so ConvertToInternalProjection gives
            // the shape in degrees, and the center's Y and X serve as latitude and longitude.
            Proj4Projection proj4 = new Proj4Projection(ManagedProj4Projection.GetLatLongParametersString(), ManagedProj4Projection.GetGoogleMapParametersString());

            proj4.Open();
            BaseShape baseShape = proj4.ConvertToInternalProjection(feature.GetShape());
            proj4.Close();

            // A precision of 12 matches the NVARCHAR(12) column added above.
            string hash = Geohash.ConvertToGeohash(baseShape.GetCenterPoint().Y, baseShape.GetCenterPoint().X, 12);

            // The ID value is sent as a quoted literal; each feature costs one UPDATE round trip.
            sqlText = string.Format("UPDATE {0} SET GeoHash = '{1}' WHERE ID = '{2}'", QuoteName(tableName), QuoteString(hash), QuoteString(feature.ColumnValues["ID"].ToString()));
            dbc.ActionSQL(sqlText, connection);
          }

          sqlServerFeatureSource.Close();
        }


        connection.Close();
      }
      catch (Exception ex)
      {
        RadMessageBox.Show(this, ex.Message, "", MessageBoxButtons.OK, RadMessageIcon.Error);
      }

    }
  }
}
