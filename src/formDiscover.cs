/*
 * Discovers devices on the chosen network interface and lists them in a grid where the user can
 * identify, configure or connect to one. Two discovery objects share one device list: the newer
 * one owns the list, which is bound to the grid, and replies gathered by the older broadcast one
 * are merged into it by MAC address. The send timer issues requests, while list changes only raise
 * a flag that the refresh timer turns into a rebind at most once a second, restoring selection and
 * scroll and colouring rows by state. Choosing Connect, or pressing Enter, stores the device
 * address for DirectConnectIp and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;

namespace RalreNor
{
    public partial class formDiscover : System.Windows.Forms.Form
    {
        /// <summary>
        /// UnsetSortArrow removes exactly two characters, so each arrow marker must stay a space
        /// plus one symbol.
        /// </summary>
        private const string ascArrow = " ▲";
        private const string descArrow = " ▼";
        /// <summary>
        /// Command text sent through the older discovery object on each send phase of
        /// UseDiscoverV1.
        /// </summary>
        private const string DISCOVER_V1_BROADCAST = "MELDAREL DISC";

        /// <summary>
        /// Owns the device list the grid is bound to; it is passed by ref to the device dialog, so
        /// rebuilding it is seen there too.
        /// </summary>
        public MELDAREL_Discover MeldarelDiscoverObj;
        private MELDAREL.Tools.MELDAREL_Discover MeldarelDiscV1;
        /// <summary>
        /// Set by RefreshDGV and the option handlers; only the refresh timer turns it into a rebind
        /// and clears it.
        /// </summary>
        private bool resetBindings = false;
        /// <summary>
        /// Non-null only while the device dialog is open, so the refresh timer can push updated
        /// data into it.
        /// </summary>
        public formDiscoverDevice selectedDeviceForm = null;
        private bool ascending = true;
        /// <summary>
        /// Flips on each UseDiscoverV1 call: false means the next call sends, true means it
        /// collects replies.
        /// </summary>
        private bool isReceivingDiscoverV1 = false;
        /// <summary>
        /// Scroll row saved by the first PreserveScrollPosition call and restored by the second.
        /// </summary>
        private int posScroll = 0;
        private bool restoreScrollPosition = false;
        /// <summary>
        /// -1 means no column has been sorted yet, so there is no arrow to remove from an earlier
        /// header.
        /// </summary>
        private int lastColumnOrderIndex = -1;
        private bool independentAppMode = true;

        private string connectIP = "0.0.0.0";
        /// <summary>
        /// MinValue makes the first pending rebind apply at once, since more than 1000 ms have
        /// passed.
        /// </summary>
        private DateTime lastResetBinding = DateTime.MinValue;

        public formDiscover(Color backColor, bool independentApp = true)
        {
            // Controls must exist before the interface list and discovery objects are built from
            // them.
            InitializeComponent();
            // The MELDAREL_UNICAST_ADDRESS setting can point the unicast box's first address elsewhere.
            TBUnicastRequest.Text = Environment.GetEnvironmentVariable("MELDAREL_UNICAST_ADDRESS") ?? TBUnicastRequest.Text;
            // Must run before BuildDiscoverObject, which reads the selected interface; selecting
            // index 0 already raises the change handler and builds one pair, which the next call
            // disposes and replaces.
            PopulateNetworkInterfaces();
            BuildDiscoverObject();

            //Depending on what is being run, Set some properties
            if (independentApp)
            {
                // Standalone use has no connect target, so Config Device becomes the bold default
                // action that double-click also runs.
                toolStripMenuItemConnect.Visible = false;
                toolStripMenuItemConfigDevice.Font = new System.Drawing.Font(toolStripMenuItemIdentify.Font, FontStyle.Bold); //Open form
                btnConnect.Visible = false;
                // Moves the two remaining buttons up into the space left by the hidden Connect
                // button.
                btnIdentify.Location = new System.Drawing.Point(btnIdentify.Location.X, btnIdentify.Location.Y - 17);
                btnConfigDevice.Location = new System.Drawing.Point(btnConfigDevice.Location.X, btnConfigDevice.Location.Y - 12);
            }
            else
            {
                // Embedded use shows Connect and marks it bold as the double-click action.
                btnConnect.Visible = true;
                toolStripMenuItemConnect.Font = new System.Drawing.Font(toolStripMenuItemConnect.Font, FontStyle.Bold); //Connect
            }
            
            // Column indexes exist only after BuildDiscoverObject bound the list, so this must
            // follow it.
            CustomizeDataGridView(ref DGVDeviceList);
            // Mono rebuilds the bound columns when the window is first shown, so they are
            // customised again then.
            Shown += (s, e) => CustomizeDataGridView(ref DGVDeviceList);
            // Mono shows no row template menu, so the grid carries it; its items act only over a row.
            DGVDeviceList.ContextMenuStrip = CmsDevice;
            // Already checked in the designer, so no CheckedChanged is raised; the next lines set
            // the state that handler would.
            CBAutoDiscover.Checked = true;
            // The designer interval of 1 ms makes the first request go out almost at once.
            TimerSendRequest.Enabled = true;
            BtnDiscover.Enabled = false;
            // Multicast/Broadcast is the default radio choice, so the unicast address box starts
            // disabled.
            TBUnicastRequest.Enabled = false;
            this.independentAppMode = independentApp;
            
            if (!independentApp)
            {
                // Embedded use takes the host's colour for the form and grid background.
                this.BackColor = backColor;
                DGVDeviceList.GridColor = backColor;
                DGVDeviceList.BackgroundColor = backColor;
            }
        }

        /// <summary>
        /// Disposes any previous pair and creates both discovery objects for the interface name
        /// currently selected, then rebinds the grid to the new list.
        /// </summary>
        private void BuildDiscoverObject()
        {
            if (MeldarelDiscoverObj != null)
            {
                MeldarelDiscoverObj.Dispose();
            }

            // Passes the interface name plus the current unicast-request and unicast-response
            // choices, so toggles made before a rebuild carry over.
            MeldarelDiscoverObj = new MELDAREL_Discover(comboNetInterfaces.Items[comboNetInterfaces.SelectedIndex].ToString(), rbUnicast.Checked, CBRequestUnicastResponse.Checked);

            if (MeldarelDiscV1 != null)
            {
                MeldarelDiscV1.Dispose();
            }

            MeldarelDiscV1 = new MELDAREL.Tools.MELDAREL_Discover(comboNetInterfaces.Items[comboNetInterfaces.SelectedIndex].ToString(), 60000, 60000);

            // The binding source wraps the discovery object's own list, so changes to it appear
            // after a ResetBindings.
            bindingDevices.DataSource = MeldarelDiscoverObj.GetDeviceList();
            DGVDeviceList.DataSource = bindingDevices;
            // List changes only set the rebind flag; the grid is updated later on the refresh
            // timer.
            MeldarelDiscoverObj.DeviceListChangedEvent += RefreshDGV;
            // Double buffering cuts flicker from the frequent rebinds.
            EnableDoubleBuffered(DGVDeviceList);
        }

        private void formDiscover_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Both discovery objects are disposed here and in BuildDiscoverObject.
            MeldarelDiscoverObj.Dispose();
            MeldarelDiscV1.Dispose();
        }

        public string DirectConnectIp()
        {
            return connectIP;
        }

        /// <summary>
        /// Unicast mode sends only to a parsable address, so text shown in red sends nothing;
        /// otherwise the newer multicast request and the older broadcast run as their boxes are
        /// checked.
        /// </summary>
        private void TimerSendRequest_Tick(object sender, EventArgs e)
        {
            if (rbUnicast.Checked)
            {
                if (IPAddress.TryParse(TBUnicastRequest.Text, out IPAddress destIP))
                {
                    MeldarelDiscoverObj.SendRequest(destIP);
                }
            }
            else
            {
                if (CBDiscoverV3.Checked)
                {
                    MeldarelDiscoverObj.SendRequest();
                }
                if (CBDiscoverV1.Checked)
                {
                    UseDiscoverV1();
                }
            }

            // After the quick first tick the timer settles to 500 ms; with the older method on, a
            // send and collect pair therefore spans about one second.
            if (TimerSendRequest.Interval != 500)
                TimerSendRequest.Interval = 500;
        }

        /// <summary>
        /// Runs at the default 100 ms interval; most ticks only recolour rows, and rebinding waits
        /// until the flag is set and a second has passed since the last one.
        /// </summary>
        private void TimerRefreshDeviceList_Tick(object sender, EventArgs e)
        {
            MELDAREL_Device_Timed device = null, iterator = null;
            int index = -1;
            if (resetBindings)
            {
                if (DGVDeviceList.SelectedRows.Count > 0) {
                    try
                    {
                      // The selected device is captured before the rebind so the same object can
                      // be reselected afterwards.
                      device = (MELDAREL_Device_Timed)DGVDeviceList.SelectedRows[0].DataBoundItem;
                    } catch (Exception) { };
                }

                // Measured before lastResetBinding is updated; the same value later decides
                // whether the flag may be cleared.
                var d = DateTime.Now - lastResetBinding;
                //Apply a reset 1000ms
                if (d.TotalMilliseconds >= 1000)
                {
                    lastResetBinding = DateTime.Now;
                    // First call saves the scroll row, second call restores it after the rebind.
                    PreserveScrollPosition();
                    bindingDevices.ResetBindings(false);
                    PreserveScrollPosition();
                }

                if (device != null)
                {
                    // Finds the saved object's new position; -1 (for example after Clear) leaves
                    // nothing selected.
                    index = MeldarelDiscoverObj.GetDeviceList().IndexOf(device);
                    if (index >= 0)
                    {
                        DGVDeviceList.Rows[index].Selected = true;
                        if (selectedDeviceForm != null)
                        {
                            // Keeps an open device dialog showing the latest data for the same
                            // device.
                            selectedDeviceForm.SetDevice(device);
                        }
                    }
                }
                else if (DGVDeviceList.SelectedRows.Count > 0)
                    DGVDeviceList.SelectedRows[0].Selected = false;

                foreach (DataGridViewRow row in DGVDeviceList.Rows)
                {
                    try
                    {
                      // Rows flagged FindMe after an identify request are painted yellow, others
                      // get normal colours back.
                      iterator = (MELDAREL_Device_Timed)row.DataBoundItem;
                    }catch { };
                    if (iterator.FindMe)
                    {
                        //Color row
                        row.DefaultCellStyle.BackColor = Color.Yellow;
                        row.DefaultCellStyle.SelectionBackColor = Color.Yellow;
                    }
                    else
                    {
                        //Remove row color
                        row.DefaultCellStyle.BackColor = SystemColors.Window;
                        row.DefaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                    }
                }

                //Clear 'resetBindings' once the reset is applied, if Discover V1 is not being used
                if (!CBDiscoverV1.Checked && d.TotalMilliseconds >= 1000)
                {
                    // With the older method on, the flag is left set so the colouring block below
                    // runs and clears it instead.
                    resetBindings = false;
                }
            }

            //Coloured in items that are no longer being received and make them stand out.
            if (TimerSendRequest.Enabled)
            {
                //timer is enabled
                foreach (DataGridViewRow row in DGVDeviceList.Rows)
                {
                    try
                    {
                        iterator = (MELDAREL_Device_Timed)row.DataBoundItem;
                    } 
                    catch
                    { 
                    }

                    // Year 1 means the default DateTime, a device never stamped, which is not
                    // coloured.
                    if (iterator.lastSeenData.Year > 1)
                    {
                        var diff = (DateTime.Now - iterator.lastSeenData);
                        // Example: last seen at 12:00:00, checked at 12:00:06 gives 6 s, so the
                        // row turns red.
                        if (diff.TotalSeconds > 5)
                        {
                            //device is lost in discover server
                            row.DefaultCellStyle.ForeColor = Color.Red;
                            row.DefaultCellStyle.SelectionForeColor = Color.Red;
                            // Background is reset as well, so a yellow identify row turns plain
                            // once it is stale.
                            row.DefaultCellStyle.BackColor = SystemColors.Window; //To accomodate Yellow Identify
                        }
                        else
                        {
                            // Blue rows keep their colour so entries from the older method stay
                            // marked.
                            if (row.DefaultCellStyle.ForeColor != Color.Blue)
                            {
                                //If device is found with V1, dont change the color back to black
                                row.DefaultCellStyle.ForeColor = SystemColors.WindowText;
                                row.DefaultCellStyle.SelectionForeColor = SystemColors.WindowText;
                            }
                        }

                    }
                }
            }

            // Only runs while the older method is on and a change is pending; its entries get blue
            // text unless already red.
            if (resetBindings && CBDiscoverV1.Checked)
            {
                foreach (DataGridViewRow row in DGVDeviceList.Rows)
                {
                    try
                    {
                        iterator = (MELDAREL_Device_Timed)row.DataBoundItem;
                    }
                    catch { };
                    // A null bootloaderVersion marks an entry made by convertFormatDiscoverV1.
                    if (iterator.bootloaderVersion == null) 
                    { 
                        //found using discover V1
                        if(row.DefaultCellStyle.ForeColor != Color.Red)
                        {
                            row.DefaultCellStyle.ForeColor = Color.Blue;
                            row.DefaultCellStyle.SelectionForeColor = Color.Blue;

                        }
                    }

                }
                // Cleared here whether or not the one-second throttle applied a rebind on this
                // tick.
                resetBindings = false;
            }
        }


        /// <summary>
        /// Alternates two phases: one call clears old replies and sends the broadcast command, the
        /// next reads replies and merges them into the shared list, matching by MAC address.
        /// </summary>
        private void UseDiscoverV1()
        {
            if (!isReceivingDiscoverV1)
            {
                MeldarelDiscV1.ClearDiscoverResponses();
                MeldarelDiscV1.SendCommand(DISCOVER_V1_BROADCAST, false);
            }
            else
            {
                // Null replies merge nothing, but the phase still flips.
                MELDAREL.Tools.MELDAREL_Discover.sMELDAREL_DEVICE[] devices = MeldarelDiscV1.GetFoundDevices();
                if (devices != null) {

                    // Merged under the list's lock, as discover replies change it from the pool thread.
                    lock (MeldarelDiscoverObj.GetDeviceList())
                    for (int i = 0; i < devices.Length; i++)
                    {
                        MELDAREL_Device_Timed newDevice = convertFormatDiscoverV1(devices[i]);

                        // Check if device is already in list
                        MELDAREL_Device_Timed foundDevice = MeldarelDiscoverObj.GetDeviceList().Find(x => x.MACAddress == newDevice.MACAddress);
                        // A new MAC is appended and a rebind is requested.
                        if (foundDevice == null)
                        {
                          MeldarelDiscoverObj.GetDeviceList().Add(newDevice);
                          RefreshDGV(null, EventArgs.Empty);
                        }
                        else
                        {
                            int index = MeldarelDiscoverObj.GetDeviceList().IndexOf(foundDevice);
                            // An entry from the older method is replaced in the same slot when any
                            // compared field changed, so its position holds; its timestamps are
                            // refreshed either way.
                            if (foundDevice.bootloaderVersion == null)
                            {
                                if (!SameValueAsDiscoverV1(newDevice, foundDevice))
                                {
                                    MeldarelDiscoverObj.GetDeviceList().Remove(foundDevice);
                                    MeldarelDiscoverObj.GetDeviceList().Insert(index, newDevice);
                                }
                                foundDevice.lastSeen = DateTime.Now.ToString("HH:mm:ss");
                                foundDevice.lastSeenData = DateTime.Now;
                                RefreshDGV(null, EventArgs.Empty);
                            }
                            else
                            {
                                // An entry from the newer method is left alone unless its row is
                                // stale red; the RowCount check covers a grid not yet rebound to a
                                // longer list.
                                if (index < DGVDeviceList.RowCount)
                                {
                                    if (DGVDeviceList.Rows[index].DefaultCellStyle.ForeColor == Color.Red)
                                    {
                                        //Device changed IP and which happened to take the same slot of the one that went offline
                                        MeldarelDiscoverObj.GetDeviceList().Remove(foundDevice);
                                        MeldarelDiscoverObj.GetDeviceList().Insert(index, newDevice);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Flip happens on every call, so each send is paired with the next collect.
            isReceivingDiscoverV1 = !isReceivingDiscoverV1;
        }


        /// <summary>
        /// Maps a reply from the older method to a list entry; the one address fills both effective
        /// and static fields, and bootloaderVersion is not set here.
        /// </summary>
        private MELDAREL_Device_Timed convertFormatDiscoverV1(MELDAREL.Tools.MELDAREL_Discover.sMELDAREL_DEVICE device)
        {
            MELDAREL_Device_Timed newDevice = new MELDAREL_Device_Timed();
            newDevice.ModelText = device.model;
            newDevice.SerialNumber = device.serial;
            newDevice.FirmwareVersion = device.fwVer;
            newDevice.MACAddress = device.mac.Replace(":", "-");
            // IPAddress.Parse throws FormatException for text that is not a valid address.
            newDevice.IPAddressEffective = IPAddress.Parse(device.ip);
            newDevice.IPAddressStatic = IPAddress.Parse(device.ip);
            newDevice.Location = "-";
            newDevice.lastSeen = DateTime.Now.ToString("HH:mm:ss");
            newDevice.lastSeenData = DateTime.Now;

            return newDevice;
        }


        /// <summary>
        /// True only when model, serial, firmware, MAC and both addresses all match; location and
        /// timestamps are ignored.
        /// </summary>
        public bool SameValueAsDiscoverV1(MELDAREL_Device_Timed newDevice, MELDAREL_Device_Timed foundDevice)
        {
           bool response = true;
          if (newDevice.ModelText != foundDevice.ModelText)  
            response = false;
          if (newDevice.SerialNumber != foundDevice.SerialNumber)  
            response = false;
          if (newDevice.FirmwareVersion != foundDevice.FirmwareVersion)  
            response = false;
          if (newDevice.MACAddress != foundDevice.MACAddress)  
            response = false;
          // Addresses are compared as text, so separate IPAddress objects holding the same address
          // count as equal.
          if (newDevice.IPAddressEffective.ToString() != foundDevice.IPAddressEffective.ToString())  
            response = false;
          if (newDevice.IPAddressStatic.ToString() != foundDevice.IPAddressStatic.ToString())  
            response = false;
          
          return response;
        }


        // Set the DataGridView style:
        // Font size, Column visibility, columns order, full Headers text and so on
        public void CustomizeDataGridView(ref DataGridView dgv) {

            // Columns are addressed by position, so this depends on the property order of the
            // bound device type and needs at least 12 columns.
            dgv.Columns[1].HeaderText = "FW Release Date/Time";
            dgv.Columns[1].Visible = false;
            dgv.Columns[2].HeaderText = "Model";
            dgv.Columns[3].HeaderText = "FW Version";
            dgv.Columns[4].HeaderText = "Serial No.";
            dgv.Columns[5].HeaderText = "Location";
            dgv.Columns[6].HeaderText = "MAC";
            dgv.Columns[7].HeaderText = "IP Address";
            dgv.Columns[8].Visible = false;
            dgv.Columns[9].HeaderText = "Static Submask";
            dgv.Columns[10].HeaderText = "Static Gateway";
            dgv.Columns[11].Visible = false;

            //Display index is like zero-based.
            //Number is Count - 1 can be used to set the last display index
            dgv.Columns[0].DisplayIndex = dgv.Columns.Count - 1;

            // Auto sizing is off while weights are set and turned to Fill at the end, so the
            // weights apply together.
            dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            //Set default width behavior
            dgv.Columns[1].FillWeight = 99F;
            dgv.Columns[2].FillWeight = 120F;
            dgv.Columns[3].FillWeight = 100F;
            dgv.Columns[4].FillWeight = 100F;
            dgv.Columns[5].FillWeight = 120F;
            // Weights are relative: MAC at 130 gets 1.3 times the width of FW Version at 100.
            dgv.Columns[6].FillWeight = 130F;
            dgv.Columns[7].FillWeight = 120F;
            dgv.Columns[8].FillWeight = 120F;
            dgv.Columns[9].FillWeight = 120F;
            dgv.Columns[10].FillWeight = 120F;

            foreach (DataGridViewColumn col in dgv.Columns)
            {
                // In Fill mode no column shrinks below 60 pixels; the grid scrolls sideways
                // instead.
                col.MinimumWidth = 60;
            }

            dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

        }



        //Select DGV row before opening context menu
        private void DGVDeviceList_MouseDown(object sender, MouseEventArgs e)
        {
            // Right-click selects the row under the pointer so menu actions work on it; header and
            // empty areas hit -1 and change nothing.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                DataGridView.HitTestInfo senderGrid = DGVDeviceList.HitTest(e.X, e.Y);
                if ((senderGrid.RowIndex != -1) && (senderGrid.ColumnIndex != -1))
                {
                    DGVDeviceList.ClearSelection();
                    DGVDeviceList.Rows[senderGrid.RowIndex].Selected = true;
                }
            }
        }

        /// <summary>
        /// The double-click action depends on mode: the config dialog when standalone, Connect when
        /// embedded.
        /// </summary>
        private void DGVDeviceList_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (DGVDeviceList.SelectedRows.Count > 0)
            {
                if (independentAppMode)
                    btnConfigDevice_Click(sender, e);
                else
                    btnConnect_Click(sender, e);
            }
        }
        
        //allow keyboard selection in DGV with up/down keys #117
        //in order to get it working it had to set CurrentCell as selected
        private void DGVDeviceList_KeyDown(object sender, KeyEventArgs e)
        {
            MELDAREL_Device_Timed item = null;
            var rows = DGVDeviceList.SelectedRows;
            int index = -1;
            // Enter connects to the selected row in either mode, storing its address and closing
            // the form.
            if (e.KeyData == Keys.Enter)
            {
                if (rows.Count > 0)
                {
                    item = (MELDAREL_Device_Timed)rows[0].DataBoundItem;
                    connectIP = item.IPAddressEffective.ToString();
                    this.Close();
                }
            }
            //gets up key
            else if (e.KeyData == Keys.Up)
            {
                if (rows.Count > 0)
                {
                    item = (MELDAREL_Device_Timed)rows[0].DataBoundItem;
                    // List position matches row index because the grid is bound to the list in
                    // order.
                    index = MeldarelDiscoverObj.GetDeviceList().IndexOf(item);
                }
                else
                    index = DGVDeviceList.Rows.Count;

                if (index > 0)
                {
                    if (index < DGVDeviceList.Rows.Count)
                        DGVDeviceList.Rows[index].Selected = false;
                    DGVDeviceList.Rows[index - 1].Selected = true;
                }

                e.SuppressKeyPress = true; //to take the focus off the info panel
            }
            //gets down key
            else if (e.KeyData == Keys.Down)
            {
                if (rows.Count > 0)
                {
                    item = (MELDAREL_Device_Timed)rows[0].DataBoundItem;
                    index = MeldarelDiscoverObj.GetDeviceList().IndexOf(item);
                }
                else
                    index = -1;

                if (index < DGVDeviceList.Rows.Count - 1)
                {
                    if (index > -1)
                        DGVDeviceList.Rows[index].Selected = false;
                    DGVDeviceList.Rows[index + 1].Selected = true;
                }

                e.SuppressKeyPress = true; //to take the focus off the info panel
            }
        }


        private void DGVDeviceList_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1)
            {
                //Changes color of headers
                DGVDeviceList.Columns[e.ColumnIndex].HeaderCell.Style.BackColor = System.Drawing.Color.LightBlue;
            }
        }

        /// <summary>
        /// A header click sorts the shared list by that column's name, toggling direction on repeat
        /// clicks and moving the arrow between headers.
        /// </summary>
        private void DGVDeviceList_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            string header;
            MELDAREL_Device_Timed item = null;
            int index = -1;
            var rows = DGVDeviceList.SelectedRows;
            // Row -1 is the header row; column -1 would be the row header area, which is ignored.
            if (e.RowIndex == -1 && e.ColumnIndex > -1)
            {
                //reset order if is other column
                if (lastColumnOrderIndex != e.ColumnIndex)
                {
                    ascending = true;
                    if (lastColumnOrderIndex > -1)
                    {
                        header = DGVDeviceList.Columns[lastColumnOrderIndex].HeaderText;
                        UnsetSortArrow(ref header);
                        DGVDeviceList.Columns[lastColumnOrderIndex].HeaderText = header;
                    }
                }
                else
                {
                    ascending = ! ascending;
                }

                //set arrow in header
                header = DGVDeviceList.Columns[e.ColumnIndex].HeaderText;
                SetSortArrow(ref header, ascending ? SortOrder.Ascending : SortOrder.Descending);
                DGVDeviceList.Columns[e.ColumnIndex].HeaderText = header;

                //order list
                if (rows.Count > 0)
                {
                    item = (MELDAREL_Device_Timed)rows[0].DataBoundItem;
                    index = MeldarelDiscoverObj.GetDeviceList().IndexOf(item);
                }

                MeldarelDiscoverObj.OrderDeviceList(ascending, DGVDeviceList.Columns[e.ColumnIndex].Name);

                if (item != null)
                {
                    // The selected object is found again after sorting so selection follows the
                    // device, not the row position.
                    index = MeldarelDiscoverObj.GetDeviceList().IndexOf(item);
                    // Mono keeps the old row selected as well, so the selection is cleared first.
                    DGVDeviceList.ClearSelection();
                    DGVDeviceList.Rows[index].Selected = true;
                }
                lastColumnOrderIndex = e.ColumnIndex;
                // The sorted list reaches the grid through the next timed rebind.
                RefreshDGV(null, EventArgs.Empty);
            }
        }

        private void DGVDeviceList_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1)
            {
                //Changes color of headers to default
                DGVDeviceList.Columns[e.ColumnIndex].HeaderCell.Style.BackColor = System.Drawing.SystemColors.Window;
            }
        }

        /// <summary>
        /// Selected cells always get white text, overriding red or blue row colours while selected.
        /// </summary>
        private void DGVDeviceList_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            //Correctly set SelectionForeColor in code when using dynamically set font color on cells.
            if (DGVDeviceList.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected)
                e.CellStyle.SelectionForeColor = Color.White;
        }

        /// <summary>
        /// Only marks the grid as needing a rebind; the refresh timer does the work, so calling it
        /// often is cheap.
        /// </summary>
        public void RefreshDGV(object sender, EventArgs e)
        {
            resetBindings = true;
        }


        /// <summary>
        /// Strips any arrow first so headers never get two; None leaves the header bare.
        /// </summary>
        private void SetSortArrow(ref string head, SortOrder order)
        {
            UnsetSortArrow(ref head);

            switch (order)
            {
                case SortOrder.Ascending:
                    head += ascArrow;
                    break;
                case SortOrder.Descending:
                    head += descArrow;
                    break;
            }
        }

        /// <summary>
        /// Example: "Model ▲" becomes "Model"; text without a marker is left as is.
        /// </summary>
        private void UnsetSortArrow(ref string head)
        {
            if (head.EndsWith(ascArrow) || head.EndsWith(descArrow))
            {
                head = head.Substring(0, head.Length - 2);
            }
        }

        /// <summary>
        /// DoubleBuffered is protected on controls, so it is set through reflection.
        /// </summary>
        private void EnableDoubleBuffered(DataGridView dgv)
        {
            Type dgvType = dgv.GetType();
            PropertyInfo pi = dgvType.GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
            pi.SetValue(dgv, true, null);
        }

        // motivation: #98
        // Keeps current scroll positions in the DataGridView by saving it before the reset binding and restoring it after the reset binding
        // First call only saves the starting position
        private void PreserveScrollPosition()
        {
            if (restoreScrollPosition)
            {
               // Index 0 and indexes beyond the rebound rows are not restored; saved row 8 with 5
               // rows is skipped.
               if (posScroll > 0 && posScroll < DGVDeviceList.RowCount)
               {
                    Program.SafeInvoke(this, () =>
                    {
                        DGVDeviceList.FirstDisplayedScrollingRowIndex = posScroll;
                    });
              }
            }
            else
            {
               posScroll = DGVDeviceList.FirstDisplayedScrollingRowIndex;
            }         

            restoreScrollPosition = !restoreScrollPosition;
        }

        /// <summary>
        /// Red text marks an address that will not parse; sends skip it until fixed.
        /// </summary>
        private void TBUnicastRequest_TextChanged(object sender, EventArgs e)
        {
            if (IPAddress.TryParse(TBUnicastRequest.Text, out _))
            {
                TBUnicastRequest.ForeColor = System.Drawing.SystemColors.WindowText;
            }
            else
            {
                TBUnicastRequest.ForeColor = Color.Red;
            }
        }

        /// <summary>
        /// Both radio handlers fire on a switch; returning on the unchecked one makes only the
        /// newly checked mode act.
        /// </summary>
        private void rbUnicast_CheckedChanged(object sender, EventArgs e)
        {
            if (!((RadioButton)sender).Checked) return;

            TBUnicastRequest.Enabled = true;
            MeldarelDiscoverObj.SetUnicastRequest(true);
            // The unicast branch of the send paths ignores these boxes, so they are disabled.
            CBDiscoverV1.Enabled = false;
            CBDiscoverV3.Enabled = false;
            resetBindings = true;
        }

        private void rbMulticastBroadcast_CheckedChanged(object sender, EventArgs e)
        {
            if (!((RadioButton)sender).Checked) return;

            TBUnicastRequest.Enabled = false;
            MeldarelDiscoverObj.SetUnicastRequest(false);
            CBDiscoverV1.Enabled = true;
            CBDiscoverV3.Enabled = true;
            resetBindings = true;
        }

        private void CBRequestUnicastResponse_CheckedChanged(object sender, EventArgs e)
        {
            var cb = (CheckBox)sender;
            // Passed straight to the discovery object; it is read again on the next rebuild.
            MeldarelDiscoverObj.SetUnicastResponse(cb.Checked);
            resetBindings = true;
        }

        /// <summary>
        /// Auto and manual discovery exclude each other: the timer runs or the Discover button is
        /// enabled.
        /// </summary>
        private void CBAutoDiscover_CheckedChanged(object sender, EventArgs e)
        {
            var cb = (CheckBox)sender;

            // With the timer off the stale-row colouring also stops, since it runs only while this
            // timer is enabled.
            TimerSendRequest.Enabled = cb.Checked;         
            BtnDiscover.Enabled = !cb.Checked;
        }

        /// <summary>
        /// Runs the same sends as the timer once; for the older method it forces a send phase,
        /// waits 500 ms on the UI thread, then collects.
        /// </summary>
        private void BtnDiscover_Click(object sender, EventArgs e)
        {
            if (rbUnicast.Checked)
            {
                if (IPAddress.TryParse(TBUnicastRequest.Text, out IPAddress destIP))
                {
                    MeldarelDiscoverObj.SendRequest(destIP);
                }
            }
            else
            {
                if (CBDiscoverV3.Checked)
                {
                    MeldarelDiscoverObj.SendRequest();
                }
                if (CBDiscoverV1.Checked)
                {
                    //Reset Discover V1
                    isReceivingDiscoverV1 = false;
                    UseDiscoverV1();
                    //Wait before second discovery call
                    Thread.Sleep(500);
                    // After this second call the phase flag is back to sending, so the next click
                    // starts cleanly.
                    UseDiscoverV1();
                }
            }
        }

        /// <summary>
        /// Dispatches by lower-case item text: "connect", "identify", then "config".
        /// </summary>
        private void CmsDevice_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            //It is required to calculate this adjustment because this is triggered before the MouseDown
            var adjuster = e.ClickedItem.GetCurrentParent().Location; 
            // The menu's screen location is turned into grid coordinates so the hit test can tell
            // whether the menu opened over a row.
            adjuster = DGVDeviceList.PointToClient(adjuster);
            if (DGVDeviceList.HitTest(adjuster.X, adjuster.Y).RowIndex > -1)
            {
                if (e.ClickedItem.Text.ToLower().Contains("connect"))
                {
                    // The handlers called here ignore their arguments, so null is passed.
                    btnConnect_Click(null, null);
                }
                else if (e.ClickedItem.Text.ToLower().Contains("identify"))
                {
                    btnIdentify_Click(null, null);
                }
                else if (e.ClickedItem.Text.ToLower().Contains("config"))
                {
                    btnConfigDevice_Click(null, null);
                }
            }
        }

        private void BtnClear_Click(object sender, EventArgs e)
        {
            if (MeldarelDiscoverObj != null)
            {
                // The grid is detached while the list is cleared and reattached after, which
                // regenerates its columns.
                DGVDeviceList.DataSource = null;
                MeldarelDiscoverObj.ClearDeviceList();
                DGVDeviceList.DataSource = bindingDevices;
                // Reattaching rebuilds the default columns, so their titles, order and widths are
                // set again.
                CustomizeDataGridView(ref DGVDeviceList);
            }
        }

        private void btnIdentify_Click(object sender, EventArgs e)
        {
            if (DGVDeviceList.SelectedRows.Count > 0)
            {
                var device_row = DGVDeviceList.SelectedRows[0];
                if (device_row != null)
                {
                    var device = (MELDAREL_Device_t)device_row.DataBoundItem;
                    if (device != null)
                    {
                        // V3 entries are identified through the newer object; others through the
                        // older one by effective address.
                        if (device.bootloaderVersion != null)  //Means it was found by MELDAREL discover v3
                        {
                            MeldarelDiscoverObj.SendIdentify(device);
                        }
                        else
                        {
                            //Devices with old firmware that does not support discover V3
                            MeldarelDiscV1.Identify(device.IPAddressEffective.ToString(), false);
                        }
                    }

                }
            }
        }

        private void btnConfigDevice_Click(object sender, EventArgs e)
        {
            if (DGVDeviceList.SelectedRows.Count > 0)
            {
                var device_row = DGVDeviceList.SelectedRows[0];
                if (device_row != null)
                {
                    var device = (MELDAREL_Device_Timed)device_row.DataBoundItem;
                    if (device != null)
                    {
                        // Same five-second rule as the red rows: a device not seen lately gets no
                        // dialog.
                        if ((DateTime.Now - device.lastSeenData).TotalSeconds > 5)
                        {
                            //device is lost in discover server
                            return;
                        }
                        else
                        {
                            // The dialog gets both discovery objects by ref and a flag saying
                            // whether the device came from the newer method.
                            selectedDeviceForm = new formDiscoverDevice(this.BackColor, ref MeldarelDiscoverObj, device.bootloaderVersion != null, ref MeldarelDiscV1);
                            selectedDeviceForm.StartPosition = FormStartPosition.CenterParent;
                            selectedDeviceForm.SetDevice(device);
                            // The dialog is modal; the refresh timer still ticks meanwhile and
                            // updates it through selectedDeviceForm.
                            selectedDeviceForm.ShowDialog(this);
                            selectedDeviceForm = null;
                        }
                    }

                }
            }
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            // Only embedded use has a connect target, so standalone mode ignores this even from
            // Enter-free paths.
            if (DGVDeviceList.SelectedRows.Count > 0 && !independentAppMode)
            {
                var device = (MELDAREL_Device_Timed)DGVDeviceList.SelectedRows[0].DataBoundItem;
                connectIP = device.IPAddressEffective.ToString();
                this.Close();
            }
        }

        private void PopulateNetworkInterfaces()
        {
            // An empty name list makes setting index 0 throw.
            string[] names = MELDAREL.Tools.UDP.GetNetworkInterfaceNames();
            comboNetInterfaces.Items.Clear();
            foreach (string name in names) {
                comboNetInterfaces.Items.Add(name);
            }
            // Selecting index 0 raises SelectedIndexChanged, which builds the discovery objects.
            comboNetInterfaces.SelectedIndex = 0;
        }

        private void comboNetInterfaces_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A different interface needs new discovery objects; the grid is rebound to the new
            // list.
            BuildDiscoverObject();
            resetBindings = true;
        }
    }
}
