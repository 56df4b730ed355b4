namespace GeoHasher
{
  partial class RadForm1
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      Telerik.WinControls.ThemeSource themeSource1 = new Telerik.WinControls.ThemeSource();
      Telerik.WinControls.ThemeSource themeSource2 = new Telerik.WinControls.ThemeSource();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (RadForm1));
      this.serverDropDown = new Telerik.WinControls.UI.RadDropDownList();
      this.databasesDropDown = new Telerik.WinControls.UI.RadDropDownList();
      this.geoHashButton = new Telerik.WinControls.UI.RadButton();
      this.radThemeManager1 = new Telerik.WinControls.RadThemeManager();
      this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
      this.radWaitingBar1 = new Telerik.WinControls.UI.RadWaitingBar();
      this.telerikMetroBlueTheme1 = new Telerik.WinControls.Themes.TelerikMetroBlueTheme();
      ((System.ComponentModel.ISupportInitialize)(this.serverDropDown)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.databasesDropDown)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.geoHashButton)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.radWaitingBar1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // serverDropDown
      // 
      this.serverDropDown.DropDownAnimationEasing = Telerik.WinControls.RadEasingType.OutQuad;
      this.serverDropDown.DropDownAnimationFrames = 10;
      this.serverDropDown.Location = new System.Drawing.Point(64, 45);
      this.serverDropDown.Name = "serverDropDown";
      this.serverDropDown.Size = new System.Drawing.Size(180, 22);
      this.serverDropDown.SortStyle = Telerik.WinControls.Enumerations.SortStyle.Ascending;
      this.serverDropDown.TabIndex = 0;
      this.serverDropDown.Text = "Server";
      this.serverDropDown.ThemeName = "TelerikMetroBlue";
      this.serverDropDown.SelectedIndexChanged += new Telerik.WinControls.UI.Data.PositionChangedEventHandler(this.serverDropDown_SelectedIndexChanged);
      // 
      // databasesDropDown
      // 
      this.databasesDropDown.DropDownAnimationEasing = Telerik.WinControls.RadEasingType.OutQuad;
      this.databasesDropDown.DropDownAnimationFrames = 10;
      this.databasesDropDown.Location = new System.Drawing.Point(64, 84);
      this.databasesDropDown.Name = "databasesDropDown";
      this.databasesDropDown.Size = new System.Drawing.Size(180, 22);
      this.databasesDropDown.TabIndex = 1;
      this.databasesDropDown.Text = "Database";
      this.databasesDropDown.ThemeName = "TelerikMetroBlue";
      // 
      // geoHashButton
      // 
      this.geoHashButton.Location = new System.Drawing.Point(95, 120);
      this.geoHashButton.Name = "geoHashButton";
      this.geoHashButton.Size = new System.Drawing.Size(110, 24);
      this.geoHashButton.TabIndex = 2;
      this.geoHashButton.Text = "GeoHash!";
      this.geoHashButton.ThemeName = "TelerikMetroBlue";
      this.geoHashButton.Click += new System.EventHandler(this.GeoHashButton_Click);
      // 
      // radThemeManager1
      // 
      themeSource1.StorageType = Telerik.WinControls.ThemeStorageType.Assembly;
      themeSource1.ThemeLocation = "GeoHash.GeoHash.CustomThemes";
      themeSource2.StorageType = Telerik.WinControls.ThemeStorageType.Assembly;
      themeSource2.ThemeLocation = "GeoHasher.FlatRadButton_Telerik_WinControls_UI_RadButton.xml";
      this.radThemeManager1.LoadedThemes.AddRange(new Telerik.WinControls.ThemeSource[] {
            themeSource1,
            themeSource2});
      // 
      // backgroundWorker1
      // 
      this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
      this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
      // 
      // radWaitingBar1
      // 
      this.radWaitingBar1.BackColor = System.Drawing.Color.LightSeaGreen;
      this.radWaitingBar1.ForeColor = System.Drawing.Color.Black;
      this.radWaitingBar1.Location = new System.Drawing.Point(64, 171);
      this.radWaitingBar1.Name = "radWaitingBar1";
      this.radWaitingBar1.ShowText = true;
      this.radWaitingBar1.Size = new System.Drawing.Size(180, 14);
      this.radWaitingBar1.TabIndex = 3;
      this.radWaitingBar1.Text = "GeoHashing...";
      this.radWaitingBar1.ThemeName = "TelerikMetroBlue";
      this.radWaitingBar1.Visible = false;
      this.radWaitingBar1.WaitingSpeed = 100;
      // 
      // RadForm1
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(248)))), ((int)(((byte)(246)))));
      this.ClientSize = new System.Drawing.Size(298, 214);
      this.Controls.Add(this.radWaitingBar1);
      this.Controls.Add(this.geoHashButton);
      this.Controls.Add(this.databasesDropDown);
      this.Controls.Add(this.serverDropDown);
      this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(248)))), ((int)(((byte)(246)))));
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.ImeMode = System.Windows.Forms.ImeMode.KatakanaHalf;
      this.Name = "RadForm1";
      // 
      // 
      // 
      this.RootElement.ApplyShapeToControl = true;
      this.Text = "GeoHasher";
      this.ThemeName = "TelerikMetroBlue";
      this.Load += new System.EventHandler(this.RadForm1_Load);
      ((System.ComponentModel.ISupportInitialize)(this.serverDropDown)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.databasesDropDown)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.geoHashButton)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.radWaitingBar1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private Telerik.WinControls.UI.RadDropDownList serverDropDown;
    private Telerik.WinControls.UI.RadDropDownList databasesDropDown;
    private Telerik.WinControls.UI.RadButton geoHashButton;
    private Telerik.WinControls.RadThemeManager radThemeManager1;
    private System.ComponentModel.BackgroundWorker backgroundWorker1;
    private Telerik.WinControls.UI.RadWaitingBar radWaitingBar1;
    private Telerik.WinControls.Themes.TelerikMetroBlueTheme telerikMetroBlueTheme1;
  }
}
