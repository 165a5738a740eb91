// Stand-in for the maker's MELDAREL.Tools library, which no registry serves: discover V1, the
// older broadcast protocol, on UDP port 60000. Its texts (ASCII, one datagram each):
//   discover  "MELDAREL DISC"                          broadcast
//   reply     "MELDAREL DEV model;serial;fwVer;mac;ip"  to the sender, mac as 00:11:22:33:44:55
//   identify  "MELDAREL IDENT ip"                       to ip
//   set IP    "MELDAREL SETIP oldIp;newIp"              broadcast; the device at oldIp takes newIp
// Broadcasts go to the selected interface's own broadcast address (127.255.255.255 on lo).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace MELDAREL.Tools
{
    public class MELDAREL_Discover : IDisposable
    {
        public const string REPLY = "MELDAREL DEV ";
        public const string IDENTIFY = "MELDAREL IDENT ";
        public const string SET_IP = "MELDAREL SETIP ";

        public struct sMELDAREL_DEVICE
        {
            public string model;
            public string serial;
            public string fwVer;
            public string mac;
            public string ip;
        }

        private readonly UDP udp;
        private readonly int remotePort;
        private readonly IPAddress broadcast;
        private readonly List<sMELDAREL_DEVICE> found = new List<sMELDAREL_DEVICE>();

        public MELDAREL_Discover(string networkInterfaceName, int localPort, int remotePort)
        {
            this.remotePort = remotePort;
            udp = new UDP { LocalPort = localPort, RemotePort = remotePort };
            udp.SelectNetworkInterface(networkInterfaceName);
            byte[] address = udp.InterfaceAddress.Address.GetAddressBytes();
            byte[] mask = udp.InterfaceAddress.IPv4Mask.GetAddressBytes();
            for (int i = 0; i < 4; i++)
                address[i] |= (byte)~mask[i];
            broadcast = new IPAddress(address);
            udp.DataArrival += DataArrival;
            udp.Bind();
        }

        private void DataArrival(ushort databytes)
        {
            byte[] data = null;
            udp.GetData(ref data);
            string text = Encoding.ASCII.GetString(data);
            if (!text.StartsWith(REPLY))
                return;
            string[] fields = text.Substring(REPLY.Length).Split(';');
            var device = new sMELDAREL_DEVICE { model = fields[0], serial = fields[1], fwVer = fields[2], mac = fields[3], ip = fields[4] };
            lock (found)
            {
                found.RemoveAll(d => d.mac == device.mac);
                found.Add(device);
            }
        }

        public void ClearDiscoverResponses()
        {
            lock (found)
                found.Clear();
        }

        /// <summary>Every caller passes waitForReply false: the text is sent and the call returns.</summary>
        public void SendCommand(string command, bool waitForReply)
        {
            udp.SendData(Encoding.ASCII.GetBytes(command), broadcast, remotePort);
        }

        public sMELDAREL_DEVICE[] GetFoundDevices()
        {
            lock (found)
                return found.ToArray();
        }

        public void Identify(string ip, bool waitForReply)
        {
            udp.SendData(Encoding.ASCII.GetBytes(IDENTIFY + ip), IPAddress.Parse(ip), remotePort);
        }

        public void SetIP(string oldIp, string newIp, bool waitForReply)
        {
            SendCommand(SET_IP + oldIp + ";" + newIp, waitForReply);
        }

        public void Dispose()
        {
            udp.Close();
        }
    }
}
