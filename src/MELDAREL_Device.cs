/*
 * Holds the identity, firmware and network data reported for a device, and lets two snapshots of
 * it be compared field by field. The base class keeps each value in a private field behind a
 * property, and several properties are hidden from property grids with Browsable(false).
 * SameValueAs compares the base fields. The timed subclass adds when the device was last seen. The
 * ACSI subclass adds error flags, domain, cluster and microphone data, and SameACSIValueAs runs
 * the base comparison before checking those.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace RalreNor
{
    public class MELDAREL_Device_t : IComparable<MELDAREL_Device_t>
    {
        /// <summary>
        /// Six-byte buffer kept apart from the MACAddress string. Nothing here keeps the two in
        /// step, and neither comparison method looks at this array.
        /// </summary>
        public byte[] MACAddressInByte = new byte[6];
        
        private MELDAREL_Device_Types devModelCode;
        private string devModelText;
        private string devFwVerText;
        private string devFwDateText;
        private string devFwTimeText;
        private string devBootloaderVerText;
        private string serialNumber;
        private string location;
        private string macAddress;

        private IPAddress ipAddressEffective;
        private IPAddress ipAddressStatic;
        private UInt32 networkFlags;
        private IPAddress ipSubnetMask;
        private IPAddress ipGateway;
        /// <summary>
        /// Starts false. It takes part in SameValueAs, so toggling it makes two otherwise equal
        /// snapshots differ.
        /// </summary>
        private bool findMe=false;

        [Browsable(false)]
        public MELDAREL_Device_Types ModelCode { get => devModelCode; set => devModelCode = value; }
        public string ModelText { get => devModelText; set => devModelText = value; }
        public string FirmwareVersion { get => devFwVerText; set => devFwVerText = value; }
        [Browsable(false)]
        public string FirmwareDate { get => devFwDateText; set => devFwDateText = value; }
        [Browsable(false)]
        public string FirmwareTime { get => devFwTimeText; set => devFwTimeText = value; }
        [Browsable(false)]
        public string FirmwareDateAndTime
        {
            get
            {
                // The separator is used only when both parts are non-empty. Date "D" with time "T"
                // gives "D, T". An empty or null time gives just "D", because null strings
                // concatenate as empty.
                string separator = ", ";
                if ((FirmwareDate == null) || (FirmwareDate == "") ||
                    (FirmwareTime == null) || (FirmwareTime == ""))
                {
                    separator = "";
                }
                return FirmwareDate + separator + FirmwareTime;
            }
        }
        public string SerialNumber { get => serialNumber; set => serialNumber = value; }
        public string Location { get => location; set => location = value; }
        public string MACAddress { get => macAddress; set => macAddress = value; }
        public IPAddress IPAddressEffective { get => ipAddressEffective; set => ipAddressEffective = value; }
        public IPAddress IPAddressStatic { get => ipAddressStatic; set => ipAddressStatic = value; }
        public IPAddress SubnetMask { get => ipSubnetMask; set => ipSubnetMask = value; }
        public IPAddress Gateway { get => ipGateway; set => ipGateway = value; }
        [Browsable(false)]
        public uint NetworkFlags { get => networkFlags; set => networkFlags = value; }
        public string bootloaderVersion { get => devBootloaderVerText; set => devBootloaderVerText = value; }
        [Browsable(false)]
        public bool FindMe { get => findMe; set => findMe = value; }
        public int CompareTo(MELDAREL_Device_t other)
        {
            // The arguments are reversed, so the sort is descending by serial number. With this
            // "A" and other "B", the result is positive, so "A" sorts after "B". A null serial on
            // the other device throws.
            return other.serialNumber.CompareTo(this.serialNumber);
        }

        /// <summary>
        /// Checks every listed field without stopping at the first difference and returns true only
        /// if none differ. It does not compare the bootloader version, the byte MAC buffer or
        /// anything defined in subclasses.
        /// </summary>
        public bool SameValueAs(MELDAREL_Device_t device)
        {
            bool isTheSame = true;

            if (device.devFwVerText != devFwVerText)
            {
                isTheSame = false;
            }
            if (device.devFwDateText != devFwDateText)
            {
                isTheSame = false;
            }
            if (device.devFwTimeText != devFwTimeText)
            {
                isTheSame = false;
            }
            if (device.devModelCode != devModelCode)
            {
                isTheSame = false;
            }
            if (device.devModelText != this.ModelText)
            {
                isTheSame = false;
            }
            // The effective and static addresses are compared through ToString. A null address on
            // either side therefore throws instead of counting as a difference.
            if (device.ipAddressEffective.ToString() != ipAddressEffective.ToString())
            {
                isTheSame = false;
            }
            if (device.ipAddressStatic.ToString() != ipAddressStatic.ToString())
            {
                isTheSame = false;
            }
            // Subnet mask and gateway go through object.Equals instead. Two nulls count as equal,
            // and one null counts as different.
            if (!object.Equals(device.ipSubnetMask, ipSubnetMask))
            {
                isTheSame = false;
            }
            if (!object.Equals(device.ipGateway, ipGateway))
            {
                isTheSame = false;
            }
            if (device.location != location)
            {
                isTheSame = false;
            }
            if (device.macAddress != macAddress)
            {
                isTheSame = false;
            }
            if (device.networkFlags != networkFlags)
            {
                isTheSame = false;
            }
            if (device.serialNumber != serialNumber)
            {
                isTheSame = false;
            }
            if (device.findMe != findMe)
            {
                isTheSame = false;
            }
            return isTheSame;
        }
    }

    /// <summary>
    /// Adds last-seen information as both display text and a DateTime. Neither value takes part in
    /// SameValueAs or SameACSIValueAs, so snapshots that differ only in when they were seen still
    /// compare equal.
    /// </summary>
    public class MELDAREL_Device_Timed : MELDAREL_Device_t
    {
        public string lastSeen { get; set; }
        public DateTime lastSeenData { get; set; }
    }

    public class MELDAREL_Device_ACSI : MELDAREL_Device_Timed
    {
        public uint devErrorFlags { get;  set; }
        public uint sysErrorFlags { get; set; }
        public uint devUID { get; set; }
        public uint domainUID { get;  set; }
        public string domainName { get; set; }
        public MELDAREL_Device_Types[] micModels { get; set; }
        public uint clusterID { get; set; }
        public string clusterName { get; set; }
        public byte micCount { get; set; }
        public bool ACSINetCompatible { get; set; }

        /// <summary>
        /// Starts from the base result and then clears it for any differing ACSI field. The whole
        /// device must therefore match for a true result.
        /// </summary>
        public bool SameACSIValueAs(MELDAREL_Device_ACSI device)
        {
            bool isTheSame = SameValueAs(device);
            if (device.devErrorFlags != devErrorFlags)
            {
                isTheSame = false;
            }
            if (device.sysErrorFlags != sysErrorFlags)
            {
                isTheSame = false;
            }
            if (device.devUID != devUID)
            {
                isTheSame = false;
            }
            if (device.domainUID != domainUID)
            {
                isTheSame = false;
            }
            if (device.domainName != domainName)
            {
                isTheSame = false;
            }
            // SequenceEqual compares element by element in order, so the same models in another
            // order count as different. It throws if either array is null.
            if (!device.micModels.SequenceEqual(micModels))
            {
                isTheSame = false;
            }
            if (device.clusterID != clusterID)
            {
                isTheSame = false;
            }
            if (device.clusterName != clusterName)
            {
                isTheSame = false;
            }
            if (device.micCount != micCount)
            {
                isTheSame = false;
            }
            if (device.ACSINetCompatible != ACSINetCompatible)
            {
                isTheSame = false;
            }
            return isTheSame;
        }

    }
}
