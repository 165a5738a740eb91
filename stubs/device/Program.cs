// Stand-in device, not a rebuilt one: one process is one device on a loopback address. It answers
// discover V3 (UDP 60001, group 224.0.2.11 and its own address) with the packet layouts of
// src/Content.cs, and discover V1 (UDP 60000, lo's broadcast address and its own address) in the
// texts of the MELDAREL.Tools stand-in. It prints one line for each command it receives and each
// reply it sends.
//   Device.exe --ip 127.0.0.2 --mac 00:A0:B0:00:00:02 --serial SN-0002 [--broadcast-reject] [--v1-only]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using RalreNor;
using static RalreNor.Content;
using V1 = MELDAREL.Tools.MELDAREL_Discover;

class Device
{
    const byte LOGIN_ACK = 7, HEARTBEAT_ACK = 10, FIND_ME_RESPONSE = 16;
    static readonly IPAddress Group = IPAddress.Parse("224.0.2.11");
    static readonly IPAddress Lo = IPAddress.Loopback;
    static readonly object Sync = new object();

    IPAddress ip, ipStatic, mask = IPAddress.Parse("255.0.0.0"), gateway = Lo;
    byte[] mac;
    string serial;
    uint networkFlags;
    bool v1Only;
    DateTime findMeUntil, silentUntil, lastHeartbeat;
    ushort sessionId, pendingSessionId, nextSessionId = (ushort)new Random().Next(1, 60000);
    Socket v3Own, v1Own;

    static void Main(string[] args)
    {
        var options = new Dictionary<string, string>();
        for (int i = 0; i < args.Length; i++)
            options[args[i]] = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : "";
        var device = new Device
        {
            ip = IPAddress.Parse(options["--ip"]),
            mac = options["--mac"].Split(':').Select(b => Convert.ToByte(b, 16)).ToArray(),
            serial = options["--serial"],
            networkFlags = options.ContainsKey("--broadcast-reject") ? 0x02u : 0u,
            v1Only = options.ContainsKey("--v1-only"),
        };
        device.ipStatic = device.ip;
        device.Start();
        Thread.Sleep(Timeout.Infinite);
    }

