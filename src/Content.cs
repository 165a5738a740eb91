/*
 * Describes, field by field, the byte layout of each discover V3 packet, with Pack = 1 so every
 * struct maps byte for byte onto the wire. A packet is the 12-byte Header_t followed by the body
 * struct that its commandCode selects. Serializer turns these structs into bytes and back, so the
 * field order and SizeConst values here fix every offset on the wire. Fixed-size text and padding
 * fields are byte arrays of the stated length, not strings.
 */
using System.Runtime.InteropServices;

namespace RalreNor
{
    /// <summary>
    /// Packet layouts of the discover protocol V3: every packet is a Header_t followed by one of
    /// the bodies below. Multi-byte values go out as the packet classes convert them.
    /// </summary>
    public static class Content
    {
        /// <summary>
        /// Byte-based so a Header_t.commandCode casts straight to it; a byte that matches no member
        /// still casts, and prints as its number.
        /// </summary>
        public enum CommandCode : byte
        {
            DISCOVER_REQUEST = 1,
            DISCOVER_RESPONSE = 2,
            LOGIN_REQUEST = 4,
            LOGIN_RESPONSE = 5,
            LOGIN = 6,
            HEARTBEAT = 9,
            CONFIG = 12,
            CONFIG_ACK = 13,
            IDENTIFY_REQUEST = 15,
            EXTENDED_DISCOVER_REQUEST = 17,
            EXTENDED_DISCOVER_RESPONSE = 18,
            LOGOUT = 19,
            SOFTWARE_RESET = 20,
            ENABLE_BROADCAST = 21,
            DISABLE_BROADCAST = 22,
        }

        /// <summary>
        /// 12 bytes: four single bytes, the 6-byte MAC, unicastResponse and one padding byte, so a
        /// body always starts at offset 12.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Header_t
        {
            public byte protocolId;
            public byte protocolVerMajor;
            public byte protocolVerMinor;
            public byte commandCode;
            /// <summary>
            /// ByValArray stores exactly SizeConst bytes inline; marshalling a struct whose array
            /// is shorter than that throws, so every such array must be allocated at full length
            /// before serializing.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] macAddress;
            public byte unicastResponse;
            public byte dummy;
        }

        /// <summary>
        /// A 4-byte body that holds nothing but padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Discover_Req_t
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] dummy;
        }

        /// <summary>
        /// Wraps the plain request, so it has the same 4-byte body.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Extended_Discover_Req_t
        {
            public Discover_Req_t discover;
        }

        /// <summary>
        /// 160 bytes in all; the text fields are fixed-length byte arrays, not strings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Discover_Resp_t
        {
            public uint devModelCode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] devModelText;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] deviceFwVerText;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] serialNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] location;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] macAddress;
            /// <summary>
            /// The six MAC bytes end at offset 106; these two bytes move the following uint fields
            /// to offset 108, a multiple of four.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] dummy;
            public uint ipAddressEffective;
            public uint ipAddressStatic;
            public uint networkFlags;
            public uint ipSubnetMask;
            public uint ipGateway;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] deviceFwDateText;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] deviceFwTimeText;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] bootloaderVerText;
        }

        /// <summary>
        /// Starts with the whole 160-byte Discover_Resp_t, so the shared fields keep their offsets;
        /// 280 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Extended_Discover_Resp_t
        {
            public Discover_Resp_t discover;
            public uint devErrorFlags;
            public uint sysErrorFlags;
            public uint devUID;
            public uint domainUID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] domainName;
            public byte micCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] micModels;
            /// <summary>
            /// U1 marshals the bool as one byte instead of the default four; nonzero reads as true.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool ACSINetCompatible;
            /// <summary>
            /// micModels ends at 241 and the bool takes 241, so these two bytes put clusterID at
            /// 244, a multiple of four.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] dummy;
            public uint clusterID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] clusterName;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Login_Req_t
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] dummy;
        }

        /// <summary>
        /// 4 bytes; with Pack = 1, sessionId sits unaligned at offset 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Login_Resp_t
        {
            public byte result;
            public ushort sessionId;
            public byte dummy;
        }

        /// <summary>
        /// The same layout as Login_Resp_t.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Login_ACK_t
        {
            public byte result;
            public ushort sessionID;
            public byte dummy;
        }

        /// <summary>
        /// 18 bytes: the 2-byte sessionID first, then four uints from offset 2 with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Config_t
        {
            public ushort sessionID;
            public uint ipAddressStatic;
            public uint ipSubnetMask;
            public uint ipGateway;
            public uint networkFlags;
        }

        /// <summary>
        /// 4 bytes: the result, then three padding bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Config_ack_t
        {
            public byte result;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] dummy;
        }

        /// <summary>
        /// Holds only three MAC bytes plus one padding byte, 4 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Broadcast_t
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] macAddress;
            public byte dummy;
        }

        /// <summary>
        /// 2 bytes, with no padding after the session ID.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Reset_t
        {
            public ushort sessionID;
        }
    }
}
