using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static RalreNor.Content;

namespace RalreNor.Tests
{
    /// <summary>The rules the discovery and session jobs rest on, fed with packets sent to the program.</summary>
    public class ProtocolRuleTests : IDisposable
    {
        public void Dispose() => Ui.CloseAll();

        /// <summary>
        /// The header MAC sent with every packet, shared with Absent so that replies match the
        /// device a login was sent to.
        /// </summary>
        static readonly byte[] Mac = { 0, 0xA0, 0xB0, 0, 0, 0x09 };

        static void Send<T>(byte code, T body, byte protocolId = 0xC1, byte major = 3) where T : struct
        {
            var header = new Header_t { protocolId = protocolId, protocolVerMajor = major, commandCode = code, macAddress = Mac };
            // The packet is the raw bytes of the header followed directly by the body, with
            // nothing in between.
            byte[] packet = Serializer.RawSerialize(header).Concat(Serializer.RawSerialize(body)).ToArray();
            using (var client = new UdpClient())
                client.Send(packet, packet.Length, "127.0.0.1", 60002);
        }

        static Discover_Resp_t Response(byte last, string location)
        {
            // Pads the text with zero bytes and cuts it to the fixed field size; "Rack 1" with
            // size 32 becomes 6 text bytes followed by 26 zeros.
            byte[] Text(string text, int size) => Encoding.ASCII.GetBytes(text).Concat(new byte[size]).Take(size).ToArray();
            return new Discover_Resp_t
            {
                devModelText = Text("DX100", 16), deviceFwVerText = Text("3.1.0", 32), serialNumber = Text("SN-" + last, 16),
                location = Text(location, 32), macAddress = new byte[] { 0, 0xA0, 0xB0, 0, 0, last }, dummy = new byte[2],
                deviceFwDateText = new byte[12], deviceFwTimeText = new byte[12], bootloaderVerText = Text("1.2", 8),
            };
        }

        static MELDAREL_Device_t Absent() => new MELDAREL_Device_t { MACAddressInByte = Mac, IPAddressEffective = IPAddress.Parse("127.0.0.9") };

        [Fact]
        public void OnlyPacketsOfProtocolC1VersionThreeAreTaken()
        {
            using (var discover = new MELDAREL_Discover("lo", false, false))
            {
                // A wrong protocol id and a wrong major version must both leave the list empty.
                Send(2, Response(1, "Rack 1"), protocolId: 0xC2);
                Send(2, Response(1, "Rack 1"), major: 2);
                Thread.Sleep(500);
                Assert.Empty(discover.GetDeviceList());
                // These packets are too short to hold the header with its MAC, and the well-formed
                // one after them must still be listed, so they cannot stop the receiver.
                using (var client = new UdpClient())
                    foreach (byte[] cut in new[] { new byte[] { 0xC1 }, new byte[] { 0xC1, 3, 0, 2 }, new byte[] { 0xC1, 3, 0, 18 } })
                        client.Send(cut, cut.Length, "127.0.0.1", 60002);
                Send(2, Response(1, "Rack 1"));
                Assert.True(Ui.WaitUntil(() => discover.GetDeviceList().Any(d => d.SerialNumber == "SN-1")));
            }
        }

        [Fact]
        public void AChangedDeviceIsReplacedInPlaceAndAnUnchangedOneOnlyRefreshed()
        {
            using (var discover = new MELDAREL_Discover("lo", false, false))
            {
                Send(2, Response(1, "Rack 1"));
                Send(2, Response(2, "Rack 1"));
                Assert.True(Ui.WaitUntil(() => discover.GetDeviceList().Count == 2));
                var first = discover.GetDeviceList()[0];
                var second = discover.GetDeviceList()[1];
                DateTime seen = first.lastSeenData;

                // The pause lets the clock move on, so a refresh shows as a later lastSeenData.
                Thread.Sleep(100);
                Send(2, Response(1, "Rack 1"));
                Assert.True(Ui.WaitUntil(() => first.lastSeenData > seen));
                Assert.Same(first, discover.GetDeviceList()[0]);

                // A changed location takes the changed device's place at index 0, with the list
                // order kept and the second object untouched.
                Send(2, Response(1, "Rack 2"));
                Assert.True(Ui.WaitUntil(() => discover.GetDeviceList()[0].Location == "Rack 2"));
                Assert.Equal(new[] { "SN-1", "SN-2" }, discover.GetDeviceList().Select(d => d.SerialNumber));
                Assert.Same(second, discover.GetDeviceList()[1]);
            }
        }

