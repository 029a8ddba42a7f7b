using System;
using Foundation;
using UIKit;
using ObjCRuntime;

namespace Plugin.TalroVik.iOS
{
	// @interface MPosControllerBCD : MPosControllerDevices <MPosControllerBCDEvent>
	[BaseType(typeof(MPosControllerDevices))]
	interface MPosControllerBCD
	{
		// -(MposResult)clearImage:(NSInteger)imageNumber;
		[Export("clearImage:")]
		MposResult ClearImage(nint imageNumber);

		// -(MposResult)clearScreen;
		[Export("clearScreen")]
		MposResult ClearScreen();

		// -(MposResult)displayImage:(NSInteger)imageNumber xPos:(NSInteger)xPos yPos:(NSInteger)yPos;
		[Export("displayImage:xPos:yPos:")]
		MposResult DisplayImage(nint imageNumber, nint xPos, nint yPos);

		// -(MposResult)displayString:(NSString * _Nonnull)data;
		[Export("displayString:")]
		MposResult DisplayString(string data);

		// -(MposResult)displayString:(NSString * _Nonnull)data line:(NSInteger)line;
		[Export("displayString:line:")]
		MposResult DisplayString(string data, nint line);

		// -(MposResult)displayString:(NSString * _Nonnull)data codePage:(NSInteger)codePage internationalCharacterSet:(NSInteger)internationalCharacterSet line:(NSInteger)line;
		[Export("displayString:codePage:internationalCharacterSet:line:")]
		MposResult DisplayString(string data, nint codePage, nint internationalCharacterSet, nint line);

		// -(MposResult)showCursor:(NSInteger)cursor;
		[Export("showCursor:")]
		MposResult ShowCursor(nint cursor);

		// -(MposResult)storeImage:(id _Nonnull)data width:(NSInteger)width imageNumber:(NSInteger)imageNumber;
		[Export("storeImage:width:imageNumber:")]
		MposResult StoreImage(UIImage data, nint width, nint imageNumber);

		// -(MposResult)storeImageFile:(NSString * _Nonnull)fileName width:(NSInteger)width imageNumber:(NSInteger)imageNumber;
		[Export("storeImageFile:width:imageNumber:")]
		MposResult StoreImageFile(string fileName, nint width, nint imageNumber);

		// -(MposResult)storeBase64Image:(NSString * _Nonnull)base64String width:(NSInteger)width imageNumber:(NSInteger)imageNumber;
		[Export("storeBase64Image:width:imageNumber:")]
		MposResult StoreImageWithBase64(string base64String, nint width, nint imageNumber);
	}

	// @interface MPosControllerConfig : MPosControllerDevices <MPosControllerConfigEvent>
	[BaseType(typeof(MPosControllerDevices))]
	interface MPosControllerConfig
	{
		// -(MposResult)addCustomDevice:(MposDeviceType)deviceType vid:(NSString * _Nonnull)vid pid:(NSString * _Nonnull)pid;
		[Export("addCustomDevice:vid:pid:")]
		MposResult AddCustomDevice(MposDeviceType deviceType, string vid, string pid);

		// -(MposResult)deleteCustomDevice:(MposDeviceType)deviceType vid:(NSString * _Nonnull)vid pid:(NSString * _Nonnull)pid;
		[Export("deleteCustomDevice:vid:pid:")]
		MposResult DeleteCustomDevice(MposDeviceType deviceType, string vid, string pid);

		// -(NSString * _Nullable)getBgateSerialNumber;
		[NullAllowed, Export("getBgateSerialNumber")]
		string BgateSerialNumber { get; }

		// -(NSArray * _Nullable)getCustomDevices:(MposDeviceType)deviceType;
		[NullAllowed, Export("getCustomDevices:")]
		string[] GetCustomDevices(MposDeviceType deviceType);

		// -(NSArray<NSNumber *> * _Nullable)searchDevices;
		[NullAllowed, Export("searchDevices")]
		NSNumber[] SearchDevices { get; }

		// -(NSArray<NSNumber *> * _Nullable)getSerialConfig:(NSInteger)deviceId __attribute__((deprecated("")));
		[NullAllowed, Export("getSerialConfig:")]
		NSNumber[] GetSerialConfig(nint deviceId);

		// -(NSArray<NSNumber *> * _Nullable)getSerialConfiguration:(NSInteger)deviceId;
		[NullAllowed, Export("getSerialConfiguration:")]
		NSNumber[] GetSerialConfiguration(nint deviceId);

		// -(NSString * _Nullable)getSerialNumber:(NSInteger)deviceId;
		[NullAllowed, Export("getSerialNumber:")]
		string GetSerialNumber(nint deviceId);

		// -(NSString * _Nullable)getUSBDevice:(NSInteger)deviceId;
		[NullAllowed, Export("getUSBDevice:")]
		string GetUSBDevice(nint deviceId);

		// -(MposResult)reInitCustomDeviceType:(MposDeviceType)deviceType;
		[Export("reInitCustomDeviceType:")]
		MposResult ReInitCustomDeviceType(MposDeviceType deviceType);

		// -(MposResult)setSerialConfiguration:(NSInteger)deviceId baudRate:(NSInteger)baudRate dataBit:(NSInteger)dataBit stopBit:(NSInteger)stopBit parityBit:(NSInteger)parityBit flowControl:(NSInteger)flowControl;
		[Export("setSerialConfiguration:baudRate:dataBit:stopBit:parityBit:flowControl:")]
		MposResult SetSerialConfiguration(nint deviceId, nint baudRate, nint dataBit, nint stopBit, nint parityBit, nint flowControl);
	}

	// @interface MPosControllerDallasKey : MPosControllerDevices <MPosControllerDallasKeyEvent>
	[BaseType(typeof(MPosControllerDevices))]
	interface MPosControllerDallasKey
	{
	}
}
