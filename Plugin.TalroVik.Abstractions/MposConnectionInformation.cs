using System;

namespace Plugin.TalroVik.Abstractions
{
    /// <summary>
    /// MPOS Connection Information class.
    /// </summary>
    public class MposConnectionInformation
    {
        /// <summary>
        /// Address reads a different field depending on this value, so set it before reading
        /// Address.
        /// </summary>
        public MPosInterfaceType IntefaceType { get; set; }

        /// <summary>
        /// Get / Set the printer Name.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Get the Address of printer.
        /// </summary>
        public String Address
        {
            get
            {
                // Bluetooth and BLE both resolve to MacAddress; BluetoohDeviceId is not consulted
                // here.
                if (IntefaceType == MPosInterfaceType.MPOS_INTERFACE_BLUETOOTH ||
                    IntefaceType == MPosInterfaceType.MPOS_INTERFACE_BLE)
                {
                    return MacAddress;
                }
                else if (IntefaceType == MPosInterfaceType.MPOS_INTERFACE_USB)
                {
                    return USBName;
                }
                else
                {
                    return this.IpAddress + ":" + this.PortNumber;
                }
            }
        }

        /// <summary>
        /// Get / Set the MAC Address.
        /// </summary>
        public String MacAddress { get; set; }

        /// <summary>
        /// Get / Set the IP address.
        /// </summary>
        public String IpAddress { get; set; }

        /// <summary>
        /// Get / Set Port Number.
        /// </summary>
        public String PortNumber { get; set; }

        /// <summary>
        /// Get / Set BluetoohDeviceId for BLE
        /// </summary>
        public string BluetoohDeviceId { get; set; }

        /// <summary>
        /// Get / Set USBName for USB
        /// </summary>
        public string USBName { get; set; }

        /// <summary>
        /// Get / Set ProductName of printer.
        /// </summary>
        public String ProductName { get; set; }
    }
}
