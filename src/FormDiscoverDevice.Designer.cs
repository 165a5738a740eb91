namespace RalreNor
{
    partial class formDiscoverDevice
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
            if (disposing && (components != null))
            {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formDiscoverDevice));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.TBSubnetMask = new System.Windows.Forms.TextBox();
            this.TBModelCode = new System.Windows.Forms.TextBox();
            this.BtnEditSaveConfig = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.BtnCancel = new System.Windows.Forms.Button();
            this.lblConfigAck = new System.Windows.Forms.Label();
            this.CBDhcp = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblModelCode = new System.Windows.Forms.Label();
            this.TBBootloaderVer = new System.Windows.Forms.TextBox();
            this.TBFirmwareDate = new System.Windows.Forms.TextBox();
            this.TBGateway = new System.Windows.Forms.TextBox();
            this.TBIPAddressStatic = new System.Windows.Forms.TextBox();
            this.TBIPAddressEffective = new System.Windows.Forms.TextBox();
            this.TBMACAddress = new System.Windows.Forms.TextBox();
            this.TBLocation = new System.Windows.Forms.TextBox();
            this.TBSerialNumber = new System.Windows.Forms.TextBox();
            this.TBFirmwareVer = new System.Windows.Forms.TextBox();
            this.TBModelName = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.BtnReset = new System.Windows.Forms.Button();
            this.BtnIdentify = new System.Windows.Forms.Button();
            this.OfdFirmware = new System.Windows.Forms.OpenFileDialog();
            this.timerBtnLogin = new System.Windows.Forms.Timer(this.components);
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.TBSubnetMask);
            this.groupBox1.Controls.Add(this.TBModelCode);
            this.groupBox1.Controls.Add(this.BtnEditSaveConfig);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.BtnCancel);
            this.groupBox1.Controls.Add(this.lblConfigAck);
            this.groupBox1.Controls.Add(this.CBDhcp);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.lblModelCode);
            this.groupBox1.Controls.Add(this.TBBootloaderVer);
            this.groupBox1.Controls.Add(this.TBFirmwareDate);
            this.groupBox1.Controls.Add(this.TBGateway);
            this.groupBox1.Controls.Add(this.TBIPAddressStatic);
            this.groupBox1.Controls.Add(this.TBIPAddressEffective);
            this.groupBox1.Controls.Add(this.TBMACAddress);
            this.groupBox1.Controls.Add(this.TBLocation);
            this.groupBox1.Controls.Add(this.TBSerialNumber);
            this.groupBox1.Controls.Add(this.TBFirmwareVer);
            this.groupBox1.Controls.Add(this.TBModelName);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(312, 408);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Device Information";
            // 
            // TBSubnetMask
            // 
            this.TBSubnetMask.BackColor = System.Drawing.Color.Silver;
            this.TBSubnetMask.Location = new System.Drawing.Point(104, 289);
            this.TBSubnetMask.Name = "TBSubnetMask";
            this.TBSubnetMask.Size = new System.Drawing.Size(202, 23);
            this.TBSubnetMask.TabIndex = 10;
            this.TBSubnetMask.TextChanged += new System.EventHandler(this.TBsConfig_TextChanged);
            // 
            // TBModelCode
            // 
            this.TBModelCode.BackColor = System.Drawing.Color.Silver;
            this.TBModelCode.Location = new System.Drawing.Point(104, 19);
            this.TBModelCode.Name = "TBModelCode";
            this.TBModelCode.Size = new System.Drawing.Size(202, 23);
            this.TBModelCode.TabIndex = 0;
            // 
            // BtnEditSaveConfig
            // 
            this.BtnEditSaveConfig.Enabled = false;
            this.BtnEditSaveConfig.Location = new System.Drawing.Point(98, 378);
            this.BtnEditSaveConfig.Name = "BtnEditSaveConfig";
            this.BtnEditSaveConfig.Size = new System.Drawing.Size(64, 23);
            this.BtnEditSaveConfig.TabIndex = 13;
            this.BtnEditSaveConfig.Text = "Edit";
            this.BtnEditSaveConfig.UseVisualStyleBackColor = true;
            this.BtnEditSaveConfig.Click += new System.EventHandler(this.BtnSaveConfig_Click);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(6, 127);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(87, 15);
            this.label11.TabIndex = 48;
            this.label11.Text = "Bootloader Ver.";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(6, 100);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(83, 15);
            this.label10.TabIndex = 48;
            this.label10.Text = "Firmware Date";
            // 
            // BtnCancel
            // 
            this.BtnCancel.Location = new System.Drawing.Point(174, 378);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size(64, 23);
            this.BtnCancel.TabIndex = 14;
            this.BtnCancel.Text = "Cancel";
            this.BtnCancel.UseVisualStyleBackColor = true;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // lblConfigAck
            // 
            this.lblConfigAck.AutoSize = true;
            this.lblConfigAck.Location = new System.Drawing.Point(174, 353);
            this.lblConfigAck.Name = "lblConfigAck";
            this.lblConfigAck.Size = new System.Drawing.Size(108, 15);
            this.lblConfigAck.TabIndex = 46;
            this.lblConfigAck.Text = "Saved Successfully!";
            // 
            // CBDhcp
            // 
            this.CBDhcp.AutoSize = true;
            this.CBDhcp.Enabled = false;
            this.CBDhcp.Location = new System.Drawing.Point(104, 353);
            this.CBDhcp.Name = "CBDhcp";
            this.CBDhcp.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CBDhcp.Size = new System.Drawing.Size(58, 19);
            this.CBDhcp.TabIndex = 12;
            this.CBDhcp.Text = "DHCP";
            this.CBDhcp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.CBDhcp.UseVisualStyleBackColor = true;
            this.CBDhcp.Visible = false;
            this.CBDhcp.CheckedChanged += new System.EventHandler(this.cbDhcp_CheckedChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 316);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(52, 15);
            this.label9.TabIndex = 41;
            this.label9.Text = "Gateway";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 289);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(75, 15);
            this.label8.TabIndex = 39;
            this.label8.Text = "Subnet Mask";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 262);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(94, 15);
            this.label7.TabIndex = 37;
            this.label7.Text = "Static IP Address";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 235);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(62, 15);
            this.label6.TabIndex = 35;
            this.label6.Text = "IP Address";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 208);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(79, 15);
            this.label5.TabIndex = 33;
            this.label5.Text = "MAC Address";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 181);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 15);
            this.label4.TabIndex = 31;
            this.label4.Text = "Location";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 154);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(82, 15);
            this.label3.TabIndex = 29;
            this.label3.Text = "Serial Number";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 73);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(78, 15);
            this.label2.TabIndex = 27;
            this.label2.Text = "Firmware Ver.";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 46);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(76, 15);
            this.label1.TabIndex = 25;
            this.label1.Text = "Model Name";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblModelCode
            // 
            this.lblModelCode.AutoSize = true;
            this.lblModelCode.Location = new System.Drawing.Point(6, 19);
            this.lblModelCode.Name = "lblModelCode";
            this.lblModelCode.Size = new System.Drawing.Size(72, 15);
            this.lblModelCode.TabIndex = 23;
            this.lblModelCode.Text = "Model Code";
            this.lblModelCode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TBBootloaderVer
            // 
            this.TBBootloaderVer.BackColor = System.Drawing.Color.Silver;
            this.TBBootloaderVer.Location = new System.Drawing.Point(104, 127);
            this.TBBootloaderVer.Name = "TBBootloaderVer";
            this.TBBootloaderVer.Size = new System.Drawing.Size(202, 23);
            this.TBBootloaderVer.TabIndex = 4;
            // 
            // TBFirmwareDate
            // 
            this.TBFirmwareDate.BackColor = System.Drawing.Color.Silver;
            this.TBFirmwareDate.Location = new System.Drawing.Point(104, 100);
            this.TBFirmwareDate.Name = "TBFirmwareDate";
            this.TBFirmwareDate.Size = new System.Drawing.Size(202, 23);
            this.TBFirmwareDate.TabIndex = 3;
            // 
            // TBGateway
            // 
            this.TBGateway.BackColor = System.Drawing.Color.Silver;
            this.TBGateway.Location = new System.Drawing.Point(104, 316);
            this.TBGateway.Name = "TBGateway";
            this.TBGateway.Size = new System.Drawing.Size(202, 23);
            this.TBGateway.TabIndex = 11;
            this.TBGateway.TextChanged += new System.EventHandler(this.TBsConfig_TextChanged);
            // 
            // TBIPAddressStatic
            // 
            this.TBIPAddressStatic.BackColor = System.Drawing.Color.Silver;
            this.TBIPAddressStatic.Location = new System.Drawing.Point(104, 262);
            this.TBIPAddressStatic.Name = "TBIPAddressStatic";
            this.TBIPAddressStatic.Size = new System.Drawing.Size(202, 23);
            this.TBIPAddressStatic.TabIndex = 9;
            this.TBIPAddressStatic.TextChanged += new System.EventHandler(this.TBsConfig_TextChanged);
            // 
            // TBIPAddressEffective
            // 
            this.TBIPAddressEffective.BackColor = System.Drawing.Color.Silver;
            this.TBIPAddressEffective.Location = new System.Drawing.Point(104, 235);
            this.TBIPAddressEffective.Name = "TBIPAddressEffective";
            this.TBIPAddressEffective.Size = new System.Drawing.Size(202, 23);
            this.TBIPAddressEffective.TabIndex = 8;
            // 
            // TBMACAddress
            // 
            this.TBMACAddress.BackColor = System.Drawing.Color.Silver;
            this.TBMACAddress.Location = new System.Drawing.Point(104, 208);
            this.TBMACAddress.Name = "TBMACAddress";
            this.TBMACAddress.Size = new System.Drawing.Size(202, 23);
            this.TBMACAddress.TabIndex = 7;
            // 
            // TBLocation
            // 
            this.TBLocation.BackColor = System.Drawing.Color.Silver;
            this.TBLocation.Location = new System.Drawing.Point(104, 181);
            this.TBLocation.MaxLength = 126;
            this.TBLocation.Name = "TBLocation";
            this.TBLocation.Size = new System.Drawing.Size(202, 23);
            this.TBLocation.TabIndex = 6;
            // 
            // TBSerialNumber
            // 
            this.TBSerialNumber.BackColor = System.Drawing.Color.Silver;
            this.TBSerialNumber.Location = new System.Drawing.Point(104, 154);
            this.TBSerialNumber.Name = "TBSerialNumber";
            this.TBSerialNumber.Size = new System.Drawing.Size(202, 23);
            this.TBSerialNumber.TabIndex = 5;
            // 
            // TBFirmwareVer
            // 
            this.TBFirmwareVer.BackColor = System.Drawing.Color.Silver;
            this.TBFirmwareVer.Location = new System.Drawing.Point(104, 73);
            this.TBFirmwareVer.Name = "TBFirmwareVer";
            this.TBFirmwareVer.Size = new System.Drawing.Size(202, 23);
            this.TBFirmwareVer.TabIndex = 2;
            // 
            // TBModelName
            // 
            this.TBModelName.BackColor = System.Drawing.Color.Silver;
            this.TBModelName.Location = new System.Drawing.Point(104, 46);
            this.TBModelName.Name = "TBModelName";
            this.TBModelName.Size = new System.Drawing.Size(202, 23);
            this.TBModelName.TabIndex = 1;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.BtnReset);
            this.groupBox2.Controls.Add(this.BtnIdentify);
            this.groupBox2.Location = new System.Drawing.Point(12, 426);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(312, 59);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Tools";
            // 
            // BtnReset
            // 
            this.BtnReset.Enabled = false;
            this.BtnReset.Location = new System.Drawing.Point(159, 22);
            this.BtnReset.Name = "BtnReset";
            this.BtnReset.Size = new System.Drawing.Size(145, 23);
            this.BtnReset.TabIndex = 1;
            this.BtnReset.Text = "Restart Device";
            this.BtnReset.UseVisualStyleBackColor = true;
            this.BtnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // BtnIdentify
            // 
            this.BtnIdentify.Location = new System.Drawing.Point(8, 22);
            this.BtnIdentify.Name = "BtnIdentify";
            this.BtnIdentify.Size = new System.Drawing.Size(145, 23);
            this.BtnIdentify.TabIndex = 0;
            this.BtnIdentify.Text = "Identify";
            this.BtnIdentify.UseVisualStyleBackColor = true;
            this.BtnIdentify.Click += new System.EventHandler(this.BtnIdentify_Click);
            // 
            // OfdFirmware
            // 
            this.OfdFirmware.Filter = "Firmware |*.bin";
            // 
            // formDiscoverDevice
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(336, 497);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "formDiscoverDevice";
            this.Text = "Device";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.formDevice_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.formDevice_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox TBGateway;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox TBSubnetMask;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox TBIPAddressStatic;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox TBIPAddressEffective;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox TBMACAddress;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox TBLocation;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox TBSerialNumber;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox TBFirmwareVer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox TBModelName;
        private System.Windows.Forms.Label lblModelCode;
        private System.Windows.Forms.TextBox TBModelCode;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button BtnIdentify;
        private System.Windows.Forms.Button BtnEditSaveConfig;
        private System.Windows.Forms.Button BtnReset;
        private System.Windows.Forms.CheckBox CBDhcp;
        private System.Windows.Forms.OpenFileDialog OfdFirmware;
        private System.Windows.Forms.Label lblConfigAck;
        private System.Windows.Forms.Button BtnCancel;
        private System.Windows.Forms.TextBox TBFirmwareDate;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Timer timerBtnLogin;
        private System.Windows.Forms.TextBox TBBootloaderVer;
        private System.Windows.Forms.Label label11;
    }
}
