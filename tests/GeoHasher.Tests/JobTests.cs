using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Xunit;

namespace GeoHasher.Tests
{
  // The SQL Server stand-in, in this process, serving a data file of the tests' own.
  public class StandIn
  {
    public StandIn()
    {
      string file = Path.GetTempFileName();
      File.WriteAllLines(file, new[]
      {
        "database Maps", "table MGeoZoomPoints", "ID|Name|Shape",
        // Skagen, 57.64911 N 10.40744 E, whose published 11-character geohash is u4pruydqqvj; the Eiffel Tower, 48.8584 N 2.2945 E.
        "1|Skagen|0x0101000000F8CBD7EB96AD3141144F9F3AF31C5E41", "2|Eiffel Tower|0x01010000001537B092F42D0F4182D7B1395DD85741",
        // Central Park: 40.7644 N to 40.8003 N, 73.9732 W to 73.9497 W.
        "table MGeoZoomAreas", "ID|Name|Shape",
        "7|Central Park|0x010300000001000000050000005FD234BDA8695FC1E7983225FDFC5241D732B1BC1A675FC1E7983225FDFC5241D732B1BC1A675FC1515AB69B240253415FD234BDA8695FC1515AB69B240253415FD234BDA8695FC1E7983225FDFC5241",
        "table Streets", "ID|Name", "1|Main Street", "database Archive"
      });
      // Serves the file on a background thread so it cannot keep the test process alive.
      new Thread(() => Assembly.Load("SqlServer").EntryPoint.Invoke(null, new object[] { new[] { file } })) { IsBackground = true }.Start();
      // Ready once the default SQL Server port, 1433, accepts a connection.
      Window.Wait(() =>
      {
        try
        {
          new TcpClient("localhost", 1433).Close();
          return true;
        }
        catch (SocketException)
        {
          return false;
        }
      });
    }
  }

  // RadForm1 as Program.Main starts it, always on one thread, the first to run Windows Forms: Mono's forms post
  // their work there. The loop of a closed RadForm1 may go on, so each start is posted to whatever loop runs.
  public sealed class Window : IDisposable
  {
    static readonly SynchronizationContext windowsForms = Start();
    readonly Form form;

    static SynchronizationContext Start()
    {
      SynchronizationContext context = null;
      // Windows Forms needs an STA thread, and the context is set on that thread, so Start polls
      // until it appears.
      var thread = new Thread(() =>
      {
        context = new WindowsFormsSynchronizationContext();
        while (true)
        {
          // Restarted whenever it returns, so later posts still find a loop running on this
          // thread.
          Application.Run();
        }
      });
      thread.IsBackground = true;
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
      return Wait(() => context);
    }

    public Window()
    {
      // The entry point runs on the forms thread, like Program.Main; Post returns at once, without
      // waiting for it.
      windowsForms.Post(state => typeof(RadForm1).Assembly.EntryPoint.Invoke(null, null), null);
      form = Wait(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.IsHandleCreated));
      // Invoke returns only after the forms thread has run it, so the constructor waits until that
      // thread is handling the new form's work.
      On(() => form.Visible);
    }

    /// <summary>
    /// Polls up to 600 times, 100 ms apart, which is about 60 seconds. It returns the first value
    /// that is not the type's default: true for a bool, or non-null for a reference.
    /// </summary>
    public static T Wait<T>(Func<T> value)
    {
      for (int i = 0; i < 600; i++)
      {
        T result = value();
        if (!EqualityComparer<T>.Default.Equals(result, default(T)))
        {
          return result;
        }

        Thread.Sleep(100);
      }

      throw new TimeoutException();
    }

    public T On<T>(Func<T> value)
    {
      return (T)form.Invoke(value);
    }

    public T Control<T>(string name)
    {
      return (T)(object)form.Controls[name];
    }

    // The items, once the list is filled.
    public string[] Items(string dropDown)
    {
      // An empty list gives null so Wait keeps polling; a list that stays empty ends in a
      // TimeoutException.
      return Wait(() => On(() => Control<RadDropDownList>(dropDown).Items.Cast<string>().ToArray()) is var items && items.Length > 0 ? items : null);
    }