        [Fact]
        public void LoginAndConfigRepliesCountOnlyWhileAwaitedAndEachWaitEndsAfterTwoSeconds()
        {
            using (var discover = new MELDAREL_Discover("lo", false, false))
            {
                var results = new System.Collections.Concurrent.ConcurrentQueue<byte>();
                var acks = new System.Collections.Concurrent.ConcurrentQueue<byte>();
                discover.SessionLoginEvent += (s, e) => results.Enqueue(e.Result);
                discover.ConfigAckEvent += (s, e) => acks.Enqueue(e.Result);

                // Replies that arrive while no request is waiting must not raise either event.
                Send(5, new Login_Resp_t { result = 1, sessionId = 3 });
                Send(13, new Config_ack_t { dummy = new byte[3] });
                Thread.Sleep(500);
                Assert.Empty(results);
                Assert.Empty(acks);

                DateTime sent = DateTime.Now;
                // Nothing answers the request, so after about two seconds the result has to be 4.
                discover.SendLoginReq(Absent());
                Assert.True(Ui.WaitUntil(() => results.Count == 1));
                Assert.True(DateTime.Now - sent > TimeSpan.FromSeconds(1.9));
                Assert.Equal(4, results.Single());

                discover.SendLoginReq(Absent());
                Send(5, new Login_Resp_t { result = 0, sessionId = 7 });
                Thread.Sleep(300);
                // The ack carries the same session id as the response, which gives result 0 and a
                // session State of 1.
                Send(7, new Login_ACK_t { result = 0, sessionID = 7 });
                Assert.True(Ui.WaitUntil(() => results.Count == 2));
                Assert.Equal(0, results.Last());
                Assert.Equal(1, discover.GetSession().State);

                discover.SendConfig(new MELDAREL_Device_t { IPAddressStatic = IPAddress.Parse("127.0.0.20"), SubnetMask = IPAddress.Parse("255.0.0.0"), Gateway = IPAddress.Loopback });
                // The ack arrives only after the two-second wait has ended, so it must not be
                // reported.
                Thread.Sleep(2500);
                Send(13, new Config_ack_t { dummy = new byte[3] });
                Thread.Sleep(500);
                Assert.Empty(acks);

                discover.SendLoginReq(Absent());
                Send(5, new Login_Resp_t { result = 0, sessionId = 8 });
                Thread.Sleep(300);
                Send(7, new Login_ACK_t { result = 0, sessionID = 8 });
                Assert.True(Ui.WaitUntil(() => results.Count == 3));
                // A fourth result, 4, has to arrive within 15 seconds without any further packet,
                // and the closing sleep makes sure no fifth one follows.
                Assert.True(Ui.WaitUntil(() => results.Count == 4, 15000));
                Thread.Sleep(2500);
                Assert.Equal(new byte[] { 4, 0, 0, 4 }, results);
            }
        }

        [Fact]
        public void ALoginAckWithAnotherSessionIdFails()
        {
            using (var discover = new MELDAREL_Discover("lo", false, false))
            {
                byte result = 255;
                discover.SessionLoginEvent += (s, e) => result = e.Result;
                discover.SendLoginReq(Absent());
                Send(5, new Login_Resp_t { result = 0, sessionId = 7 });
                Thread.Sleep(300);
                // The ack's session id (8) differs from the response's (7), so the login has to
                // fail with result 2 and State 0.
                Send(7, new Login_ACK_t { result = 0, sessionID = 8 });
                Assert.True(Ui.WaitUntil(() => result != 255));
                Assert.Equal(2, result);
                Assert.Equal(0, discover.GetSession().State);
            }
        }

        [Fact]
        public void ABusyDeviceShowsTheLoginError()
        {
            using (var device = new StandIn(2))
            using (var other = new MELDAREL_Discover("lo", false, false))
            {
                var form = Ui.Open();
                Assert.True(Ui.WaitUntil(() => Ui.Row(form, "SN-0002") != null));
                // A second discover object logs in first, so the device is busy when the window's
                // dialog tries to log in.
                other.SendLoginReq(Ui.Rows(form).Single());
                Assert.True(device.WaitFor("send LOGIN_ACK result 0") >= 0);

                var dialog = DeviceDialogTests.OpenDialog(form, "SN-0002");
                var button = Ui.Find<Button>(dialog, "BtnEditSaveConfig");
                // The button is clicked twice, and the device's LOGIN_RESPONSE with result 1 has
                // to appear in the dialog as "Error (Try Again)".
                Ui.Run(dialog, () => button.PerformClick());
                Ui.Run(dialog, () => button.PerformClick());
                Assert.True(device.WaitFor("send LOGIN_RESPONSE result 1") >= 0);
                Assert.True(Ui.WaitUntil(() => Ui.Run(dialog, () => Ui.Find<Label>(dialog, "lblConfigAck").Text) == "Error (Try Again)"));
                Ui.Close(dialog);
                Ui.Close(form);
            }
        }
    }
}
