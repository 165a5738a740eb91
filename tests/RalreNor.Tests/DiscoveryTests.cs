/*
 * Drives the main discovery window and a bare MELDAREL_Discover against StandIn device processes
 * on loopback addresses, checking what each discovery mode sends and what the list then shows.
 * Each StandIn(n) answers as 127.0.0.n with serial SN-000n and a MAC ending in n, and its printed
 * lines are the record of what reached it. Tests mark the device's line count before acting, so
 * later waits and counts only look at lines printed after the action. UI state is always read and
 * changed through Ui.Run on the form's thread, and Dispose closes every window, so no form carries
 * over into the next test.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace RalreNor.Tests
{
    /// <summary>Jobs 2-7, 10 and 20: the main window's discovery against stand-in devices.</summary>
    public class DiscoveryTests : IDisposable
    {
        public void Dispose() => Ui.CloseAll();

        /// <summary>
        /// Looks the check box up first, then flips Checked inside Ui.Run so its change handler
        /// runs on the form's thread.
        /// </summary>
        static void Set(formDiscover form, string checkBox, bool value)
        {
            var box = Ui.Find<CheckBox>(form, checkBox);
            Ui.Run(form, () => box.Checked = value);
        }

        /// <summary>
        /// Clears the list from the UI thread; the tests call it after settling so that only
        /// answers to the next request can refill the list.
        /// </summary>
        static void Clear(formDiscover form) => Ui.Run(form, () => Ui.Find<Button>(form, "BtnClear").PerformClick());

        [Fact]
        public void AutoDiscoverListsTheDeviceAndOnlyRefreshesItWhileUnchanged()
        {
            using (new StandIn(2))
            {
                var form = Ui.Open();
                // Auto discovery is on when the window opens, so the row appears without any
                // click.
                Assert.True(Ui.WaitUntil(() => Ui.Row(form, "SN-0002") != null));
                var listed = Ui.Rows(form).Single();
                Assert.Equal(MELDAREL_Device_Types._DEVICE_TYPE_DX100, listed.ModelCode);
                Assert.Equal(new[] { "DX100", "3.1.0", "2026-01-15, 10:30:00", "1.2", "Rack 1", "00-A0-B0-00-00-02" },
                    new[] { listed.ModelText, listed.FirmwareVersion, listed.FirmwareDateAndTime, listed.bootloaderVersion, listed.Location, listed.MACAddress });
                Assert.Equal(new[] { "127.0.0.2", "127.0.0.2", "255.0.0.0", "127.0.0.1" },
                    new[] { listed.IPAddressEffective, listed.IPAddressStatic, listed.SubnetMask, listed.Gateway }.Select(a => a.ToString()));

                // The listed object has to keep advancing lastSeenData by more than 900 ms while
                // it stays the single entry in GetDeviceList, so repeated unchanged answers
                // refresh the existing object instead of adding or replacing one.
                DateTime seen = listed.lastSeenData;
                Assert.True(Ui.WaitUntil(() => listed.lastSeenData > seen.AddMilliseconds(900)));
                Assert.Same(listed, form.MeldarelDiscoverObj.GetDeviceList().Single());
                Ui.Close(form);
            }
        }

        [Fact]
        public void ManualDiscoverSendsOneRequestPerClick()
        {
            using (var device = new StandIn(2))
            {
                var form = Ui.Open();
                Set(form, "CBAutoDiscover", false);
                Assert.True(Ui.Run(form, () => Ui.Find<Button>(form, "BtnDiscover").Enabled));
                // Gives any request sent by auto discovery before it was switched off time to
                // arrive, so it lands before the mark.
                Thread.Sleep(600);
                Clear(form);
                int mark = device.Lines.Length;

                Ui.Click(form, "BtnDiscover");
                Assert.True(Ui.WaitUntil(() => Ui.Row(form, "SN-0002") != null));
                // Waits a while longer, so a repeated or periodic request would also be counted;
                // exactly one after the mark is allowed.
                Thread.Sleep(1500);
                Assert.Single(device.Lines.Skip(mark), l => l.Contains("recv DISCOVER_REQUEST"));
                Ui.Close(form);
            }
        }

        [Fact]
        public void UnicastDiscoverAsksOnlyTheTypedAddressAndNothingForUnparsableText()
        {
            using (var other = new StandIn(2))
            using (var device = new StandIn(3))
            {
                var form = Ui.Open();
                var box = Ui.Find<TextBox>(form, "TBUnicastRequest");
                Ui.Run(form, () =>
                {
                    Ui.Find<RadioButton>(form, "rbUnicast").Checked = true;
                    // Text that cannot be parsed as an address turns red, and the pause below
                    // checks that nothing at all is sent to the device meanwhile.
                    box.Text = "127.0.0.x";
                });
                Assert.Equal(Color.Red, Ui.Run(form, () => box.ForeColor));
                Thread.Sleep(600);
                // markOther is taken here, so the later check proves the other device received
                // nothing once unicast mode was on.
                int markOther = other.Lines.Length, mark = device.Lines.Length;
                Thread.Sleep(1200);
                Assert.Equal(mark, device.Lines.Length);

                Ui.Run(form, () => box.Text = device.Ip);
                Clear(form);
                Assert.True(Ui.WaitUntil(() => Ui.Row(form, "SN-0003") != null));
                Thread.Sleep(1000);
                Assert.Null(Ui.Row(form, "SN-0002"));
                Assert.Equal(markOther, other.Lines.Length);
                // The request has to come straight from the program's port 60002, and no line
                // mentioning the group may follow the mark.
                Assert.True(device.WaitFor("recv DISCOVER_REQUEST from 127.0.0.1:60002", mark) >= 0);
                Assert.Equal(-1, device.WaitFor("via the group", mark, 0));
                Ui.Close(form);
            }
        }

        [Fact]
        public void RequestUnicastResponseMakesTheDeviceAnswerTheProgramDirectly()
        {
            using (var device = new StandIn(2))
            {
                var form = Ui.Open();
                Set(form, "CBRequestUnicastResponse", true);
                Thread.Sleep(600);
                Clear(form);
                int mark = device.Lines.Length;
                Assert.True(device.WaitFor("send DISCOVER_RESPONSE to 127.0.0.1:60002", mark) >= 0);
                Assert.True(Ui.WaitUntil(() => Ui.Row(form, "SN-0002") != null));
                Ui.Close(form);
            }
        }

        [Fact]
        public void DiscoverV1ListsAnOldDeviceInBlue()
        {
            // The --v1-only option makes this device answer only the older protocol, so it can
            // only appear once CBDiscoverV1 is set.
            using (new StandIn(4, "--v1-only"))
            {
                var form = Ui.Open();
                Set(form, "CBDiscoverV1", true);
                Assert.True(Ui.WaitUntil(() => Ui.Row(form, "SN-0004") != null));
                var listed = Ui.Rows(form).Single();
                // An old device has no location, so the row shows "-".
                Assert.Equal(new[] { "DX100", "1.0.0", "-", "00-A0-B0-00-00-04", "127.0.0.4" },
                    new[] { listed.ModelText, listed.FirmwareVersion, listed.Location, listed.MACAddress, listed.IPAddressEffective.ToString() });
                Assert.True(Ui.WaitUntil(() => Ui.Run(form, () => Ui.Row(form, "SN-0004").DefaultCellStyle.ForeColor) == Color.Blue));
                Ui.Close(form);
            }
        }

        [Fact]
        public void ASilentDeviceTurnsRedAndComesBackWhenItAnswersAgain()
        {
            // The form opens before the device exists; the single-statement using ends the process
            // as soon as its row is seen.
            var form = Ui.Open();
            using (new StandIn(2))
                Assert.True(Ui.WaitUntil(() => Ui.Row(form, "SN-0002") != null));
            Func<Color> color = () => Ui.Run(form, () => Ui.Row(form, "SN-0002").DefaultCellStyle.ForeColor);
            // Gets up to 8000 ms for the silent row to turn red.
            Assert.True(Ui.WaitUntil(() => color() == Color.Red, 8000));
            // A new process with the same host number answers again, and the row's colour returns
            // to the normal window text colour.
            using (new StandIn(2))
                Assert.True(Ui.WaitUntil(() => color() == SystemColors.WindowText));
            Ui.Close(form);
        }

        [Fact]
        public void IdentifyTurnsAV3RowYellowAndSendsV1IdentifyToAnOldDevice()
        {
            using (var device = new StandIn(2))
            using (var old = new StandIn(4, "--v1-only"))
            {
                var form = Ui.Open();
                Set(form, "CBDiscoverV1", true);
                Ui.Select(form, "SN-0002");
                Ui.Click(form, "btnIdentify");
                // A V3 device receives an IDENTIFY_REQUEST, and its row turns yellow with FindMe
                // set.
                Assert.True(device.WaitFor("recv IDENTIFY_REQUEST") >= 0);
                Assert.True(Ui.WaitUntil(() => Ui.Run(form, () => Ui.Row(form, "SN-0002").DefaultCellStyle.BackColor) == Color.Yellow));
                Assert.True(Ui.Rows(form).Single(d => d.SerialNumber == "SN-0002").FindMe);

                Ui.Select(form, "SN-0004");
                Ui.Click(form, "btnIdentify");
                // The V1 device instead receives a text command that names its own address.
                Assert.True(old.WaitFor("recv V1 \"MELDAREL IDENT 127.0.0.4\"") >= 0);
                Ui.Close(form);
            }
        }

        [Fact]
        public void ExtendedDiscoverFillsTheACSIListForACallingProgram()
        {
            using (new StandIn(2))
            using (var discover = new MELDAREL_Discover("lo", false, false))
            {
                int changes = 0;
                discover.DeviceACSIListChangedEvent += (s, e) => changes++;
                discover.SendACSIRequest();
                Assert.True(Ui.WaitUntil(() => discover.GetACSIDeviceList().Count == 1));
                var device = discover.GetACSIDeviceList()[0];
                // Every one of these values comes from the device's ACSI answer; micModels must
                // list exactly two model codes, in this order.
                Assert.Equal(new object[] { "SN-0002", "Studio", 7u, "Cluster A", 3u, (byte)2, true },
                    new object[] { device.SerialNumber, device.domainName, device.domainUID, device.clusterName, device.clusterID, device.micCount, device.ACSINetCompatible });
                Assert.Equal(new[] { MELDAREL_Device_Types._DEVICE_TYPE_DX100, MELDAREL_Device_Types._DEVICE_TYPE_DX200 }, device.micModels);
                Assert.True(changes > 0);

                discover.ClearACSIDeviceList();
                Assert.Empty(discover.GetACSIDeviceList());
            }
        }
    }
}
