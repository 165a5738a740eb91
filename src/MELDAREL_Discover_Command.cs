/*
 * Builds outgoing packets and parses incoming ones as raw byte arrays for a discover, login,
 * heartbeat, configuration and broadcast protocol. Each packet class derives from
 * MELDAREL_Discover_Protocol_Packet and owns a MELDAREL_Discover_Protocol_Header whose command
 * code its constructor fixes. Request classes fill a body struct, and GetSerializedPacket writes
 * the header bytes followed by the body bytes. Reply classes take a received packet in
 * SetSerializedPacket, parse the header first and then the body. Most classes support only one
 * direction and throw NotSupportedException from the other methods, and several commands send the
 * header alone.
 */
using System.Runtime.InteropServices;
using System.Net;
using System.Linq;
using static RalreNor.Content;

namespace RalreNor
{
    // MELDAREL Discover protocol header
    public class MELDAREL_Discover_Protocol_Header
    {
        /// <summary>
        /// Held by value, so every getter and setter reads and writes this one copy; its marshalled
        /// size is HeaderSize.
        /// </summary>
        private Header_t header;

        /// <summary>
        /// Leaves the command code at 0, as InitStruct sets it.
        /// </summary>
        public MELDAREL_Discover_Protocol_Header()
        {
            header = new Header_t();
            InitStruct(ref header);
        }

        public MELDAREL_Discover_Protocol_Header(byte commandCode)
        {
            header = new Header_t();
            InitStruct(ref header);

            // Must come after InitStruct, which resets commandCode to 0 and would otherwise wipe
            // it.
            header.commandCode = commandCode;
        }

        /// <summary>
        /// Sets the fixed protocol id and major version that ValidateHeader compares against. It
        /// also gives macAddress a fresh zeroed 6-byte array, so a header built without
        /// SetMacAddress still has a MAC field of the expected length.
        /// </summary>
        private void InitStruct(ref Header_t header)
        {
            header.protocolId = 0xC1;
            header.protocolVerMajor = 0x03;
            header.protocolVerMinor = 0x00;
            header.commandCode = 0x00;
            header.macAddress = new byte[6];
            header.unicastResponse = 0x00;
            header.dummy = 0x00;
        }

        /// <summary>
        /// Callers copy exactly HeaderSize bytes from this result into the front of their packet
        /// buffer.
        /// </summary>
        public byte[] GetSerializedHeader()
        {
            return Serializer.RawSerialize(header);
        }

        /// <summary>
        /// Replaces the whole header from the start of a received packet. InitStruct runs first, so
        /// the command code, id and version come from the data rather than from the constructor.
        /// Example: a 3-byte packet becomes those 3 bytes followed by zeros up to HeaderSize before
        /// deserializing. A null array makes Take throw ArgumentNullException.
        /// </summary>
        public void SetSerializedHeader(byte[] data)
        {
            // Take only the header bytes, zero-padded when the packet is shorter
            data = data.Take(HeaderSize).ToArray();
            Array.Resize(ref data, HeaderSize);

            // Initialize the header structure
            InitStruct(ref header);

            // Deserialize the data into the header structure
            Serializer.DeserializeToStruct(data, 0, ref header);
        }
        /// <summary>
        /// Marshal.SizeOf is computed on every call. Every body offset in the packet classes starts
        /// at this value.
        /// </summary>
        public int HeaderSize => Marshal.SizeOf(header);

        /// <summary>
        /// Looks only at the first two bytes of the raw packet, comparing them with this header's
        /// protocol id and major version. The minor version, command code and length are not
        /// examined. A null array or one under 2 bytes gives false. An array starting 0xC1, 0x03
        /// gives true against a header from InitStruct.
        /// </summary>
        public bool ValidateHeader(ref byte[] command)
        {
            bool ret = false;
            if ((command != null) && (command.Length > 1))
                if (command[0] == header.protocolId && command[1] == header.protocolVerMajor)
                    ret = true;

            return ret;
        }

        public void SetCommandCode(byte commandCode)
        {
            header.commandCode = commandCode;
        }

        public byte GetCommandCode()
        {
            return header.commandCode;
        }

        /// <summary>
        /// Stores the caller's array reference as given, with no copy or length check, so later
        /// writes to that array show up in the next serialized header.
        /// </summary>
        public void SetMacAddress(byte[] macAddress)
        {
            header.macAddress = macAddress;
        }


