// Stand-in for Telerik UI for WinForms, on Windows Forms: only the members that RadForm1 uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI.Data;

namespace Telerik.WinControls
{
  public enum RadEasingType { OutQuad }
  public enum ThemeStorageType { Assembly }
  public enum RadMessageIcon { Info, Exclamation, Error }

  public class ThemeSource
  {
    public ThemeStorageType StorageType { get; set; }
    public string ThemeLocation { get; set; }
  }

  public class RadThemeManager : Component
  {
    /// <summary>
    /// Themes added here are never loaded or applied, unlike Telerik's RadThemeManager.
    /// </summary>
    public List<ThemeSource> LoadedThemes { get; } = new List<ThemeSource>();
  }

  public static class RadMessageBox
  {
    public static string ThemeName { get; private set; }

    public static void SetThemeName(string themeName)
    {
      ThemeName = themeName;
    }

    public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon)
    {
      return Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
    }

    public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon, MessageBoxDefaultButton defaultButton)
    {
      var ownerControl = owner as Control;
      if (ownerControl != null && ownerControl.InvokeRequired)
      {
        return (DialogResult)ownerControl.Invoke(new Func<DialogResult>(() => Show(owner, text, caption, buttons, icon, defaultButton)));
      }

      // The icon argument is never shown and no theme is used, unlike Telerik's RadMessageBox,
      // which draws the icon.
      using (var box = new Form { Text = caption, FormBorderStyle = FormBorderStyle.FixedDialog, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, StartPosition = FormStartPosition.CenterParent })
      {
        var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
        panel.Controls.Add(new Label { Text = text, AutoSize = true });
        // The buttons' names stand in the name of the MessageBoxButtons value: OKCancel, YesNo...
        foreach (Match name in Regex.Matches(buttons.ToString(), "OK|[A-Z][a-z]+"))
        {
          panel.Controls.Add(new Button { Text = name.Value, DialogResult = (DialogResult)Enum.Parse(typeof(DialogResult), name.Value) });
        }

        box.AcceptButton = (Button)panel.Controls[1 + (int)defaultButton / 256];
        box.Controls.Add(panel);
        return box.ShowDialog(owner);
      }
    }
  }
}

namespace Telerik.WinControls.Enumerations
{
  public enum SortStyle { None, Ascending }
}

namespace Telerik.WinControls.Themes
{
  public class TelerikMetroBlueTheme : Component
  {
  }
}

namespace Telerik.WinControls.UI.Data
{
  public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);

  public class PositionChangedEventArgs : EventArgs
  {
  }
}

namespace Telerik.WinControls.UI
{
  public class RootElement
  {
    public bool ApplyShapeToControl { get; set; }
  }

  public class RadForm : Form, ISupportInitialize
  {
    /// <summary>
    /// ThemeName here and on the other controls is only stored and changes nothing drawn, whereas
    /// on Telerik controls it selects the theme that is applied.
    /// </summary>
    public string ThemeName { get; set; }
    public RootElement RootElement { get; } = new RootElement();
    public void BeginInit() { }
    public void EndInit() { }
  }

  public class RadButton : Button, ISupportInitialize
  {
    // The theme draws its own text colour, not the form's.
    public RadButton()
    {
      ForeColor = SystemColors.ControlText;
    }

    public string ThemeName { get; set; }
    public void BeginInit() { }
    public void EndInit() { }
  }

  public class RadWaitingBar : ProgressBar, ISupportInitialize
  {
    public string ThemeName { get; set; }
    public bool ShowText { get; set; }
    public int WaitingSpeed { get; set; }
    public void BeginInit() { }
    public void EndInit() { }

    public void StartWaiting()
    {
      Style = ProgressBarStyle.Marquee;
      MarqueeAnimationSpeed = WaitingSpeed;
    }

    public void StopWaiting()
    {
      Style = ProgressBarStyle.Blocks;
      MarqueeAnimationSpeed = 0;
    }
  }

  // An editable drop-down: its Text stays as set until an item is chosen.
  public class RadDropDownList : ComboBox, ISupportInitialize
  {
    object dataSource;

    public string ThemeName { get; set; }
    public RadEasingType DropDownAnimationEasing { get; set; }
    public int DropDownAnimationFrames { get; set; }
    /// <summary>
    /// DisplayMember and ValueMember are only stored and the items show their ToString(), whereas
    /// Telerik's list shows each item's DisplayMember field.
    /// </summary>
    public new string DisplayMember { get; set; }
    public new string ValueMember { get; set; }
    public new event PositionChangedEventHandler SelectedIndexChanged;
    public void BeginInit() { }
    public void EndInit() { }

    public SortStyle SortStyle
    {
      get { return Sorted ? SortStyle.Ascending : SortStyle.None; }
      set { Sorted = value == SortStyle.Ascending; }
    }

    // The items are copied, so that Items.Clear() still works; a list of strings shows its strings.
    public new object DataSource
    {
      get { return dataSource; }
      set
      {
        dataSource = value;
        Items.Clear();
        foreach (object item in (IEnumerable)value)
        {
          Items.Add(item);
        }
      }
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
      base.OnSelectedIndexChanged(e);
      SelectedIndexChanged?.Invoke(this, new PositionChangedEventArgs());
    }
  }
}
