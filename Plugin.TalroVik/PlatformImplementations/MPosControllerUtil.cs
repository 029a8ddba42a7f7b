/*
 * Maps an integer device type to the controller class for that kind of device and passes the
 * device id through, so callers pick a device by number alone. Each supported type builds a new
 * controller on every call, and no controller is cached or shared here.
 */
using System;
using Plugin.TalroVik.Abstractions;

namespace Plugin.TalroVik.PlatformImplementations
{
    /// <summary>
    /// MPosControllerUtil
    /// </summary>
    public class MPosControllerUtil
    {
        /// <summary>
        /// CreateController : the controller for a device type (MPosDeviceType) and device id
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public static MPosControllerDevices CreateController(int deviceType, int deviceId = 0)
        {
            // The cast does not check the range, so any integer converts, and a value that matches
            // no case below falls to the default branch.
            switch ((MPosDeviceType)deviceType)
            {
                case MPosDeviceType.TYPE_PRINTER:
                    // The printer is the one case that receives the converted enum value; every
                    // other controller receives the raw integer.
                    return new MPosDevicePrinterImplementation((MPosDeviceType)deviceType, deviceId);
                case MPosDeviceType.TYPE_BCD:
                    return new MPosControllerBCDImplementation(deviceType, deviceId);
                case MPosDeviceType.TYPE_SCANNER:
                    return new MPosControllerScannerImplementation(deviceType, deviceId);
                case MPosDeviceType.TYPE_USB_SERIAL:
                    return new MPosControllerUSBSerialImplementation(deviceType, deviceId);
                case MPosDeviceType.TYPE_MSR:
                    return new MPosControllerMSRImplementation(deviceType, deviceId);
                case MPosDeviceType.TYPE_NFC:
                    return new MPosControllerNFCImplementation(deviceType, deviceId);
                case MPosDeviceType.TYPE_RFID:
                    return new MPosControllerRFIDImplementation(deviceType, deviceId);
                case MPosDeviceType.TYPE_SCALE:
                    return new MPosControllerScaleImplementation(deviceType, deviceId);
                case MPosDeviceType.TYPE_DALLAS_KEY:
                    return new MPosControllerDallasKeyImplementation(deviceType, deviceId);
                case MPosDeviceType.TYPE_HID:
                    return new MPosControllerHIDImplementation(deviceType, deviceId);
                default:
                    // Any type outside the ten listed cases throws the exception that
                    // MPosLookupUtil.NotImplementedInReferenceAssembly returns, so callers never
                    // get a null controller.
                    throw MPosLookupUtil.NotImplementedInReferenceAssembly();
            }
        }
    }
}
