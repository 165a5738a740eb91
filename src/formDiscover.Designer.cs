namespace RalreNor
{
partial class formDiscover {
   /// <summary>
   /// Required designer variable.
   /// </summary>
   private System.ComponentModel.IContainer components = null;

   /// <summary>
   /// Clean up any resources being used.
   /// </summary>
   /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
   protected override void Dispose(bool disposing) {
      // components owns the timers, the binding source and the context menu. Disposing it also
      // stops the timers.
      if (disposing && (components != null)) {
         components.Dispose();
      }
      base.Dispose(disposing);
   }

  #region Windows Form Designer generated code

  /// <summary>
  /// Required method for Designer support - do not modify
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
      this.components = new System.ComponentModel.Container();
      System.Windows.Forms.Label label1;
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RalreNor.formDiscover));
      this.TimerSendRequest = new System.Windows.Forms.Timer(this.components);
      this.TimerRefreshDeviceList = new System.Windows.Forms.Timer(this.components);
      this.DBDevices = new System.Windows.Forms.GroupBox();
      this.DGVDeviceList = new System.Windows.Forms.DataGridView();
      this.CmsDevice = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemConnect = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemIdentify = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemConfigDevice = new System.Windows.Forms.ToolStripMenuItem();
      this.bindingDevices = new System.Windows.Forms.BindingSource(this.components);
      this.GBAdvancedConfig = new System.Windows.Forms.GroupBox();
      this.CBDiscoverV3 = new System.Windows.Forms.CheckBox();
      this.CBDiscoverV1 = new System.Windows.Forms.CheckBox();
      this.BtnClear = new System.Windows.Forms.Button();
      this.CBAutoDiscover = new System.Windows.Forms.CheckBox();
      this.BtnDiscover = new System.Windows.Forms.Button();
      this.TBUnicastRequest = new System.Windows.Forms.TextBox();
      this.CBRequestUnicastResponse = new System.Windows.Forms.CheckBox();
      this.rbUnicast = new System.Windows.Forms.RadioButton();
      this.rbMulticastBroadcast = new System.Windows.Forms.RadioButton();
      this.btnConfigDevice = new System.Windows.Forms.Button();
      this.btnIdentify = new System.Windows.Forms.Button();
      this.GBDeviceTools = new System.Windows.Forms.GroupBox();
      this.btnConnect = new System.Windows.Forms.Button();
      this.comboNetInterfaces = new System.Windows.Forms.ComboBox();
      label1 = new System.Windows.Forms.Label();
      this.DBDevices.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.DGVDeviceList)).BeginInit();
      this.CmsDevice.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.bindingDevices)).BeginInit();
      this.GBAdvancedConfig.SuspendLayout();
      this.GBDeviceTools.SuspendLayout();
      this.SuspendLayout();
      // 
      // label1
      // 
      label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      label1.AutoSize = true;
      label1.Font = new System.Drawing.Font("Segoe UI", 9F);
      label1.Location = new System.Drawing.Point(733, 15);
      label1.Name = "label1";
      label1.Size = new System.Drawing.Size(101, 15);
      label1.TabIndex = 4;
      label1.Text = "Network Interface";
      // 
      // TimerSendRequest
      // 
      this.TimerSendRequest.Interval = 1;
      this.TimerSendRequest.Tick += new System.EventHandler(this.TimerSendRequest_Tick);
      // 
      // TimerRefreshDeviceList
      // 
      this.TimerRefreshDeviceList.Enabled = true;
      this.TimerRefreshDeviceList.Tick += new System.EventHandler(this.TimerRefreshDeviceList_Tick);
      // 
      // DBDevices
      // 
      this.DBDevices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.DBDevices.Controls.Add(this.DGVDeviceList);
      this.DBDevices.Location = new System.Drawing.Point(3, 131);
      this.DBDevices.Name = "DBDevices";
      this.DBDevices.Size = new System.Drawing.Size(1092, 419);
      this.DBDevices.TabIndex = 3;
      this.DBDevices.TabStop = false;
      this.DBDevices.Text = "MELDAREL Devices";
      // 
      // DGVDeviceList
      // 
      this.DGVDeviceList.AllowUserToAddRows = false;
      this.DGVDeviceList.AllowUserToDeleteRows = false;
      this.DGVDeviceList.AllowUserToResizeRows = false;
      this.DGVDeviceList.BackgroundColor = System.Drawing.SystemColors.Control;
      dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
      dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
      dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 9F);
      dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
      dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
      dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
      dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
      this.DGVDeviceList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
      this.DGVDeviceList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
      dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
      dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 9F);
      dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
      dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this.DGVDeviceList.DefaultCellStyle = dataGridViewCellStyle2;
      this.DGVDeviceList.Dock = System.Windows.Forms.DockStyle.Fill;
      this.DGVDeviceList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
      this.DGVDeviceList.EnableHeadersVisualStyles = false;
      this.DGVDeviceList.Location = new System.Drawing.Point(3, 19);
      this.DGVDeviceList.MultiSelect = false;
      this.DGVDeviceList.Name = "DGVDeviceList";
      dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
      dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
      dataGridViewCellStyle3.Font = new System.Drawing.Font("Segoe UI", 9F);
      dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
      dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
      this.DGVDeviceList.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
      this.DGVDeviceList.RowHeadersVisible = false;
      this.DGVDeviceList.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
      this.DGVDeviceList.RowTemplate.ContextMenuStrip = this.CmsDevice;
      this.DGVDeviceList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.DGVDeviceList.Size = new System.Drawing.Size(1086, 397);
      this.DGVDeviceList.TabIndex = 0;
      this.DGVDeviceList.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DGVDeviceList_CellDoubleClick);
      this.DGVDeviceList.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DGVDeviceList_CellFormatting);
      this.DGVDeviceList.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.DGVDeviceList_CellMouseEnter);
      this.DGVDeviceList.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.DGVDeviceList_CellMouseLeave);
      this.DGVDeviceList.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DGVDeviceList_ColumnHeaderMouseClick);
      this.DGVDeviceList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DGVDeviceList_KeyDown);
      this.DGVDeviceList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DGVDeviceList_MouseDown);
      // 
      // CmsDevice
      // 
      this.CmsDevice.ImageScalingSize = new System.Drawing.Size(18, 18);
      this.CmsDevice.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemConnect,
            this.toolStripMenuItemIdentify,
            this.toolStripMenuItemConfigDevice});
      this.CmsDevice.Name = "CmsMELDARELDevice";
      this.CmsDevice.Size = new System.Drawing.Size(149, 70);
      this.CmsDevice.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.CmsDevice_ItemClicked);
      // 
      // toolStripMenuItemConnect
      // 
      this.toolStripMenuItemConnect.Name = "toolStripMenuItemConnect";
      this.toolStripMenuItemConnect.Size = new System.Drawing.Size(148, 22);
      this.toolStripMenuItemConnect.Text = "Connect";
      // 
      // toolStripMenuItemIdentify
      // 
      this.toolStripMenuItemIdentify.Name = "toolStripMenuItemIdentify";
      this.toolStripMenuItemIdentify.Size = new System.Drawing.Size(148, 22);
      this.toolStripMenuItemIdentify.Text = "Identify";
      // 
      // toolStripMenuItemConfigDevice
      // 
      this.toolStripMenuItemConfigDevice.Name = "toolStripMenuItemConfigDevice";
      this.toolStripMenuItemConfigDevice.Size = new System.Drawing.Size(148, 22);
      this.toolStripMenuItemConfigDevice.Text = "Config Device";
      // 
      // GBAdvancedConfig
      // 
      this.GBAdvancedConfig.Controls.Add(this.CBDiscoverV3);
      this.GBAdvancedConfig.Controls.Add(this.CBDiscoverV1);
      this.GBAdvancedConfig.Controls.Add(this.BtnClear);
      this.GBAdvancedConfig.Controls.Add(this.CBAutoDiscover);
      this.GBAdvancedConfig.Controls.Add(this.BtnDiscover);
      this.GBAdvancedConfig.Controls.Add(this.TBUnicastRequest);
      this.GBAdvancedConfig.Controls.Add(this.CBRequestUnicastResponse);
      this.GBAdvancedConfig.Controls.Add(this.rbUnicast);
      this.GBAdvancedConfig.Controls.Add(this.rbMulticastBroadcast);
      this.GBAdvancedConfig.Location = new System.Drawing.Point(6, 4);
      this.GBAdvancedConfig.Name = "GBAdvancedConfig";
      this.GBAdvancedConfig.Size = new System.Drawing.Size(490, 121);
      this.GBAdvancedConfig.TabIndex = 0;
      this.GBAdvancedConfig.TabStop = false;
      this.GBAdvancedConfig.Text = "Discover Options";
      // 
      // CBDiscoverV3
      // 
      this.CBDiscoverV3.AutoSize = true;
      this.CBDiscoverV3.Checked = true;
      this.CBDiscoverV3.CheckState = System.Windows.Forms.CheckState.Checked;
      this.CBDiscoverV3.Location = new System.Drawing.Point(240, 91);
      this.CBDiscoverV3.Name = "CBDiscoverV3";
      this.CBDiscoverV3.Size = new System.Drawing.Size(168, 19);
      this.CBDiscoverV3.TabIndex = 8;
      this.CBDiscoverV3.Text = "Use discover V3 (Multicast)";
      this.CBDiscoverV3.UseVisualStyleBackColor = true;
      // 
      // CBDiscoverV1
      // 
      this.CBDiscoverV1.AutoSize = true;
      this.CBDiscoverV1.Location = new System.Drawing.Point(240, 72);
      this.CBDiscoverV1.Name = "CBDiscoverV1";
      this.CBDiscoverV1.Size = new System.Drawing.Size(171, 19);
      this.CBDiscoverV1.TabIndex = 8;
      this.CBDiscoverV1.Text = "Use discover V1 (Broadcast)";
      this.CBDiscoverV1.UseVisualStyleBackColor = true;
      // 
      // BtnClear
      // 
      this.BtnClear.Location = new System.Drawing.Point(34, 72);
      this.BtnClear.Name = "BtnClear";
      this.BtnClear.Size = new System.Drawing.Size(75, 23);
      this.BtnClear.TabIndex = 3;
      this.BtnClear.Text = "Clear";
      this.BtnClear.UseVisualStyleBackColor = true;
      this.BtnClear.Click += new System.EventHandler(this.BtnClear_Click);
      // 
      // CBAutoDiscover
      // 
      this.CBAutoDiscover.AutoSize = true;
      this.CBAutoDiscover.Checked = true;
      this.CBAutoDiscover.CheckState = System.Windows.Forms.CheckState.Checked;
      this.CBAutoDiscover.Location = new System.Drawing.Point(115, 50);
      this.CBAutoDiscover.Name = "CBAutoDiscover";
      this.CBAutoDiscover.Size = new System.Drawing.Size(52, 19);
      this.CBAutoDiscover.TabIndex = 4;
      this.CBAutoDiscover.Text = "Auto";
      this.CBAutoDiscover.UseVisualStyleBackColor = true;
      this.CBAutoDiscover.CheckedChanged += new System.EventHandler(this.CBAutoDiscover_CheckedChanged);
      // 
      // BtnDiscover
      // 
      this.BtnDiscover.Location = new System.Drawing.Point(34, 48);
      this.BtnDiscover.Name = "BtnDiscover";
      this.BtnDiscover.Size = new System.Drawing.Size(75, 23);
      this.BtnDiscover.TabIndex = 2;
      this.BtnDiscover.Text = "Discover";
      this.BtnDiscover.UseVisualStyleBackColor = true;
      this.BtnDiscover.Click += new System.EventHandler(this.BtnDiscover_Click);
      // 
      // TBUnicastRequest
      // 
      this.TBUnicastRequest.Location = new System.Drawing.Point(355, 24);
      this.TBUnicastRequest.Name = "TBUnicastRequest";
      this.TBUnicastRequest.Size = new System.Drawing.Size(100, 23);
      this.TBUnicastRequest.TabIndex = 6;
      this.TBUnicastRequest.Text = "192.168.0.6";
      this.TBUnicastRequest.TextChanged += new System.EventHandler(this.TBUnicastRequest_TextChanged);
      // 
      // CBRequestUnicastResponse
      // 
      this.CBRequestUnicastResponse.AutoSize = true;
      this.CBRequestUnicastResponse.Location = new System.Drawing.Point(20, 26);
      this.CBRequestUnicastResponse.Name = "CBRequestUnicastResponse";
      this.CBRequestUnicastResponse.Size = new System.Drawing.Size(163, 19);
      this.CBRequestUnicastResponse.TabIndex = 1;
      this.CBRequestUnicastResponse.Text = "Request Unicast Response";
      this.CBRequestUnicastResponse.UseVisualStyleBackColor = true;
      this.CBRequestUnicastResponse.CheckedChanged += new System.EventHandler(this.CBRequestUnicastResponse_CheckedChanged);
      // 
      // rbUnicast
      // 
      this.rbUnicast.AutoSize = true;
      this.rbUnicast.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.rbUnicast.Location = new System.Drawing.Point(221, 25);
      this.rbUnicast.Name = "rbUnicast";
      this.rbUnicast.Size = new System.Drawing.Size(129, 19);
      this.rbUnicast.TabIndex = 5;
      this.rbUnicast.Text = "Unicast Send To -->";
      this.rbUnicast.UseVisualStyleBackColor = true;
      this.rbUnicast.CheckedChanged += new System.EventHandler(this.rbUnicast_CheckedChanged);
      // 
      // rbMulticastBroadcast
      // 
      this.rbMulticastBroadcast.AutoSize = true;
      this.rbMulticastBroadcast.Checked = true;
      this.rbMulticastBroadcast.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.rbMulticastBroadcast.Location = new System.Drawing.Point(221, 47);
      this.rbMulticastBroadcast.Name = "rbMulticastBroadcast";
      this.rbMulticastBroadcast.Size = new System.Drawing.Size(130, 19);
      this.rbMulticastBroadcast.TabIndex = 7;
      this.rbMulticastBroadcast.TabStop = true;
      this.rbMulticastBroadcast.Text = "Multicast/Broadcast";
      this.rbMulticastBroadcast.UseVisualStyleBackColor = true;
      this.rbMulticastBroadcast.CheckedChanged += new System.EventHandler(this.rbMulticastBroadcast_CheckedChanged);
      // 
      // btnConfigDevice
      // 
      this.btnConfigDevice.Location = new System.Drawing.Point(19, 83);
      this.btnConfigDevice.Name = "btnConfigDevice";
      this.btnConfigDevice.Size = new System.Drawing.Size(120, 23);
      this.btnConfigDevice.TabIndex = 1;
      this.btnConfigDevice.Text = "Config Device";
      this.btnConfigDevice.UseVisualStyleBackColor = true;
      this.btnConfigDevice.Click += new System.EventHandler(this.btnConfigDevice_Click);
      // 
      // btnIdentify
      // 
      this.btnIdentify.Location = new System.Drawing.Point(19, 55);
      this.btnIdentify.Name = "btnIdentify";
      this.btnIdentify.Size = new System.Drawing.Size(120, 23);
      this.btnIdentify.TabIndex = 0;
      this.btnIdentify.Text = "Identify";
      this.btnIdentify.UseVisualStyleBackColor = true;
      this.btnIdentify.Click += new System.EventHandler(this.btnIdentify_Click);
      // 
      // GBDeviceTools
      // 
      this.GBDeviceTools.Controls.Add(this.btnConnect);
      this.GBDeviceTools.Controls.Add(this.btnConfigDevice);
      this.GBDeviceTools.Controls.Add(this.btnIdentify);
      this.GBDeviceTools.Location = new System.Drawing.Point(502, 4);
      this.GBDeviceTools.Name = "GBDeviceTools";
      this.GBDeviceTools.Size = new System.Drawing.Size(159, 121);
      this.GBDeviceTools.TabIndex = 1;
      this.GBDeviceTools.TabStop = false;
      this.GBDeviceTools.Text = "Device Tools";
      // 
      // btnConnect
      // 
      this.btnConnect.Location = new System.Drawing.Point(19, 26);
      this.btnConnect.Name = "btnConnect";
      this.btnConnect.Size = new System.Drawing.Size(120, 23);
      this.btnConnect.TabIndex = 2;
      this.btnConnect.Text = "Connect";
      this.btnConnect.UseVisualStyleBackColor = true;
      this.btnConnect.Visible = false;
      this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
      // 
      // comboNetInterfaces
      // 
      this.comboNetInterfaces.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.comboNetInterfaces.Font = new System.Drawing.Font("Segoe UI", 9F);
      this.comboNetInterfaces.FormattingEnabled = true;
      this.comboNetInterfaces.Location = new System.Drawing.Point(836, 12);
      this.comboNetInterfaces.Name = "comboNetInterfaces";
      this.comboNetInterfaces.Size = new System.Drawing.Size(256, 23);
      this.comboNetInterfaces.TabIndex = 2;
      this.comboNetInterfaces.SelectedIndexChanged += new System.EventHandler(this.comboNetInterfaces_SelectedIndexChanged);
      // 
      // formDiscover
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.ClientSize = new System.Drawing.Size(1098, 558);
      this.Controls.Add(this.comboNetInterfaces);
      this.Controls.Add(label1);
      this.Controls.Add(this.GBAdvancedConfig);
      this.Controls.Add(this.GBDeviceTools);
      this.Controls.Add(this.DBDevices);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "formDiscover";
      this.Text = "MELDAREL Discover Tool v3.0";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.formDiscover_FormClosing);
      this.DBDevices.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.DGVDeviceList)).EndInit();
      this.CmsDevice.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.bindingDevices)).EndInit();
      this.GBAdvancedConfig.ResumeLayout(false);
      this.GBAdvancedConfig.PerformLayout();
      this.GBDeviceTools.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

  }

  #endregion
  /// <summary>
  /// The designer sets Interval to 1 so the first tick fires almost at once after the constructor
  /// enables it. The tick then switches it to 500 ms.
  /// </summary>
  private System.Windows.Forms.Timer TimerSendRequest;
  /// <summary>
  /// No Interval is set, so this timer runs at the Windows Forms default of 100 ms. It is enabled
  /// from construction and applies queued grid changes.
  /// </summary>
  private System.Windows.Forms.Timer TimerRefreshDeviceList;
  private System.Windows.Forms.GroupBox DBDevices;
  /// <summary>
  /// Single-selection, full-row mode, so code only reads SelectedRows[0]. Header visual styles are
  /// off so the hover BackColor shows.
  /// </summary>
  private System.Windows.Forms.DataGridView DGVDeviceList;
  private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemIdentify;
  private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemConfigDevice;
  private System.Windows.Forms.ContextMenuStrip CmsDevice;
  private System.Windows.Forms.BindingSource bindingDevices;
  private System.Windows.Forms.GroupBox GBAdvancedConfig;
  private System.Windows.Forms.GroupBox GBDeviceTools;
  private System.Windows.Forms.CheckBox CBRequestUnicastResponse;
  private System.Windows.Forms.TextBox TBUnicastRequest;
  private System.Windows.Forms.Button BtnClear;
  private System.Windows.Forms.CheckBox CBAutoDiscover;
  private System.Windows.Forms.Button BtnDiscover;
  private System.Windows.Forms.ComboBox comboNetInterfaces;
  private System.Windows.Forms.CheckBox CBDiscoverV1;
  private System.Windows.Forms.CheckBox CBDiscoverV3;
  private System.Windows.Forms.Button btnIdentify;
  private System.Windows.Forms.Button btnConfigDevice;
  private System.Windows.Forms.RadioButton rbUnicast;
  private System.Windows.Forms.RadioButton rbMulticastBroadcast;
  private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemConnect;
  private System.Windows.Forms.Button btnConnect;
}
}
