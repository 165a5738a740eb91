// Stand-in for the maker's MELDAREL.Tools library, which no registry serves: the UDP socket
// wrapper that the discover code calls, on a real socket. Multicast is sent and joined on the
// selected interface only, the first interface when none is selected. Only interfaces with an
// IPv4 address are listed, the only ones it can serve.
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace MELDAREL.Tools
{
    public class UDP
    {
        public delegate void DataArrivalEventHandler(ushort databytes);

        /// <summary>Raised on the receive thread for each datagram; GetData hands it over.</summary>
        public event DataArrivalEventHandler DataArrival;

        public string RemoteHost { get; set; }
        public int RemotePort { get; set; }
        public int LocalPort { get; set; }

        private Socket socket;
        private NetworkInterface networkInterface;
        private byte[] received = new byte[0];

        public static string[] GetNetworkInterfaceNames()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork))
                .Select(n => n.Name).ToArray();
        }

        public void SelectNetworkInterface(string name)
        {
            networkInterface = NetworkInterface.GetAllNetworkInterfaces().First(n => n.Name == name);
        }

        /// <summary>The selected interface's IPv4 address and mask.</summary>
        internal UnicastIPAddressInformation InterfaceAddress
        {
            get
            {
                NetworkInterface selected = networkInterface ?? NetworkInterface.GetAllNetworkInterfaces()[0];
                return selected.GetIPProperties().UnicastAddresses.First(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            }
        }

        /// <summary>
        /// Binds the local port on every address, sharing it with other sockets on the same port.
        /// </summary>
        public void Bind()
        {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.EnableBroadcast = true;
            socket.Bind(new IPEndPoint(IPAddress.Any, LocalPort));
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, InterfaceAddress.Address.GetAddressBytes());
            new Thread(Receive) { IsBackground = true }.Start();
        }

        public void AddMulticast(IPAddress group)
        {
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(group, InterfaceAddress.Address));
        }

        private void Receive()
        {
            byte[] buffer = new byte[65536];
            EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                while (true)
                {
                    int count = socket.ReceiveFrom(buffer, ref sender);
                    received = buffer.Take(count).ToArray();
                    DataArrival?.Invoke((ushort)count);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        public void GetData(ref byte[] data)
        {
            data = received;
        }

        public void SendData(byte[] data, IPAddress address, int port)
        {
            socket.SendTo(data, new IPEndPoint(address, port));
        }

        public void Close()
        {
            socket?.Close();
        }
    }
}