    // Begun, not awaited: what it does may show a message box.
    public void Choose(string dropDown, string item)
    {
      Wait(() => Items(dropDown).Contains(item));
      form.BeginInvoke(new Action(() => Control<RadDropDownList>(dropDown).SelectedItem = item));
    }

    public void Click(string button)
    {
      // Begun, not awaited: a click may show a modal message box or start the background worker.
      form.BeginInvoke(new Action(Control<RadButton>(button).PerformClick));
    }

    // The text of the next message box, which is closed.
    public string Message()
    {
      return Wait(() => On(() =>
      {
        // Any visible form other than RadForm1 is taken to be the box; with none, the text is null
        // and Wait polls again.
        Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible);
        string text = box?.Controls[0].Controls[0].Text;
        // Closing the box ends its modal loop, so the code that showed it can go on.
        box?.Close();
        return text;
      }));
    }

    public void Dispose()
    {
      form.Invoke(new Action(form.Close));
      // The next Window takes the first open form with a handle, so each test must leave none
      // open.
      Wait(() => Application.OpenForms.Count == 0);
    }
  }

  public class JobTests : IClassFixture<StandIn>
  {
    static string[] Read(string sql)
    {
      using (var connection = new SqlConnection("Data Source=localhost;Initial Catalog=Maps;Integrated Security=true"))
      {
        connection.Open();
        using (SqlDataReader reader = new SqlCommand(sql, connection).ExecuteReader())
        {
          var rows = new List<string>();
          while (reader.Read())
          {
            // Byte arrays are left out, so a row reads as its ID, Name and any GeoHash, without
            // Shape.
            rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue).Where(v => !(v is byte[]))));
          }

          return rows.ToArray();
        }
      }
    }

    [Fact]
    public void GeoHashAsksForServerAndDatabaseFirst()
    {
      using (var window = new Window())
      {
        var waitingBar = window.Control<RadWaitingBar>("radWaitingBar1");
        window.Click("geoHashButton");
        Assert.Equal("Please select a server and database.", window.Message());
        Assert.False(window.On(() => waitingBar.Visible));
        window.Choose("serverDropDown", "localhost");
        window.Click("geoHashButton");
        Assert.Equal("Please select a Database.", window.Message());
        Assert.False(window.On(() => waitingBar.Visible));
      }
    }

    [Fact]
    public void ServerListHoldsTheStandIn()
    {
      using (var window = new Window())
      {
        Assert.Equal(new[] { "localhost" }, window.Items("serverDropDown"));
      }
    }

    [Fact]
    public void ChoosingTheServerListsItsUserDatabases()
    {
      using (var window = new Window())
      {
        window.Choose("serverDropDown", "localhost");
        // master, model, msdb and tempdb are left out of this list.
        Assert.Equal(new[] { "Maps", "Archive" }, window.Items("databasesDropDown"));
      }
    }

    // The second run drops the first run's column, default, spatial index and key. The geohashes were worked out
    // apart from the code under test; Skagen's begins with its published one.
    [Fact]
    public void GeoHashWritesEachFeaturesGeohash()
    {
      using (var window = new Window())
      {
        window.Choose("serverDropDown", "localhost");
        window.Choose("databasesDropDown", "Maps");
        for (int run = 0; run < 2; run++)
        {
          window.Click("geoHashButton");
          Assert.Equal("GeoHashing Complete!", window.Message());
          Assert.Equal(new[] { "1|Skagen|u4pruydqqvj8", "2|Eiffel Tower|u09tunquc9zh" }, Read("select * from [MGeoZoomPoints]"));
          Assert.Equal(new[] { "7|Central Park|dr72hbnymm19" }, Read("select * from [MGeoZoomAreas]"));
          foreach (string table in new[] { "MGeoZoomPoints", "MGeoZoomAreas" })
          {
            Assert.Equal(new[] { "PK_" + table }, Read("select constraint_name from information_schema.table_constraints where table_name = '" + table + "'"));
          }

          Assert.Equal(new[] { "1|Main Street" }, Read("select * from [Streets]"));
        }
      }
    }
  }
}