        /// <summary>
        /// Returns the stored array itself, not a copy, so a caller writing into it changes the
        /// header.
        /// </summary>
        public byte[] GetMacAddress()
        {
            return header.macAddress;
        }

        public void SetUnicastResponse(byte unicastResponse)
        {
            header.unicastResponse = unicastResponse;
        }

        public byte GetUnicastResponse()
        {
            return header.unicastResponse;
        }
    }

    /// <summary>
    /// Each subclass constructor assigns Header before any serialize method can use it. The four
    /// abstract methods split into packet-level forms (header plus body) and body-only forms.
    /// </summary>
    internal abstract class MELDAREL_Discover_Protocol_Packet : ILDA_Discover_Protocol_Body
    {
        protected MELDAREL_Discover_Protocol_Header Header;

        public abstract void SetSerializedPacket(byte[] packet);
        public abstract byte[] GetSerializedPacket();

        public abstract void SetSerializedBody(byte[] body);
        public abstract byte[] GetSerializedBody();
    }

    // Discover command

    internal class MELDAREL_Discover_Protocol_Discover_Request : MELDAREL_Discover_Protocol_Packet
    {
        /// <summary>
        /// Public so callers can set body fields directly before GetSerializedPacket. The
        /// constructor gives its dummy field a 4-byte array.
        /// </summary>
        public Discover_Req_t request;

        public MELDAREL_Discover_Protocol_Discover_Request()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.DISCOVER_REQUEST);