    void Start()
    {
        if (!v1Only)
        {
            Socket group = Listen(new IPEndPoint(Group, 60001), HandleV3);
            group.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(Group, Lo));
        }
        Listen(new IPEndPoint(IPAddress.Parse("127.255.255.255"), 60000), HandleV1);
        BindOwn();
        Log($"device {serial} at {ip}{(v1Only ? " (V1 only)" : "")}, network flags 0x{networkFlags:X2}");
    }

    void BindOwn()
    {
        v1Own?.Close();
        v3Own?.Close();
        v1Own = Listen(new IPEndPoint(ip, 60000), HandleV1);
        if (!v1Only)
        {
            v3Own = Listen(new IPEndPoint(ip, 60001), HandleV3);
            v3Own.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, Lo.GetAddressBytes());
        }
    }

    Socket Listen(IPEndPoint endPoint, Action<byte[], IPEndPoint, bool> handle)
    {
        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        socket.EnableBroadcast = true;
        socket.Bind(endPoint);
        bool viaGroup = endPoint.Address.Equals(Group);
        new Thread(() =>
        {
            byte[] buffer = new byte[2048];
            EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                while (true)
                {
                    int count = socket.ReceiveFrom(buffer, ref sender);
                    lock (Sync)
                        handle(buffer.Take(count).ToArray(), (IPEndPoint)sender, viaGroup);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }) { IsBackground = true }.Start();
        return socket;
    }

    void HandleV1(byte[] data, IPEndPoint sender, bool viaGroup)
    {
        string text = Encoding.ASCII.GetString(data);
        if (text.StartsWith(V1.REPLY) || DateTime.Now < silentUntil)
            return;
        Log($"recv V1 \"{text}\" from {sender}");
        if (text == "MELDAREL DISC")
        {
            string reply = V1.REPLY + string.Join(";", "DX100", serial, "1.0.0", BitConverter.ToString(mac).Replace("-", ":"), ip);
            v1Own.SendTo(Encoding.ASCII.GetBytes(reply), sender);
            Log($"send V1 \"{reply}\" to {sender}");
        }
        else if (text == V1.IDENTIFY + ip)
        {
            Log("identify: blinking");
        }
        else if (text.StartsWith(V1.SET_IP) && text.Substring(V1.SET_IP.Length).Split(';')[0] == ip.ToString())
        {
            ip = ipStatic = IPAddress.Parse(text.Substring(V1.SET_IP.Length).Split(';')[1]);
            BindOwn();
            Log($"address set to {ip}");
        }
    }

    void HandleV3(byte[] data, IPEndPoint sender, bool viaGroup)
    {
        var header = new Header_t();
        int headerSize = Marshal.SizeOf(header);
        if (data.Length < headerSize || DateTime.Now < silentUntil)
            return;
        Serializer.DeserializeToStruct(data, 0, ref header);
        if (header.protocolId != 0xC1 || header.protocolVerMajor != 0x03)
            return;
        if (header.macAddress.Any(b => b != 0) && !header.macAddress.SequenceEqual(mac))
            return;
        var code = (CommandCode)header.commandCode;
        Log($"recv {code} from {sender}{(viaGroup ? " via the group" : "")}");
        var replyTo = header.unicastResponse == 1 ? sender : new IPEndPoint(Group, 60002);
        if (sessionId != 0 && (DateTime.Now - lastHeartbeat).TotalSeconds > 10)
        {
            Log($"session {sessionId} timed out");
            sessionId = 0;
        }

        switch (code)
        {
            case CommandCode.DISCOVER_REQUEST:
                Send(DateTime.Now < findMeUntil ? FIND_ME_RESPONSE : (byte)CommandCode.DISCOVER_RESPONSE, DiscoverResponse(), replyTo);
                break;
            case CommandCode.EXTENDED_DISCOVER_REQUEST:
                var extended = new Extended_Discover_Resp_t
                {
                    discover = DiscoverResponse(),
                    devErrorFlags = 0,
                    sysErrorFlags = 0,
                    devUID = BitConverter.ToUInt32(mac, 2),
                    domainUID = 7,
                    domainName = Text("Studio", 32),
                    micCount = 2,
                    micModels = new byte[32],
                    ACSINetCompatible = true,
                    dummy = new byte[2],
                    clusterID = 3,
                    clusterName = Text("Cluster A", 32),
                };
                extended.micModels[0] = (byte)MELDAREL_Device_Types._DEVICE_TYPE_DX100;
                extended.micModels[1] = (byte)MELDAREL_Device_Types._DEVICE_TYPE_DX200;
                Send((byte)CommandCode.EXTENDED_DISCOVER_RESPONSE, extended, replyTo);
                break;
            case CommandCode.IDENTIFY_REQUEST:
                findMeUntil = DateTime.Now.AddSeconds(10);
                Log("identify: find-me for 10 s");
                break;
            case CommandCode.LOGIN_REQUEST:
                if ((networkFlags & 0x02) != 0 && viaGroup)
                {
                    Log("ignored: broadcast reject is set");
                    break;
                }
                var response = new Login_Resp_t { result = 1 };
                if (sessionId == 0)
                {
                    pendingSessionId = nextSessionId++;
                    response = new Login_Resp_t { result = 0, sessionId = pendingSessionId };
                }
                Send((byte)CommandCode.LOGIN_RESPONSE, response, replyTo);
                break;
            case CommandCode.LOGIN:
                var ack = new Login_ACK_t { result = 2 };
                if (pendingSessionId != 0)
                {
                    sessionId = pendingSessionId;
                    pendingSessionId = 0;
                    lastHeartbeat = DateTime.Now;
                    ack = new Login_ACK_t { result = 0, sessionID = sessionId };
                }
                Send(LOGIN_ACK, ack, replyTo);
                break;
            case CommandCode.HEARTBEAT:
                if (sessionId != 0)
                {
                    lastHeartbeat = DateTime.Now;
                    Send(HEARTBEAT_ACK, new byte[0], "", replyTo);
                }
                break;
            case CommandCode.CONFIG:
                var config = new Config_t();
                Serializer.DeserializeToStruct(data, headerSize, ref config);
                byte result = 1;
                if (sessionId != 0 && (ushort)IPAddress.NetworkToHostOrder((short)config.sessionID) == sessionId)
                {
                    ipStatic = Address(config.ipAddressStatic);
                    mask = Address(config.ipSubnetMask);
                    gateway = Address(config.ipGateway);
                    networkFlags = (networkFlags & ~0x01u) | ((uint)IPAddress.NetworkToHostOrder((int)config.networkFlags) & 0x01u);
                    result = 0;
                    Log($"config: static {ipStatic}, mask {mask}, gateway {gateway}, DHCP {networkFlags & 0x01}");
                }
                Send((byte)CommandCode.CONFIG_ACK, new Config_ack_t { result = result, dummy = new byte[3] }, replyTo);
                break;
            case CommandCode.SOFTWARE_RESET:
                var reset = new Reset_t();
                Serializer.DeserializeToStruct(data, headerSize, ref reset);
                if (sessionId != 0 && (ushort)IPAddress.NetworkToHostOrder((short)reset.sessionID) == sessionId)
                {
                    sessionId = 0;
                    silentUntil = DateTime.Now.AddSeconds(6);
                    Log("restarting: silent for 6 s");
                }
                break;
            case CommandCode.LOGOUT:
                sessionId = 0;
                pendingSessionId = 0;
                break;
            case CommandCode.ENABLE_BROADCAST:
                networkFlags &= ~0x02u;
                break;
            case CommandCode.DISABLE_BROADCAST:
                networkFlags |= 0x02u;
                break;
        }
    }

    Discover_Resp_t DiscoverResponse()
    {
        return new Discover_Resp_t
        {
            devModelCode = (uint)IPAddress.HostToNetworkOrder((int)MELDAREL_Device_Types._DEVICE_TYPE_DX100),
            devModelText = Text("DX100", 16),
            deviceFwVerText = Text("3.1.0", 32),
            serialNumber = Text(serial, 16),
            location = Text("Rack 1", 32),
            macAddress = mac,
            dummy = new byte[2],
            ipAddressEffective = Value(ip),
            ipAddressStatic = Value(ipStatic),
            networkFlags = (uint)IPAddress.HostToNetworkOrder((int)networkFlags),
            ipSubnetMask = Value(mask),
            ipGateway = Value(gateway),
            deviceFwDateText = Text("2026-01-15", 12),
            deviceFwTimeText = Text("10:30:00", 12),
            bootloaderVerText = Text("1.2", 8),
        };
    }

    void Send<T>(byte code, T body, IPEndPoint to) where T : struct
    {
        Send(code, Serializer.RawSerialize(body), Describe(body), to);
    }

    void Send(byte code, byte[] body, string detail, IPEndPoint to)
    {
        var header = new Header_t { protocolId = 0xC1, protocolVerMajor = 0x03, commandCode = code, macAddress = mac };
        v3Own.SendTo(Serializer.RawSerialize(header).Concat(body).ToArray(), to);
        string name = Enum.IsDefined(typeof(CommandCode), code) ? ((CommandCode)code).ToString() : code == LOGIN_ACK ? "LOGIN_ACK" : code == HEARTBEAT_ACK ? "HEARTBEAT_ACK" : "FIND_ME_RESPONSE";
        Log($"send {name}{detail} to {to}");
    }

    void Log(string line) => Console.WriteLine(serial + ": " + line);

    static string Describe(object body)
    {
        switch (body)
        {
            case Login_Resp_t r: return $" result {r.result} session {r.sessionId}";
            case Login_ACK_t a: return $" result {a.result} session {a.sessionID}";
            case Config_ack_t c: return $" result {c.result}";
            default: return "";
        }
    }

    // Addresses travel as the number a.b.c.d reads as, the way the program writes and parses them.
    static uint Value(IPAddress address) => (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(address.GetAddressBytes(), 0));
    static IPAddress Address(uint value) => IPAddress.Parse(value.ToString());
    static byte[] Text(string text, int size) => Encoding.ASCII.GetBytes(text).Concat(new byte[size]).Take(size).ToArray();
}
