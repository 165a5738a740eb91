/*
 * Drives the Config Device dialog of formDiscover against StandIn device processes and checks both
 * the dialog's controls and the log lines the device prints. Each test opens the form, and
 * OpenDialog selects a row by serial and clicks btnConfigDevice; control reads and writes then run
 * on the form's thread through Ui.Run. Before acting, a test records a mark, the current count of
 * device.Lines, and then looks only at lines logged after that mark, often in a required order via
 * Order. xUnit makes a new instance for each test and disposes it afterwards, so Dispose closes
 * any windows left open, even by a failed test.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace RalreNor.Tests
{
    /// <summary>Jobs 13-18: the Config Device dialog against stand-in devices.</summary>
    public class DeviceDialogTests : IDisposable
    {
        public void Dispose() => Ui.CloseAll();

        /// <summary>
        /// Waits until Ui.DialogShown reports the dialog, failing the test if it never does, and
        /// then returns the form's selectedDeviceForm.
        /// </summary>
        internal static formDiscoverDevice OpenDialog(formDiscover form, string serial)
        {
            Ui.Select(form, serial);
            Ui.Click(form, "btnConfigDevice");
            Assert.True(Ui.WaitUntil(() => Ui.DialogShown(form)));
            return form.selectedDeviceForm;
        }

        /// <summary>
        /// Finds the control as a plain Control so that the same helper reads buttons and labels,
        /// such as BtnEditSaveConfig and lblConfigAck, as well as text boxes.
        /// </summary>
        static string Text(Control dialog, string box) => Ui.Run(dialog, () => Ui.Find<Control>(dialog, box).Text);

        static void Type(Control dialog, string box, string text) => Ui.Run(dialog, () => Ui.Find<TextBox>(dialog, box).Text = text);

        static void Press(Form dialog, string button) => Ui.Run(dialog, () => Ui.Find<Button>(dialog, button).PerformClick());

        /// <summary>
        /// mark is overwritten with each found position, so for parts "a", "b" the test passes only
        /// if b appears at or after the line where a was found; a -1 fails with the name of the
        /// missing part.
        /// </summary>
        static void Order(StandIn device, int mark, params string[] parts)
        {
            foreach (string part in parts)
                Assert.True((mark = device.WaitFor(part, mark)) >= 0, "missing " + part);
        }

        [Fact]
        public void TheDialogShowsTheDeviceAndIsRefusedForAnUnseenOne()
        {
            using (new StandIn(2))
            {
                var form = Ui.Open();
                var dialog = OpenDialog(form, "SN-0002");
                // Twelve expected values are paired with twelve boxes by position: the model code
                // and the model name both read "DX100", the firmware date and time are joined into
                // one box, and the MAC is shown with dashes.
                Assert.Equal(new[] { "DX100", "DX100", "3.1.0", "2026-01-15, 10:30:00", "1.2", "SN-0002", "Rack 1", "00-A0-B0-00-00-02", "127.0.0.2", "127.0.0.2", "255.0.0.0", "127.0.0.1" },
                    new[] { "TBModelCode", "TBModelName", "TBFirmwareVer", "TBFirmwareDate", "TBBootloaderVer", "TBSerialNumber", "TBLocation", "TBMACAddress", "TBIPAddressEffective", "TBIPAddressStatic", "TBSubnetMask", "TBGateway" }.Select(b => Text(dialog, b)));
                // Sends Escape through the dialog's own KeyDown handler by name; closing the
                // dialog is expected to clear selectedDeviceForm.
                Ui.Run(dialog, () => Ui.Call(dialog, "formDevice_KeyDown", dialog, new KeyEventArgs(Keys.Escape)));
                Assert.True(Ui.WaitUntil(() => form.selectedDeviceForm == null));

                // With auto discover off and the row's lastSeenData set six seconds back, the row
                // counts as stale, so the button must open no dialog.
                Ui.Run(form, () => Ui.Find<CheckBox>(form, "CBAutoDiscover").Checked = false);
                Ui.Rows(form).Single().lastSeenData = DateTime.Now.AddSeconds(-6);
                Ui.Run(form, () => Ui.Find<Button>(form, "btnConfigDevice").PerformClick());
                Assert.Null(form.selectedDeviceForm);
                Ui.Close(form);
            }
        }

        [Fact]
        public void SaveLogsInSendsTheConfigAndTheDeviceReportsTheNewValues()
        {
            using (var device = new StandIn(2))
            {
                var form = Ui.Open();
                var dialog = OpenDialog(form, "SN-0002");
                // Marks after the dialog has opened so that earlier discover traffic is not
                // matched.
                int mark = device.Lines.Length;
                // The first press switches the dialog to edit mode; after a cancel, the same
                // button reads "Edit" again.
                Press(dialog, "BtnEditSaveConfig");
                Type(dialog, "TBIPAddressStatic", "127.0.0.20");
                Type(dialog, "TBSubnetMask", "255.255.0.0");
                Type(dialog, "TBGateway", "127.0.0.254");
                Ui.Run(dialog, () => Ui.Find<CheckBox>(dialog, "CBDhcp").Checked = true);
                Ui.Click(dialog, "BtnEditSaveConfig");

                Assert.True(Ui.WaitUntil(() => Text(dialog, "lblConfigAck") == "Saved Successfully!"));
                Assert.Equal("The device configuration has been successfully loaded.", Ui.Answer("OK"));
                Assert.True(Ui.WaitUntil(() => form.selectedDeviceForm == null));
                // "recv LOGIN " keeps its trailing space so that it cannot match the earlier "recv
                // LOGIN_REQUEST" line.
                Order(device, mark, "recv LOGIN_REQUEST", "send LOGIN_RESPONSE result 0", "recv LOGIN ", "send LOGIN_ACK result 0",
                    "recv CONFIG", "config: static 127.0.0.20, mask 255.255.0.0, gateway 127.0.0.254, DHCP 1", "send CONFIG_ACK result 0", "recv LOGOUT");
                // The row must pick up the new static address, mask and DHCP bit (bit 0 of
                // NetworkFlags) from a later discover reply.
                Assert.True(Ui.WaitUntil(() => Ui.Row(form, "SN-0002")?.DataBoundItem is MELDAREL_Device_Timed d
                    && d.IPAddressStatic.ToString() == "127.0.0.20" && d.SubnetMask.ToString() == "255.255.0.0" && (d.NetworkFlags & 1) == 1));
                Ui.Close(form);
            }
        }

        [Fact]
        public void AnInvalidAddressSendsNothingCancelRestoresAndClosingWithChangesAsks()
        {
            using (var device = new StandIn(2))
            {
                var form = Ui.Open();
                var dialog = OpenDialog(form, "SN-0002");
                int mark = device.Lines.Length;
                Press(dialog, "BtnEditSaveConfig");
                // 300 is outside the 0 to 255 range of an octet, so the address is invalid.
                Type(dialog, "TBIPAddressStatic", "127.0.0.300");
                Ui.Click(dialog, "BtnEditSaveConfig");
                Assert.Equal("Invalid Network Configuration", Ui.Answer("OK"));
                // After a second's wait, no line containing "LOGIN" may follow the mark: an
                // invalid address must not start a login.
                Thread.Sleep(1000);
                Assert.Equal(-1, device.WaitFor("LOGIN", mark, 0));

                // Cancel must undo both the typed address and the DHCP tick and return the button
                // to "Edit".
                Ui.Run(dialog, () => Ui.Find<CheckBox>(dialog, "CBDhcp").Checked = true);
                Press(dialog, "BtnCancel");
                Assert.Equal("127.0.0.2", Text(dialog, "TBIPAddressStatic"));
                Assert.False(Ui.Run(dialog, () => Ui.Find<CheckBox>(dialog, "CBDhcp").Checked));
                Assert.Equal("Edit", Text(dialog, "BtnEditSaveConfig"));

                Press(dialog, "BtnEditSaveConfig");
                Type(dialog, "TBGateway", "127.0.0.9");
                // Close is queued with BeginInvoke because the confirmation box blocks the
                // dialog's thread; Ui.Answer then reads the box and presses a button, and "No"
                // must keep the dialog open.
                dialog.BeginInvoke((Action)(() => dialog.Close()));
                Assert.Equal("You got changes to save, close?", Ui.Answer("No"));
                Assert.True(Ui.Run(dialog, () => dialog.Visible));
                dialog.BeginInvoke((Action)(() => dialog.Close()));
                Assert.NotNull(Ui.Answer("Yes"));
                Assert.True(Ui.WaitUntil(() => form.selectedDeviceForm == null));
                Ui.Close(form);
            }
        }

        [Fact]
        public void ABroadcastRejectingDeviceGetsEnableBeforeTheLoginAndDisableBeforeTheLogout()
        {
            // The extra argument starts the device with broadcast reject set, which the dialog
            // must lift before logging in and set again before logging out.
            using (var device = new StandIn(3, "--broadcast-reject"))
            {
                var form = Ui.Open();
                var dialog = OpenDialog(form, "SN-0003");
                int mark = device.Lines.Length;
                Press(dialog, "BtnEditSaveConfig");
                Type(dialog, "TBSubnetMask", "255.255.255.0");
                Ui.Click(dialog, "BtnEditSaveConfig");

                Assert.NotNull(Ui.Answer("OK"));
                Assert.True(Ui.WaitUntil(() => form.selectedDeviceForm == null));
                Order(device, mark, "recv ENABLE_BROADCAST", "send LOGIN_RESPONSE result 0", "send CONFIG_ACK result 0", "recv DISABLE_BROADCAST");
                // LOGOUT is looked for only after the DISABLE_BROADCAST line.
                mark = device.WaitFor("recv DISABLE_BROADCAST", mark);
                Assert.True(device.WaitFor("recv LOGOUT", mark) >= 0);
                Ui.Close(form);
            }
        }

        [Fact]
        public void RestartLogsInResetsAndTheDeviceGoesSilentThenReturns()
        {
            using (var device = new StandIn(2))
            {
                var form = Ui.Open();
                var dialog = OpenDialog(form, "SN-0002");
                int mark = device.Lines.Length;
                Ui.Click(dialog, "BtnReset");
                Assert.Equal("This will end the connection with the device. Continue?", Ui.Answer("Yes"));
                Assert.True(Ui.WaitUntil(() => form.selectedDeviceForm == null));
                // The device must have logged in and then taken the reset for its session.
                Order(device, mark, "send LOGIN_ACK result 0", "recv SOFTWARE_RESET", "restarting");

                // After the reset the device is silent for a while: its row must turn red within
                // 8000 ms and then go back to WindowText once the device answers again.
                Func<Color> color = () => Ui.Run(form, () => Ui.Row(form, "SN-0002").DefaultCellStyle.ForeColor);
                Assert.True(Ui.WaitUntil(() => color() == Color.Red, 8000));
                Assert.True(Ui.WaitUntil(() => color() == SystemColors.WindowText));
                Ui.Close(form);
            }
        }

        [Fact]
        public void HeartbeatsKeepTheSessionAndMissingAcksTimeItOut()
        {
            // Not in a using block, because the test disposes the device halfway through to stop
            // the heartbeat acknowledgements.
            var device = new StandIn(2);
            var form = Ui.Open();
            var dialog = OpenDialog(form, "SN-0002");
            Press(dialog, "BtnEditSaveConfig");
            Press(dialog, "BtnEditSaveConfig");
            // The two presses lead to a login, which the test awaits through session.State 1 and
            // the device's LOGIN_ACK line.
            var session = form.MeldarelDiscoverObj.GetSession();
            Assert.True(Ui.WaitUntil(() => session.State == 1));
            int mark = device.WaitFor("send LOGIN_ACK result 0");
            Thread.Sleep(3500);
            // Counts only the acknowledgements logged after the LOGIN_ACK line; at least three
            // must arrive within 3.5 s.
            Assert.True(device.Lines.Skip(mark).Count(l => l.Contains("send HEARTBEAT_ACK")) >= 3);
            Assert.Equal("Logged", session.LoginResult);

            // With the device gone, the acknowledgements stop; up to 15 s is allowed for the
            // dialog to report the error and for LoginResult to read as a timeout.
            device.Dispose();
            Assert.True(Ui.WaitUntil(() => Text(dialog, "lblConfigAck") == "Error (Try Again)", 15000));
            Assert.Equal("Session Timed Out (Missing Alive)", session.LoginResult);
            Ui.Close(dialog);
            Ui.Close(form);
        }

        [Fact]
        public void AV1DeviceTakesItsNewAddressAndIsIdentified()
        {
            using (var device = new StandIn(4, "--v1-only"))
            {
                var form = Ui.Open();
                // V1 discovery must be on, or the V1-only device would never appear in the list.
                Ui.Run(form, () => Ui.Find<CheckBox>(form, "CBDiscoverV1").Checked = true);
                var dialog = OpenDialog(form, "SN-0004");
                // Reset is not offered for a device found only through V1.
                Assert.False(Ui.Run(dialog, () => Ui.Find<Button>(dialog, "BtnReset").Enabled));
                Press(dialog, "BtnIdentify");
                // Identify must reach the device as the V1 IDENT text carrying its current
                // address.
                Assert.True(device.WaitFor("recv V1 \"MELDAREL IDENT 127.0.0.4\"") >= 0);

                Press(dialog, "BtnEditSaveConfig");
                Type(dialog, "TBIPAddressStatic", "127.0.0.14");
                // Saving the new static address must make the device log the change and the row's
                // effective address follow it.
                Press(dialog, "BtnEditSaveConfig");
                Assert.True(Ui.WaitUntil(() => form.selectedDeviceForm == null));
                Assert.True(device.WaitFor("address set to 127.0.0.14") >= 0);
                Assert.True(Ui.WaitUntil(() => Ui.Row(form, "SN-0004")?.DataBoundItem is MELDAREL_Device_Timed d && d.IPAddressEffective.ToString() == "127.0.0.14"));
                Ui.Close(form);
            }
        }
    }
}
