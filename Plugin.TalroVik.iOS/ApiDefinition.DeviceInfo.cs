using CoreFoundation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace Plugin.TalroVik.iOS
{
    // @interface MPosDeviceInfo : NSObject
    [BaseType(typeof(NSObject))]
    interface MPosDeviceInfo
    {
        // @property (nonatomic) NSString * _Nonnull name;
        [Export("name", ArgumentSemantic.Weak)]
        string Name { get; set; }

        // @property (nonatomic) NSString * _Nonnull macAddress;
        [Export("macAddress", ArgumentSemantic.Weak)]
        string MacAddress { get; set; }

        // @property (nonatomic) NSString * _Nonnull subnetmask;
        [Export("subnetmask", ArgumentSemantic.Weak)]
        string Subnetmask { get; set; }

        // @property (nonatomic) NSString * _Nonnull gateway;
        [Export("gateway", ArgumentSemantic.Weak)]
        string Gateway { get; set; }

        // @property (nonatomic) NSNumber * _Nonnull portNumber;
        [Export("portNumber", ArgumentSemantic.Weak)]
        NSNumber PortNumber { get; set; }

        // @property (nonatomic) NSNumber * _Nonnull dhcp;
        [Export("dhcp", ArgumentSemantic.Weak)]
        NSNumber Dhcp { get; set; }

        // @property (nonatomic) MposInterfaceType interfaceType;
        [Export("interfaceType", ArgumentSemantic.Assign)]
        MposInterfaceType InterfaceType { get; set; }

        // @property (nonatomic) NSData * _Nonnull baudrate;
        [Export("baudrate", ArgumentSemantic.Weak)]
        NSData Baudrate { get; set; }

        // @property (nonatomic) NSString * _Nonnull serialNumber;
        [Export("serialNumber", ArgumentSemantic.Weak)]
        string SerialNumber { get; set; }

        // @property (nonatomic) NSString * _Nonnull address;
        [Export("address", ArgumentSemantic.Weak)]
        string Address { get; set; }

        // @property (nonatomic) NSData * _Null_unspecified http;
        [Export("http", ArgumentSemantic.Weak)]
        NSData Http { get; set; }

        // @property (nonatomic) NSNumber * _Nonnull inactivityTime;
        [Export("inactivityTime", ArgumentSemantic.Weak)]
        NSNumber InactivityTime { get; set; }

        // @property (nonatomic) NSString * _Nonnull hardwareRevision;
        [Export("hardwareRevision", ArgumentSemantic.Weak)]
        string HardwareRevision { get; set; }

        // @property (nonatomic) NSString * _Nonnull firmwareRevision;
        [Export("firmwareRevision", ArgumentSemantic.Weak)]
        string FirmwareRevision { get; set; }

        // @property (nonatomic) NSData * _Nonnull fwVersion;
        [Export("fwVersion", ArgumentSemantic.Weak)]
        NSData FwVersion { get; set; }
    }

    // @interface MPosLibVersion : NSObject
    [BaseType(typeof(NSObject))]
    interface MPosLibVersion
    {
        // +(NSString * _Nonnull)getVersionInfo;
        [Static]
        [Export("getVersionInfo")]
        string VersionInfo { get; }
    }
}