            request = new Discover_Req_t();
            request.dummy = new byte[4];
        }

        public override void SetSerializedPacket(byte[] packet)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Lays out the header at offset 0 and the body at offset HeaderSize. Example: with a
        /// header of H bytes and a body of B bytes, the result has H + B bytes and the body starts
        /// at index H. The body is serialized again on each call, so changes made to request since
        /// the last call are included.
        /// </summary>
        public override byte[] GetSerializedPacket()
        {
            byte[] result_header = Header.GetSerializedHeader();
            byte[] result = new byte[Header.HeaderSize + Marshal.SizeOf(request)];

            byte[] body = GetSerializedBody();

            Array.Copy(result_header, result, Header.HeaderSize);
            // Copies the marshalled size of request rather than body.Length, so the serializer's
            // output must be at least that long.
            Array.Copy(body, 0, result, Header.HeaderSize, Marshal.SizeOf(request));

            return result;
        }

        public override void SetSerializedBody(byte[] body)
        {
            throw new NotSupportedException();
        }

        public override byte[] GetSerializedBody()
        {
            return Serializer.RawSerialize(request);
        }

        /// <summary>
        /// Changes only the header flag; the request body is not touched.
        /// </summary>
        public void SetUnicastResponse(byte unicastResponse)
        {
            Header.SetUnicastResponse(unicastResponse);
        }
    }

    internal class MELDAREL_Discover_Protocol_Discover_Response : MELDAREL_Discover_Protocol_Packet
    {
        private Discover_Resp_t Discover_Resp;

        public MELDAREL_Discover_Protocol_Discover_Response()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.DISCOVER_RESPONSE);

            Discover_Resp = new Discover_Resp_t();
            InitStruct(ref Discover_Resp);
        }

        /// <summary>
        /// Allocates every array field at its fixed length and zeroes the numeric fields, giving a
        /// blank reply before each deserialization.
        /// </summary>
        private void InitStruct(ref Discover_Resp_t Discover_Resp)
        {
            Discover_Resp.devModelCode = 0;
            Discover_Resp.devModelText = new byte[16];
            Discover_Resp.deviceFwVerText = new byte[32];
            Discover_Resp.serialNumber = new byte[16];
            Discover_Resp.location = new byte[32];
            Discover_Resp.macAddress = new byte[6];
            Discover_Resp.dummy = new byte[2];
            Discover_Resp.ipAddressEffective = 0;
            Discover_Resp.ipAddressStatic = 0;
            Discover_Resp.networkFlags = 0;
            Discover_Resp.ipSubnetMask = 0;
            Discover_Resp.ipGateway = 0;
            Discover_Resp.deviceFwDateText = new byte[12];
            Discover_Resp.deviceFwTimeText = new byte[12];
            Discover_Resp.bootloaderVerText = new byte[8];            
        }

        /// <summary>
        /// The header is parsed before the length check, so even a packet whose body is rejected
        /// still updates the header. Example: a packet of HeaderSize + 10 bytes fills body bytes 0
        /// to 9 and leaves the rest zero, and SetSerializedBody then deserializes that buffer.
        /// </summary>
        public override void SetSerializedPacket(byte[] packet)
        {
            // A fresh zeroed buffer of the full body size, so the missing tail of a short packet
            // deserializes as zeros.
            byte[] body = new byte[Marshal.SizeOf(Discover_Resp)];

            Header.SetSerializedHeader(packet);
                
            // Negative when the packet is shorter than the header; such a packet, like a longer
            // one, leaves the body unchanged.
            int length = packet.Length - Header.HeaderSize;
            if (length >= 0 && length <= Marshal.SizeOf(Discover_Resp))
            {
                Array.Copy(packet, Header.HeaderSize, body, 0, length);
                SetSerializedBody(body);
            }
        }

        public override byte[] GetSerializedPacket()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// InitStruct runs first so the array fields are reallocated and the numbers zeroed before
        /// DeserializeToStruct writes into the struct.
        /// </summary>
        public override void SetSerializedBody(byte[] body)
        {
            InitStruct(ref Discover_Resp);
            Serializer.DeserializeToStruct(body, 0, ref Discover_Resp);
        }

        public override byte[] GetSerializedBody()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a copy of the struct, but its array fields still refer to the arrays held here
        /// until the next SetSerializedBody reallocates them.
        /// </summary>
        public Discover_Resp_t GetData() { return Discover_Resp; }
    }
               
    internal class MELDAREL_Discover_Protocol_Extended_Discover_Request : MELDAREL_Discover_Protocol_Packet
    {
        public Extended_Discover_Req_t request;

        public MELDAREL_Discover_Protocol_Extended_Discover_Request()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.EXTENDED_DISCOVER_REQUEST);

            // request is a struct field that already holds its default, so only the nested
            // discover body needs its 4-byte dummy array.
            request.discover = new Discover_Req_t();
            request.discover.dummy = new byte[4];
        }

        public override void SetSerializedPacket(byte[] packet)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uses the same header-then-body layout as the plain discover request, with
        /// Extended_Discover_Req_t as the body.
        /// </summary>
        public override byte[] GetSerializedPacket()
        {
            byte[] result_header = Header.GetSerializedHeader();
            byte[] result = new byte[Header.HeaderSize + Marshal.SizeOf(request)];

            byte[] body = GetSerializedBody();

            Array.Copy(result_header, result, Header.HeaderSize);
            Array.Copy(body, 0, result, Header.HeaderSize, Marshal.SizeOf(request));

            return result;
        }

        public override void SetSerializedBody(byte[] body)
        {
            throw new NotSupportedException();
        }

        public override byte[] GetSerializedBody()
        {
            return Serializer.RawSerialize(request);
        }

        public void SetUnicastResponse(byte unicastResponse)
        {
            Header.SetUnicastResponse(unicastResponse);
        }
    }

    internal class MELDAREL_Discover_Protocol_Extended_Discover_Response : MELDAREL_Discover_Protocol_Packet
    {
        private Extended_Discover_Resp_t Extended_Discover_Resp;

        public MELDAREL_Discover_Protocol_Extended_Discover_Response()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.EXTENDED_DISCOVER_RESPONSE);

            Extended_Discover_Resp = new Extended_Discover_Resp_t();
            InitStruct(ref Extended_Discover_Resp);
        }

        /// <summary>
        /// Resets the nested discover part with the same array lengths as the plain reply, then
        /// resets the extended fields after it.
        /// </summary>
        private void InitStruct(ref Extended_Discover_Resp_t Extended_Discover_Resp)
        {
            Extended_Discover_Resp.discover.devModelCode = 0;
            Extended_Discover_Resp.discover.devModelText = new byte[16];
            Extended_Discover_Resp.discover.deviceFwVerText = new byte[32];
            Extended_Discover_Resp.discover.serialNumber = new byte[16];
            Extended_Discover_Resp.discover.location = new byte[32];
            Extended_Discover_Resp.discover.macAddress = new byte[6];
            Extended_Discover_Resp.discover.dummy = new byte[2];
            Extended_Discover_Resp.discover.ipAddressEffective = 0;
            Extended_Discover_Resp.discover.ipAddressStatic = 0;
            Extended_Discover_Resp.discover.networkFlags = 0;
            Extended_Discover_Resp.discover.ipSubnetMask = 0;
            Extended_Discover_Resp.discover.ipGateway = 0;
            Extended_Discover_Resp.discover.deviceFwDateText = new byte[12];
            Extended_Discover_Resp.discover.deviceFwTimeText = new byte[12];
            Extended_Discover_Resp.discover.bootloaderVerText = new byte[8];

            Extended_Discover_Resp.devErrorFlags = 0;
            Extended_Discover_Resp.sysErrorFlags = 0;
            Extended_Discover_Resp.devUID = 0;
            Extended_Discover_Resp.domainUID = 0;
            Extended_Discover_Resp.domainName = new byte[32];
            Extended_Discover_Resp.micModels = new byte[32];
            Extended_Discover_Resp.ACSINetCompatible = false;
            Extended_Discover_Resp.clusterID = 0;
            Extended_Discover_Resp.clusterName = new byte[32];
            Extended_Discover_Resp.dummy = new byte[2];
        }

        /// <summary>
        /// Same length rule as the plain reply: shorter packets are zero-padded, longer ones and
        /// ones shorter than the header leave the body unchanged.
        /// </summary>
        public override void SetSerializedPacket(byte[] packet)
        {
            byte[] body = new byte[Marshal.SizeOf(Extended_Discover_Resp)];

            // The header is parsed before any length check, as in the plain discover reply.
            Header.SetSerializedHeader(packet);

            int length = packet.Length - Header.HeaderSize;
            if (length >= 0 && length <= Marshal.SizeOf(Extended_Discover_Resp))
            {
                Array.Copy(packet, Header.HeaderSize, body, 0, length);
                SetSerializedBody(body);
            }
        }

        public override byte[] GetSerializedPacket()
        {
            throw new NotSupportedException();
        }

        public override void SetSerializedBody(byte[] body)
        {
            InitStruct(ref Extended_Discover_Resp);
            Serializer.DeserializeToStruct(body, 0, ref Extended_Discover_Resp);
        }

        public override byte[] GetSerializedBody()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Copy of the struct; its nested discover part and array fields share arrays with this
        /// object.
        /// </summary>
        public Extended_Discover_Resp_t GetData() { return Extended_Discover_Resp; }

    }

    // Identify command

    internal class MELDAREL_Discover_Protocol_Identify_Request : MELDAREL_Discover_Protocol_Packet
    {

        public MELDAREL_Discover_Protocol_Identify_Request()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.IDENTIFY_REQUEST);
        }

        public override byte[] GetSerializedBody()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The identify request has no body, so the MAC and unicast flag set through this class
        /// travel only in the header.
        /// </summary>
        public override byte[] GetSerializedPacket()
        {
            return Header.GetSerializedHeader();

        }

        public override void SetSerializedBody(byte[] body)
        {
            throw new NotSupportedException();
        }

        public override void SetSerializedPacket(byte[] packet)
        {
            throw new NotSupportedException();
        }

        public void SetMacAddress(byte[] macAddress)
        {
            Header.SetMacAddress(macAddress);
        }

        public void SetUnicastResponse(byte unicastResponse)
        {
            Header.SetUnicastResponse(unicastResponse);
        }
    }

    // Login command

    internal class MELDAREL_Discover_Protocol_Login_Request : MELDAREL_Discover_Protocol_Packet
    {
        private Login_Req_t Login_Request;

        public MELDAREL_Discover_Protocol_Login_Request()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.LOGIN_REQUEST);

            Login_Request = new Login_Req_t();
            InitStruct(ref Login_Request);
        }

        /// <summary>
        /// The login request body holds only its 4-byte dummy array.
        /// </summary>
        private void InitStruct(ref Login_Req_t Login_Request)
        {
            Login_Request.dummy = new byte[4];
        }

        public override byte[] GetSerializedBody()
        {
            return Serializer.RawSerialize(Login_Request);
        }

        /// <summary>
        /// Returns the header followed by the login request body, using the same layout as the
        /// discover request.
        /// </summary>
        public override byte[] GetSerializedPacket()
        {
            byte[] result_header = Header.GetSerializedHeader();
            byte[] result = new byte[Header.HeaderSize + Marshal.SizeOf(Login_Request)];

            byte[] body = GetSerializedBody();

            Array.Copy(result_header, result, Header.HeaderSize);
            Array.Copy(body, 0, result, Header.HeaderSize, Marshal.SizeOf(Login_Request));

            return result;
        }

        public override void SetSerializedBody(byte[] body)
        {
            throw new NotSupportedException();
        }

        public override void SetSerializedPacket(byte[] packet)
        {
            throw new NotSupportedException();
        }

        public void SetMacAddress(byte[] macAddress)
        {
            Header.SetMacAddress(macAddress);
        }

        public void SetUnicastResponse(byte unicastResponse)
        {
            Header.SetUnicastResponse(unicastResponse);
        }
    }

    internal class MELDAREL_Discover_Protocol_Login : MELDAREL_Discover_Protocol_Packet
    {
        private UInt16 sessionID;

        // Constructor
        public MELDAREL_Discover_Protocol_Login()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.LOGIN);

            InitStruct();
        }

        private void InitStruct() { }


        public void SetSessionID(UInt16 sessionID)
        {
            this.sessionID = sessionID;
        }

        public UInt16 GetSessionID()
        {
            return sessionID;
        }

        public override byte[] GetSerializedBody()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a fresh HeaderSize-byte copy of the header bytes, so this packet has no body.
        /// </summary>
        public override byte[] GetSerializedPacket()
        {
            byte[] serializedHeader = Header.GetSerializedHeader();
            byte[] result_header = new byte[Header.HeaderSize];

            Array.Copy(serializedHeader, result_header, Header.HeaderSize);

            return result_header;
        }

        public override void SetSerializedBody(byte[] body)
        {
            throw new NotSupportedException();
        }

        public override void SetSerializedPacket(byte[] packet)
        {
            throw new NotSupportedException();
        }
        public void SetUnicastResponse(byte unicastResponse)
        {
            Header.SetUnicastResponse(unicastResponse);
        }

        public void SetMacAddress(byte[] macAddress)
        {
            Header.SetMacAddress(macAddress);
        }
    }

    internal class MELDAREL_Discover_Protocol_Login_Response : MELDAREL_Discover_Protocol_Packet
    {
        private Login_Resp_t Login_Resp;

        public MELDAREL_Discover_Protocol_Login_Response()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.LOGIN_RESPONSE);

            Login_Resp = new Login_Resp_t();
            InitStruct(ref Login_Resp);
        }

        private void InitStruct(ref Login_Resp_t Login_Resp)
        {
            Login_Resp.result = 0;
            Login_Resp.sessionId = 0;
            Login_Resp.dummy = 0;
        }

        public Login_Resp_t GetResponse()
        {
            return Login_Resp;
        }

        /// <summary>
        /// Unlike the discover replies, this has no length check. Array.Copy reads the full body
        /// size from offset HeaderSize and throws ArgumentException when the packet is shorter than
        /// HeaderSize plus that size. Extra bytes in a longer packet are ignored.
        /// </summary>
        public override void SetSerializedPacket(byte[] packet)
        {
            byte[] body = new byte[Marshal.SizeOf(Login_Resp)];

            Header.SetSerializedHeader(packet);
            Array.Copy(packet, Header.HeaderSize, body, 0, Marshal.SizeOf(Login_Resp));

            SetSerializedBody(body);
        }

        public override byte[] GetSerializedPacket()
        {
            throw new NotSupportedException();
        }

        public override void SetSerializedBody(byte[] body)
        {
            InitStruct(ref Login_Resp);
            Serializer.DeserializeToStruct(body, 0, ref Login_Resp);
        }

        public override byte[] GetSerializedBody()
        {
            throw new NotSupportedException();
        }

        public Login_Resp_t GetData() { return Login_Resp; }
    }

    internal class MELDAREL_Discover_Protocol_Login_ACK : MELDAREL_Discover_Protocol_Packet
    {
        private Login_ACK_t Login_ACK;

        public MELDAREL_Discover_Protocol_Login_ACK()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.LOGIN_RESPONSE);

            Login_ACK = new Login_ACK_t();
            InitStruct(ref Login_ACK);
        }

        private void InitStruct(ref Login_ACK_t Login_ACK)
        {
            Login_ACK.result = 0;
            Login_ACK.dummy = 0;
        }

        public byte GetResult()
        {
            return Login_ACK.result;
        }

        /// <summary>
        /// InitStruct never sets sessionID. It is 0 after construction and afterwards holds
        /// whatever DeserializeToStruct last wrote.
        /// </summary>
        public UInt16 GetSessionID()
        {
            return Login_ACK.sessionID;
        }

        /// <summary>
        /// Uses the same unchecked length rule as the login reply: the packet must hold at least
        /// HeaderSize plus the ACK size, or Array.Copy throws.
        /// </summary>
        public override void SetSerializedPacket(byte[] packet)
        {
            byte[] body = new byte[Marshal.SizeOf(Login_ACK)];

            Header.SetSerializedHeader(packet);
            Array.Copy(packet, Header.HeaderSize, body, 0, Marshal.SizeOf(Login_ACK));

            SetSerializedBody(body);
        }

        public override byte[] GetSerializedPacket()
        {
            throw new NotSupportedException();
        }

        public override void SetSerializedBody(byte[] body)
        {
            InitStruct(ref Login_ACK);
            Serializer.DeserializeToStruct(body, 0, ref Login_ACK);
        }

        public override byte[] GetSerializedBody()
        {
            throw new NotSupportedException();
        }
    }

    // Heartbeat command

    internal class MELDAREL_Discover_Protocol_Heartbeat : MELDAREL_Discover_Protocol_Packet
    {

        public MELDAREL_Discover_Protocol_Heartbeat()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.HEARTBEAT);
        }

        public override byte[] GetSerializedBody()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The heartbeat is the header alone, carrying the MAC and unicast flag set on it.
        /// </summary>
        public override byte[] GetSerializedPacket()
        {
            return Header.GetSerializedHeader();

        }

        public override void SetSerializedBody(byte[] body)
        {
            throw new NotSupportedException();
        }

        public override void SetSerializedPacket(byte[] packet)
        {
            throw new NotSupportedException();
        }

        public void SetUnicastResponse(byte unicastResponse)
        {
            Header.SetUnicastResponse(unicastResponse);
        }

        public void SetMacAddress(byte[] macAddress)
        {
            Header.SetMacAddress(macAddress);
        }
    }

    // Logout command

    internal class MELDAREL_Discover_Protocol_Logout : MELDAREL_Discover_Protocol_Packet
    {

        public MELDAREL_Discover_Protocol_Logout()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.LOGOUT);
        }

        public override byte[] GetSerializedBody()
        {
            throw new NotSupportedException();
        }

        public override byte[] GetSerializedPacket()
        {
            return Header.GetSerializedHeader();

        }

        public override void SetSerializedBody(byte[] body)
        {
            throw new NotSupportedException();
        }

        public override void SetSerializedPacket(byte[] packet)
        {
            throw new NotSupportedException();
        }

        public void SetUnicastResponse(byte unicastResponse)
        {
            Header.SetUnicastResponse(unicastResponse);
        }

        public void SetMacAddress(byte[] macAddress)
        {
            Header.SetMacAddress(macAddress);
        }
    }

    // Reset command

    internal class MELDAREL_Discover_Protocol_Software_Reset : MELDAREL_Discover_Protocol_Packet
    {
        /// <summary>
        /// new Reset_t() leaves sessionID at 0 until SetSessionID is called.
        /// </summary>
        private Reset_t resetcmd;

        public MELDAREL_Discover_Protocol_Software_Reset()
        {
            resetcmd = new Reset_t();
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.SOFTWARE_RESET);
        }

        /// <summary>
        /// Stores the value as given, with none of the byte-order swap that Config.SetParams
        /// applies.
        /// </summary>
        public void SetSessionID(ushort sessionID)
        {
            resetcmd.sessionID = sessionID;
        }

        public override byte[] GetSerializedBody()
        {
            return Serializer.RawSerialize(resetcmd);
        }

        public override byte[] GetSerializedPacket()
        {
            byte[] result_header = Header.GetSerializedHeader();
            byte[] result = new byte[Header.HeaderSize + Marshal.SizeOf(resetcmd)];

            byte[] body = GetSerializedBody();

            Array.Copy(result_header, result, Header.HeaderSize);
            Array.Copy(body, 0, result, Header.HeaderSize, Marshal.SizeOf(resetcmd));

            return result;
        }

        public override void SetSerializedBody(byte[] body)
        {
            throw new NotSupportedException();
        }

        public override void SetSerializedPacket(byte[] packet)
        {
            throw new NotSupportedException();
        }

        public void SetUnicastResponse(byte unicastResponse)
        {
            Header.SetUnicastResponse(unicastResponse);
        }

        public void SetMacAddress(byte[] macAddress)
        {
            Header.SetMacAddress(macAddress);
        }
    }

    // Config command

    internal class MELDAREL_Discover_Protocol_Config : MELDAREL_Discover_Protocol_Packet
    {
        /// <summary>
        /// The constructor never initializes this struct, so until SetParams runs, the body is
        /// serialized from a default Config_t.
        /// </summary>
        private Config_t Config;

        public MELDAREL_Discover_Protocol_Config()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.CONFIG);
        }

        /// <summary>
        /// Converts every value to network byte order before storing it in the body. The IP
        /// arguments must yield at least 4 address bytes, or BitConverter.ToUInt32 throws.
        /// </summary>
        public void SetParams(UInt16 sessionID, IPAddress ipStatic, IPAddress subnetMask, IPAddress gateway, UInt32 networkFlags)
        {
            // Example: on a little-endian host, session id 0x1234 becomes 0x3412. The casts
            // through Int16 only select the 16-bit overload and keep all 16 bits.
            Config.sessionID = (UInt16)IPAddress.HostToNetworkOrder((Int16)sessionID);

            Config.ipAddressStatic = BitConverter.ToUInt32(ipStatic.GetAddressBytes(), 0);
            Config.ipAddressStatic = (UInt32)IPAddress.HostToNetworkOrder((Int32)Config.ipAddressStatic);

            Config.ipSubnetMask = BitConverter.ToUInt32(subnetMask.GetAddressBytes(), 0);
            Config.ipSubnetMask = (UInt32)IPAddress.HostToNetworkOrder((Int32)Config.ipSubnetMask);

            Config.ipGateway = BitConverter.ToUInt32(gateway.GetAddressBytes(), 0);
            Config.ipGateway = (UInt32)IPAddress.HostToNetworkOrder((Int32)Config.ipGateway);

            // The flags are swapped the same way. Example: 0x00000001 becomes 0x01000000 on a
            // little-endian host.
            Config.networkFlags = (UInt32)IPAddress.HostToNetworkOrder((Int32)networkFlags);
        }

        public override byte[] GetSerializedBody()
        {
            return Serializer.RawSerialize(Config);
        }

        public override byte[] GetSerializedPacket()
        {
            byte[] result_header = Header.GetSerializedHeader();
            byte[] result = new byte[Header.HeaderSize + Marshal.SizeOf(Config)];

            byte[] body = GetSerializedBody();

            Array.Copy(result_header, result, Header.HeaderSize);
            Array.Copy(body, 0, result, Header.HeaderSize, Marshal.SizeOf(Config));

            return result;
        }

        public override void SetSerializedBody(byte[] body)
        {
            throw new NotSupportedException();
        }

        public override void SetSerializedPacket(byte[] packet)
        {
            throw new NotSupportedException();
        }

        public void SetUnicastResponse(byte unicastResponse)
        {
            Header.SetUnicastResponse(unicastResponse);
        }

        public void SetMacAddress(byte[] macAddress)
        {
            Header.SetMacAddress(macAddress);
        }
    }

    internal class MELDAREL_Discover_Protocol_Config_ACK : MELDAREL_Discover_Protocol_Packet
    {
        private Config_ack_t Config_ACK;

        public MELDAREL_Discover_Protocol_Config_ACK()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.CONFIG_ACK);

            Config_ACK = new Config_ack_t();
            InitStruct(ref Config_ACK);
        }

        private void InitStruct(ref Config_ack_t Config_ACK)
        {
            Config_ACK.result = 0;
            Config_ACK.dummy = new byte[3];
        }
        
        public byte GetResult()
        {
            return Config_ACK.result;
        }

        /// <summary>
        /// No length check here: the packet needs at least HeaderSize plus the ACK size, or
        /// Array.Copy throws ArgumentException.
        /// </summary>
        public override void SetSerializedPacket(byte[] packet)
        {
            byte[] body = new byte[Marshal.SizeOf(Config_ACK)];

            Header.SetSerializedHeader(packet);

            Array.Copy(packet, Header.HeaderSize, body, 0, Marshal.SizeOf(Config_ACK));
            SetSerializedBody(body);
        }

        public override byte[] GetSerializedPacket()
        {
            throw new NotSupportedException();
        }

        public override void SetSerializedBody(byte[] body)
        {
            InitStruct(ref Config_ACK);
            Serializer.DeserializeToStruct(body, 0, ref Config_ACK);
        }

        public override byte[] GetSerializedBody()
        {
            throw new NotSupportedException();
        }
    }

    // Enable broadcast command

    internal class MELDAREL_Discover_Protocol_Enable_Broadcast : MELDAREL_Discover_Protocol_Packet
    {
        /// <summary>
        /// This class both builds and parses packets, so the same Broadcast body can be serialized
        /// out or filled from a received packet.
        /// </summary>
        private Broadcast_t Broadcast;

        public MELDAREL_Discover_Protocol_Enable_Broadcast()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.ENABLE_BROADCAST);

            Broadcast = new Broadcast_t();
            InitStruct(ref Broadcast);
        }

        /// <summary>
        /// The body's macAddress gets 3 bytes. It is a separate array from the 6-byte MAC in the
        /// header.
        /// </summary>
        private void InitStruct(ref Broadcast_t broadcast)
        {
            broadcast.macAddress = new byte[3];
            broadcast.dummy = 0;
        }

        public override void SetSerializedBody(byte[] body)
        {
            InitStruct(ref Broadcast);
            Serializer.DeserializeToStruct(body, 0, ref Broadcast);
        }

        public override byte[] GetSerializedBody()
        {
            return Serializer.RawSerialize(Broadcast);
        }

        /// <summary>
        /// Uses the same unchecked rule as the ACK replies: the packet must hold HeaderSize plus
        /// the body size, or Array.Copy throws.
        /// </summary>
        public override void SetSerializedPacket(byte[] packet)
        {
            byte[] body = new byte[Marshal.SizeOf(Broadcast)];

            Header.SetSerializedHeader(packet);
            Array.Copy(packet, Header.HeaderSize, body, 0, Marshal.SizeOf(Broadcast));

            SetSerializedBody(body);
        }

        public override byte[] GetSerializedPacket()
        {
            byte[] result_header = Header.GetSerializedHeader();
            byte[] result = new byte[Header.HeaderSize + Marshal.SizeOf(Broadcast)];

            byte[] body = GetSerializedBody();

            Array.Copy(result_header, result, Header.HeaderSize);
            Array.Copy(body, 0, result, Header.HeaderSize, Marshal.SizeOf(Broadcast));

            return result;
        }

        /// <summary>
        /// Sets the 6-byte header MAC, not the 3-byte array in the body.
        /// </summary>
        internal void SetMacAddress(byte[] macAddress)
        {
            Header.SetMacAddress(macAddress);
        }
    }

    // Disable broadcast command

    internal class MELDAREL_Discover_Protocol_Disable_Broadcast : MELDAREL_Discover_Protocol_Packet
    {

        public MELDAREL_Discover_Protocol_Disable_Broadcast()
        {
            Header = new MELDAREL_Discover_Protocol_Header((byte)CommandCode.DISABLE_BROADCAST);
        }

        public override byte[] GetSerializedBody()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Disabling broadcast sends only the header, addressed by the MAC set on it.
        /// </summary>
        public override byte[] GetSerializedPacket()
        {
            return Header.GetSerializedHeader();

        }

        public override void SetSerializedBody(byte[] body)
        {
            throw new NotSupportedException();
        }

        public override void SetSerializedPacket(byte[] packet)
        {
            throw new NotSupportedException();
        }

        internal void SetMacAddress(byte[] macAddress)
        {
            Header.SetMacAddress(macAddress);

        }
    }
}
