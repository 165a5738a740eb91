/*
 * Shows one discovered device's details and lets the user identify it, restart it, or edit its
 * static IP address, subnet mask, gateway and DHCP bit. SetDevice fills the fields; the Edit/Save
 * button toggles edit mode and, on save, writes the fields into the shared device record and sends
 * it. With discoverV3, restart and save need a session: if none is open, Login is started,
 * loginAction records the pending step, and the session login handler replays that click once the
 * device reports LOGGED_IN. The config acknowledgement reports the result and closes the form, and
 * closing ends any open session.
 */
using MELDAREL;
using System;
using System.Drawing;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RalreNor
{
    public partial class formDiscoverDevice : Form
    {
        /// <summary>
        /// The record shown and edited; the save path writes the new network values into it before
        /// sending it.
        /// </summary>
        public MELDAREL_Device_t device;
        private MELDAREL_Device_Timed deviceTimed;
        /// <summary>
        /// True once a config field or the DHCP box has changed after loading; it drives the "*" in
        /// the title and the prompt on close.
        /// </summary>
        bool changesToSave;
        /// <summary>
        /// Mirrors whether this form is subscribed to SessionLoginEvent; Subscribe is the only
        /// place it changes.
        /// </summary>
        bool logged_in;
        /// <summary>
        /// Kept false while SetDevice fills the fields, so the TextChanged handlers do not count
        /// loading as an edit.
        /// </summary>
        bool deviceInitialized = false;
        bool editMode = false;
        MELDAREL_Discover discover;
        /// <summary>
        /// Selects the protocol path: true uses the session-based discover object, false uses the
        /// MeldarelDiscV1 calls.
        /// </summary>
        bool discoverV3 = true;
        /// <summary>
        /// Set when the device had the broadcast-reject flag at login; passed to EndSession when
        /// the form closes.
        /// </summary>
        bool broadcastReject;
        MELDAREL.Tools.MELDAREL_Discover MeldarelDiscV1;
        /// <summary>
        /// Step to replay after login succeeds: "Reset", "Config", or the string "null" for none.
        /// </summary>
        string loginAction = "null";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="backColor"></param>
        public formDiscoverDevice(Color backColor, ref MELDAREL_Discover discover, bool discoverV3, ref MELDAREL.Tools.MELDAREL_Discover MeldarelDiscV1)
        {
            InitializeComponent();

            this.discover = discover;
            this.discoverV3 = discoverV3;
            this.MeldarelDiscV1 = MeldarelDiscV1;
            device = new MELDAREL_Device_t();
            deviceTimed = new MELDAREL_Device_Timed();
            logged_in = false;
            // Subscribed here and removed in FormClosing, so the discover object stops calling
            // into a closed form.
            discover.ConfigAckEvent += Discover_ConfigAckEvent;
            // Restart is offered only on the V3 path, because only that path has a session and a
            // reset command.
            Program.SafeInvoke(this, delegate () { BtnEditSaveConfig.Enabled = true; BtnReset.Enabled = discoverV3; });
            EnableEditMode(false);
            lblConfigAck.Text = "";
            BackColor = backColor;
            TBModelCode.BackColor = backColor;
            TBModelName.BackColor = backColor;
            TBFirmwareVer.BackColor = backColor;
            TBFirmwareDate.BackColor = backColor;
            TBBootloaderVer.BackColor = backColor;
            TBSerialNumber.BackColor = backColor;
            TBLocation.BackColor = backColor;
            TBMACAddress.BackColor = backColor;
            TBIPAddressEffective.BackColor = backColor;
            TBIPAddressStatic.BackColor = backColor;
            TBSubnetMask.BackColor = backColor;
            TBGateway.BackColor = backColor;
        }

        /// <summary>
        /// Call again to refresh the same dialog; the editable network fields are left alone while
        /// editing, so the user's unsaved input is kept.
        /// </summary>
        public void SetDevice(MELDAREL_Device_Timed device)
        {
            deviceInitialized = false;
            this.device = device;
            deviceTimed = device;

            // For a defined enum value, the enum name minus its "_DEVICE_TYPE_" prefix is shown,
            // e.g. a value named _DEVICE_TYPE_X displays as "X".
            if (Enum.IsDefined(typeof(MELDAREL_Device_Types), device.ModelCode))
                TBModelCode.Text = device.ModelCode.ToString().Remove(0, "_DEVICE_TYPE_".Length);
            else
                TBModelCode.Text = "Unknown";
            TBModelCode.BorderStyle = BorderStyle.None;
            TBModelCode.ReadOnly = true;

            TBModelName.Text = device.ModelText;
            TBModelName.BorderStyle = BorderStyle.None;
            TBModelName.ReadOnly = true;

            TBLocation.Text = device.Location;
            TBLocation.BorderStyle = BorderStyle.None;
            TBLocation.ReadOnly = true;

            TBFirmwareVer.Text = device.FirmwareVersion;
            TBFirmwareVer.BorderStyle = BorderStyle.None;
            TBFirmwareVer.ReadOnly = true;

            TBFirmwareDate.Text = device.FirmwareDateAndTime;
            TBFirmwareDate.BorderStyle = BorderStyle.None;
            TBFirmwareDate.ReadOnly = true;

            TBBootloaderVer.Text = device.bootloaderVersion;
            TBBootloaderVer.BorderStyle = BorderStyle.None;
            TBBootloaderVer.ReadOnly = true;

            TBIPAddressEffective.Text = device.IPAddressEffective.ToString();
            TBIPAddressEffective.BorderStyle = BorderStyle.None;
            TBIPAddressEffective.ReadOnly = true;

            TBMACAddress.Text = device.MACAddress.ToString();
            TBMACAddress.BorderStyle = BorderStyle.None;
            TBMACAddress.ReadOnly = true;

            TBSerialNumber.Text = device.SerialNumber.ToString();
            TBSerialNumber.BorderStyle = BorderStyle.None;
            TBSerialNumber.ReadOnly = true;

            // Outside edit mode the network fields are reloaded from the device; a null mask or
            // gateway is shown as a single space.
            if (editMode == false)
            {
                TBIPAddressStatic.Text = device.IPAddressStatic.ToString();
                TBSubnetMask.Text = device.SubnetMask == null ? " " : device.SubnetMask.ToString();
                TBGateway.Text = device.Gateway == null ? " " : device.Gateway.ToString();
                CBDhcp.Enabled = false;
                // Bit 0x01 of NetworkFlags drives the DHCP box.
                CBDhcp.Checked = (device.NetworkFlags & 0x01) != 0;
            }

            deviceInitialized = true;
        }

        /// <summary>
        /// Answering No cancels the close and brings the form back to the front; otherwise any
        /// session is ended before the ack handler is removed.
        /// </summary>
        private void formDevice_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (changesToSave)
            {
                if (MessageBox.Show("You got changes to save, close?", "Device", MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    e.Cancel = true;
                    Activate();
                    return;
                }
            }
            if (logged_in)
            {
                Subscribe(false, discover);
                discover.EndSession(broadcastReject);
            }
            discover.ConfigAckEvent -= Discover_ConfigAckEvent;
        }

        /// <summary>
        /// The form has KeyPreview set, so Escape closes it even while a text box has focus.
        /// </summary>
        private void formDevice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Switches the three network text boxes between editable (white, bordered, tab stop) and
        /// read-only in the form's colour. It always clears changesToSave and resets the title to
        /// "Device", which drops any "*" marker.
        /// </summary>
        private void EnableEditMode(bool enable)
        {
            BorderStyle borderStyle = BorderStyle.FixedSingle;

            if (enable == true)
                borderStyle = BorderStyle.FixedSingle;
            else
                borderStyle = BorderStyle.None;

            Program.SafeInvoke(this, delegate () {

                TBIPAddressStatic.BackColor = (enable ? Color.White : BackColor);
                TBSubnetMask.BackColor = (enable ? Color.White : BackColor);
                TBGateway.BackColor = (enable ? Color.White : BackColor);
                editMode = enable;
                TBIPAddressStatic.BorderStyle = borderStyle;
                TBIPAddressStatic.ReadOnly = !enable;
                TBIPAddressStatic.TabStop = enable;
                TBSubnetMask.BorderStyle = borderStyle;
                TBSubnetMask.ReadOnly = !enable;
                TBSubnetMask.TabStop = enable;
                TBGateway.BorderStyle = borderStyle;
                TBGateway.ReadOnly = !enable;
                TBGateway.TabStop = enable;
                CBDhcp.Enabled = enable;
                BtnCancel.Enabled = enable;
                changesToSave = false;
                Text = "Device";
                if (enable == true)
                {
                    BtnEditSaveConfig.Text = "Save";
                    lblConfigAck.Text = "";
                }
                else
                    BtnEditSaveConfig.Text = "Edit";
            }
           );
        }

        /// <summary>
        /// V1 counterpart of EnableEditMode: only the static IP box becomes editable, and the
        /// Edit/Save button is enabled or disabled together with edit mode.
        /// </summary>
        private void EnableEditModeDiscoverV1(bool enable)
        {
            BorderStyle borderStyle = BorderStyle.FixedSingle;

            if (enable == true)
                borderStyle = BorderStyle.FixedSingle;
            else
                borderStyle = BorderStyle.None;

            Program.SafeInvoke(this, delegate () {

                TBIPAddressStatic.BackColor = (enable ? Color.White : Color.Silver);
                editMode = enable;
                TBIPAddressStatic.BorderStyle = borderStyle;
                TBIPAddressStatic.ReadOnly = !enable;
                TBIPAddressStatic.TabStop = enable;
                BtnEditSaveConfig.Enabled = enable;
                BtnCancel.Enabled = enable;
                changesToSave = false;
                Text = "Device";
                if (enable == true)
                {
                    BtnEditSaveConfig.Text = "Save";
                    lblConfigAck.Text = "";
                }
                else
                    BtnEditSaveConfig.Text = "Edit";
            }
           );
        }

        /// <summary>
        /// Shared by the static IP, subnet mask and gateway boxes; the changesToSave check appends
        /// "*" only on the first change.
        /// </summary>
        private void TBsConfig_TextChanged(object sender, EventArgs e)
        {
            if (deviceInitialized && !changesToSave)
            {
                changesToSave = true;
                Text = Text + "*";
            }
        }

        /// <summary>
        /// The logged_in check stops a second subscription, which would make the login handler run
        /// twice per event.
        /// </summary>
        private void Subscribe(bool enable, MELDAREL_Discover discover)
        {
            if (enable == false)
                discover.SessionLoginEvent -= MeldarelDiscoverObj_SessionLoginEvent;
            else
            {
                if (logged_in == false)
                    discover.SessionLoginEvent += MeldarelDiscoverObj_SessionLoginEvent;
            }
            logged_in = enable;
        }

        /// <summary>
        /// Runs only on the V3 path. It is async void, so callers continue as soon as it reaches
        /// its first delay or finishes sending, and the result arrives through SessionLoginEvent.
        /// Send failures are caught and shown on the label.
        /// </summary>
        public async void Login()
        {
            byte BroadcastRejectRetries = 10;

            if (device != null && discoverV3)
            {
                try
                {
                    if ((device.NetworkFlags & 0x02) == 0x02) // Check Flag for Broadcast Reject
                    {
                        broadcastReject = true;
                        // The pre-decrement from 10 gives at most 9 enable-broadcast requests 500
                        // ms apart, about 4.5 s in all; the flag is rechecked on each pass, so the
                        // loop ends early once it clears.
                        while (--BroadcastRejectRetries > 0 && ((device.NetworkFlags & 0x02) == 0x02))
                        {
                            discover.SendEnableBroadcast(device, true);
                            await Task.Delay(500);
                        }
                    }

                    // If the flag is still set after the retries, no login is sent and nothing is
                    // shown.
                    if ((device.NetworkFlags & 0x02) == 0x00) // Flag for Broadcast Reject = 0
                    {
                        discover.SendLoginReq(device);
                        Subscribe(true, discover);
                    }
                }
                catch (Exception)
                {
                    // A failed send is shown as a login error.
                    Program.SafeInvoke(this, delegate ()
                    {
                        lblConfigAck.Text = "Error (Try Again)";
                        lblConfigAck.ForeColor = Color.Red;
                    }
                    );
                }
            }
        }

        /// <summary>
        /// On success with state LOGGED_IN, the recorded click is replayed with null arguments.
        /// Because logged_in is already true, the handler takes its logged-in branch, then
        /// loginAction is reset. On any error the label shows the failure and the handler
        /// unsubscribes, which clears logged_in.
        /// </summary>
        private void MeldarelDiscoverObj_SessionLoginEvent(object sender, MELDAREL_Discover_EventArgs e)
        {
            MELDAREL_Discover discover = (MELDAREL_Discover)sender;
            MELDAREL_Discover_Protocol_Session session = discover.GetSession();

            if (e.Result == (int)MELDAREL_Discover.Error_Codes.NO_ERROR)
            {
                if (session.State == (int)MELDAREL_Discover.Session_States.LOGGED_IN)
                {
                    if (loginAction == "Reset")
                    {
                        btnReset_Click(null, null);
                        loginAction = "null";
                    }
                    else if (loginAction == "Config")
                    {
                        BtnSaveConfig_Click(null, null);
                        loginAction = "null";
                    }
                }
            }
            else
            {
                Program.SafeInvoke(this, delegate ()
                {
                    lblConfigAck.Text = "Error (Try Again)";
                    lblConfigAck.ForeColor = Color.Red;
                }
                );

                Subscribe(false, discover);
            }
        }

        /// <summary>
        /// Convert.ToBoolean on the result treats 0 as success: result 0 shows the green message,
        /// and result 3 shows "Error3" in red. The form closes in both cases.
        /// </summary>
        private void Discover_ConfigAckEvent(object sender, MELDAREL_Discover_EventArgs e)
        {
            if (Convert.ToBoolean(e.Result) == false)
            {
                Program.SafeInvoke(this, delegate () {
                    lblConfigAck.Text = "Saved Successfully!";
                    lblConfigAck.ForeColor = Color.Green;
                }
                 );
                {
                    MessageBox.Show("The device configuration has been successfully loaded.", "Configuration", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                Program.SafeInvoke(this, delegate () {
                    lblConfigAck.Text = "Error" + e.Result.ToString();
                    lblConfigAck.ForeColor = Color.Red;
                }
                 );

                MessageBox.Show("Failed to load the device configuration.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Program.SafeInvoke(this, delegate () {
                Close();
            }
             );
        }

        /// <summary>
        /// Checks the three fields in order and stops at the first one that is not an IP address. A
        /// field holding the single-space placeholder fails. IPAddress.TryParse also accepts short
        /// forms, so "5" passes as 0.0.0.5.
        /// </summary>
        private bool ValidateInnerNetworkConfig()
        {
            bool rtn = true;

            //see if TBIPAddress.Text is valid IP
            if (IPAddress.TryParse(TBIPAddressStatic.Text, out _) == false)
                rtn = false;
            //see if TBSubnetMask.Text is valid IP

            else if (IPAddress.TryParse(TBSubnetMask.Text, out _) == false)
                rtn = false;
            //see if TBGateway.Text is valid IP
            else if (IPAddress.TryParse(TBGateway.Text, out _) == false)
                rtn = false;

            return rtn;
        }

        /// <summary>
        /// The V3 path casts Owner to formDiscover, so the form must be shown with such an owner.
        /// The V1 path identifies the device by its current IP address string.
        /// </summary>
        private void BtnIdentify_Click(object sender, EventArgs e)
        {
            if (device != null)
            {
                if (discoverV3)
                {
                    var parent = (formDiscover)this.Owner;
                    parent.MeldarelDiscoverObj.SendIdentify(device);
                }
                else
                {
                    MeldarelDiscV1.Identify(device.IPAddressEffective.ToString(), false);
                }
            }
        }

        /// <summary>
        /// When logged in, the reset is sent and the form closes, which ends the session through
        /// FormClosing. Otherwise the user confirms, a login starts, and "Reset" is recorded so
        /// this method runs again after login.
        /// </summary>
        private void btnReset_Click(object sender, EventArgs e)
        {
            if (logged_in)
            {
                discover.SendSoftwareReset();
                Program.SafeInvoke(this, delegate () {
                    Close();
                }
                 );
            }
            else
            {
                if (MessageBox.Show("This will end the connection with the device. Continue?", "Device", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    Login();
                    loginAction = "Reset";
                }
            }
        }

        /// <summary>
        /// The button works in two steps: the first click enters edit mode and the second saves.
        /// The handler is public and also replayed by the login handler with null arguments.
        /// </summary>
        public void BtnSaveConfig_Click(object sender, EventArgs e)
        {
            if (editMode == false)
            {
                if (discoverV3)
                    EnableEditMode(true);
                else
                    EnableEditModeDiscoverV1(true);
            }
            else
            {
                if (discoverV3)
                {
                    if (ValidateInnerNetworkConfig())
                    {
                        if (logged_in)
                        {
                            // Without changes, edit mode is simply left and nothing is sent.
                            if (changesToSave)
                            {
                                changesToSave = false;
                                device.IPAddressStatic = IPAddress.Parse(TBIPAddressStatic.Text);
                                device.SubnetMask = IPAddress.Parse(TBSubnetMask.Text);
                                device.Gateway = IPAddress.Parse(TBGateway.Text);
                                // Bit 0x01 of NetworkFlags follows the DHCP box and the other bits
                                // are kept: flags 0x03 with the box unchecked become 0x02.
                                if (CBDhcp.Checked == true)
                                    device.NetworkFlags |= 0x01;
                                else
                                    device.NetworkFlags &= ~(uint)0x01;
                                discover.SendConfig(device);
                            }
                            EnableEditMode(false);
                        }
                        else
                        {
                            // Edit mode stays on, so the replay after login comes back to this
                            // branch and saves the same field values.
                            Login();
                            loginAction = "Config";
                        }
                    }
                    else
                    {
                        MessageBox.Show("Invalid Network Configuration");
                    }
                }
                else
                {
                    // V1 changes the address by old and new static IP strings; the subnet mask,
                    // gateway and DHCP bit are not sent on this path.
                    MeldarelDiscV1.SetIP(device.IPAddressStatic.ToString(), TBIPAddressStatic.Text, false);
                    EnableEditMode(false);
                    Close();
                }
            }
        }

        /// <summary>
        /// Restoring the text fires the TextChanged handlers, which may set changesToSave and add
        /// "*"; EnableEditMode(false) runs last to clear both.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            if (editMode == true)
            {
                TBIPAddressStatic.Text = device.IPAddressStatic.ToString();
                TBSubnetMask.Text = device.SubnetMask == null ? " " : device.SubnetMask.ToString();
                TBGateway.Text = device.Gateway == null ? " " : device.Gateway.ToString();
                CBDhcp.Enabled = false;
                CBDhcp.Checked = (device.NetworkFlags & 0x01) != 0;
                EnableEditMode(false);
            }
        }

        /// <summary>
        /// Marks the form dirty the same way as TBsConfig_TextChanged, so a DHCP change alone
        /// counts as a change to save.
        /// </summary>
        private void cbDhcp_CheckedChanged(object sender, EventArgs e)
        {
            if (deviceInitialized && !changesToSave)
            {
                changesToSave = true;
                Text = Text + "*";
            }
        }
    }
}
