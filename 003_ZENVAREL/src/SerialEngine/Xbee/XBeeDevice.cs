/*
 * Describes one XBee radio by its 64-bit address, its role in the network, its location relative
 * to this host and its node identifier, and gives it value equality and a display string. Equality
 * needs all four parts to match, with the identifier compared case-insensitively, while the hash
 * uses the address alone, so equal devices always hash alike.
 */
using System;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.Xbee
{
    public class XBeeDevice
    {
        public XBeeDeviceAddress Address { get; private set; }
        public eDeviceType type { get; private set; }
        public eDeviceLocation location { get; private set; }
        public string sNodeIdentifier { get; private set; }

        /// <summary>
        /// The int becomes the low 32 bits of the address, and the high 32 bits come from
        /// XBeeConst.SENDER_ADDRESS_HIGH.
        /// </summary>
        public XBeeDevice(int address, eDeviceType devType, eDeviceLocation devLocation, string nodeIdentifier)
        {
            Address = new XBeeDeviceAddress(address);
            type = devType;
            location = devLocation;
            sNodeIdentifier = nodeIdentifier;
        }

        public override bool Equals(object obj)
        {
            // The cast gives the argument the static type XBeeDevice, so the typed overload below
            // is called; null or any other type yields false.
            return this.Equals(obj as XBeeDevice);
        }

        public override int GetHashCode()
        {
            return Address.GetHashCode();
        }

        public bool Equals(XBeeDevice TestDevice)
        {
            if (TestDevice == null)
                return false;
            bool b_EqualsNodeDescriptor =
                string.Equals(
                    this.sNodeIdentifier,
                    TestDevice.sNodeIdentifier,
                    StringComparison.OrdinalIgnoreCase);

            return this.Address.Equals(TestDevice.Address)
                && type == TestDevice.type
                && location == TestDevice.location
                && b_EqualsNodeDescriptor;
        }

        public override string ToString()
        {
            string sType;
            if (type == eDeviceType.EndDevice)
                sType = "End Device";
            else
                sType = type.ToString();

            string sLocation = location.ToString();

            // A device marked NotPresent in either role or location is shown by its address alone.
            if (type == eDeviceType.NotPresent ||
                    location == eDeviceLocation.NotPresent)
            {
                return Address.ToString();
            }

            // For example "0013A200 40A1B2C3  (Remote Router - NODE1)", where the doubled space
            // comes from the trailing space in the address string.
            return string.Format("{0} ({1} {2} - {3})",
                        Address.ToString(), sLocation, sType, sNodeIdentifier);
        }
    }

    public enum eDeviceLocation
    {
        Unknown,
        Local,
        Remote,
        NotPresent,
        /// <summary>
        /// The local device that answers commands: the first to answer a node discovery.
        /// </summary>
        LocalCommandMaster,
        LocalCommandAvailable,
        /// <summary>
        /// Alias with the same value as LocalCommandMaster, so the two compare equal.
        /// </summary>
        southbound = LocalCommandMaster,
    }

    public enum eDeviceType
    {
        Unknown,
        Coordinator,
        Router,
        EndDevice,
        NotPresent,
    }
}
