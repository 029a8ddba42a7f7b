using CoreFoundation;
using Foundation;
using ObjCRuntime;
using System;
using UIKit;
using Network;

namespace Plugin.TalroVik.iOS
{
    // @interface MPosLookup : NSObject
    [BaseType(typeof(NSObject))]
    interface MPosLookup
    {
        // -(NSArray<MPosDeviceInfo *> * _Nullable)getDeviceList:(NSInteger)intefaceType;
        [Export("getDeviceList:")]
        MPosDeviceInfo[] GetDeviceList(nint intefaceType);

        // -(MposResult)refreshBluetoothDevicesList:(NSString * _Nonnull)protocolString;
        [Export("refreshBluetoothDevicesList:")]
        MposResult RefreshBluetoothDevicesList(string protocolString);

        // @property (nonatomic, readonly, copy) NSArray<MPosDeviceInfo *> * _Nonnull bluetoothDevicesList;
        // -(NSArray<MPosDeviceInfo *> * _Nonnull)getBluetoothDevicesList __attribute__((warn_unused_result));
        [Export("getBluetoothDevicesList")]
        MPosDeviceInfo[] BluetoothDevicesList { get; }

        // -(MposResult)refreshDeviceList:(NSInteger)intefaceType;
        [Export("refreshDeviceList:")]
        MposResult RefreshDeviceList(nint intefaceType);

        // @property (readonly, nonatomic) MposResult discoverBLEDevices;
        // -(MposResult)discoverBLEDevices __attribute__((warn_unused_result));
        [Export("discoverBLEDevices")]
        MposResult DiscoverBLEDevices { get; }

        // @property (readonly, nonatomic) MposResult discoverNetworkDevices;
        // -(MposResult)discoverNetworkDevices __attribute__((warn_unused_result));
        [Export("discoverNetworkDevices")]
        MposResult DiscoverNetworkDevices { get; }

        // @property (readonly, nonatomic) NSArray<MPosDeviceInfo *> * _Nonnull BLEDevices;
        // -(NSArray<MPosDeviceInfo *> * _Nonnull)getBLEDevices __attribute__((warn_unused_result));
        [Export("getBLEDevices")]
        MPosDeviceInfo[] GetBLEDevices { get; }

        // @property (readonly, nonatomic) NSArray<MPosDeviceInfo *> * _Nonnull BluetoothDevices;
        // -(NSArray<MPosDeviceInfo *> * _Nonnull)getBluetoothDevices __attribute__((warn_unused_result));
        [Export("getBluetoothDevices")]
        MPosDeviceInfo[] GetBluetoothDevices { get; }

        // @property (readonly, nonatomic) NSArray<MPosDeviceInfo *> * _Nonnull networkDevices;
        // -(NSArray<MPosDeviceInfo *> * _Nonnull)getNetworkDevices __attribute__((warn_unused_result));
        [Export("getNetworkDevices")]
        MPosDeviceInfo[] GetNetworkDevices { get; }
    }

    // @interface UDPSetting : NSObject
    [BaseType(typeof(NSObject))]
    interface UDPSetting
    {
        // +(NSArray<MPosDeviceInfo *> * _Nonnull)getNetworkInfos __attribute__((warn_unused_result));
        [Export("getNetworkInfos")]
        [Static]
        MPosDeviceInfo[] GetNetworkInfos();

        /// <summary>
        /// Static class method whose selector has eight colon-terminated parts, which bind to the
        /// eight parameters in the order written. Renaming or reordering a selector part, or
        /// dropping one, breaks the match with the native method, and the call then fails at
        /// runtime with an unrecognized-selector error rather than at build time. Likewise,
        /// useDhcp, portNumber and inActivityTime cross as nint (NSInteger), so the flag is passed
        /// as a number, not a bool. The result is returned as MposResult for the caller to check.
        /// </summary>
        [Export("setNetworkInfo:ipAddress:subnetMask:gateway:useDhcp:portNumber:inactivityTime:systemName:")]
        [Static]
        MposResult SetNetworkInfo(MPosDeviceInfo target, string ipAddress, string subnetMask, string gateway, nint useDhcp, nint portNumber, nint inActivityTime, string systemName);
    }
}
