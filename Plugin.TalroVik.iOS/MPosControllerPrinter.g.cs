using System;
using ObjCRuntime;
using UIKit;
using Foundation;
using CoreGraphics;
namespace Plugin.TalroVik.iOS{[Register ("MPosControllerPrinter", true)]public class MPosControllerPrinter : MPosControllerDevices {public override ObjCRuntime.NativeHandle ClassHandle { get { return class_ptr; } }//Could not find an implementation of the constructor 'initWithCoder:'.
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
[System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Advanced)]
[Export("init")]
public MPosControllerPrinter () : base (NSObjectFlag.Empty) {
		IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
		if (IsDirectBinding) {
			InitializeHandle (global::ApiDefinition.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
		} else {
			InitializeHandle (global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
		}
	}

[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
[System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Advanced)]
protected MPosControllerPrinter (NSObjectFlag t) : base (t)
{
	IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
}

[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
[System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Advanced)]
protected internal MPosControllerPrinter (ObjCRuntime.NativeHandle handle) : base (handle)
{
	IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
}


// extern int asbEnable (BOOL enable);
[Export ("asbEnable:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult AsbEnable (bool enable)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_bool (this.Handle, Selector.GetHandle ("asbEnable:"), enable);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_bool (this.SuperHandle, Selector.GetHandle ("asbEnable:"), enable);
	}
	return __ret;
}


// extern int checkBattStatus ();
[Export ("checkBattStatus")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual nint CheckBattStatus ()
{
	if (IsDirectBinding) {
		return global::ApiDefinition.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("checkBattStatus"));
	} else {
		return global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("checkBattStatus"));
	}
}


// extern int checkPrinterStatus ();
[Export ("checkPrinterStatus")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual nint CheckPrinterStatus ()
{
	if (IsDirectBinding) {
		return global::ApiDefinition.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("checkPrinterStatus"));
	} else {
		return global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("checkPrinterStatus"));
	}
}


// extern int clearImage (int imageNumber);
[Export ("clearImage:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult ClearImage (nint imageNumber)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("clearImage:"), imageNumber);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("clearImage:"), imageNumber);
	}
	return __ret;
}


// extern int clearScreen ();
[Export ("clearScreen")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult ClearScreen ()
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("clearScreen"));
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("clearScreen"));
	}
	return __ret;
}


// extern int cutPaper (int cutType);
[Export ("cutPaper:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult CutPaper (nint cutType)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("cutPaper:"), cutType);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("cutPaper:"), cutType);
	}
	return __ret;
}


// extern int displayImage (int imageNumber, int xPos, int yPos);
[Export ("displayImage:xPos:yPos:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult DisplayImage (nint imageNumber, nint xPos, nint yPos)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("displayImage:xPos:yPos:"), imageNumber, xPos, yPos);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("displayImage:xPos:yPos:"), imageNumber, xPos, yPos);
	}
	return __ret;
}


// extern int displayString (NSString * _Nonnull data, int codePage, int internationalCharacterSet, int line);
[Export ("displayString:codePage:internationalCharacterSet:line:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult DisplayString (string data, nint codePage, nint internationalCharacterSet, nint line)
{
	if (data == null)
		throw new ArgumentNullException ("data");
	var nsdata = CoreFoundation.CFString.CreateNative (data);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("displayString:codePage:internationalCharacterSet:line:"), nsdata, codePage, internationalCharacterSet, line);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("displayString:codePage:internationalCharacterSet:line:"), nsdata, codePage, internationalCharacterSet, line);
	}
	CoreFoundation.CFString.ReleaseNative (nsdata);
	return __ret;
}


// extern NSString * _Nonnull getFirmwareVersion ();
[Export ("getFirmwareVersion")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual string GetFirmwareVersion ()
{
	if (IsDirectBinding) {
		return CoreFoundation.CFString.FromHandle (global::ApiDefinition.Messaging.NativeHandle_objc_msgSend (this.Handle, Selector.GetHandle ("getFirmwareVersion")));
	} else {
		return CoreFoundation.CFString.FromHandle (global::ApiDefinition.Messaging.NativeHandle_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("getFirmwareVersion")));
	}
}


// extern NSString * _Nonnull GetModelName ();
[Export ("GetModelName")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual string GetModelName ()
{
	if (IsDirectBinding) {
		return CoreFoundation.CFString.FromHandle (global::ApiDefinition.Messaging.NativeHandle_objc_msgSend (this.Handle, Selector.GetHandle ("GetModelName")));
	} else {
		return CoreFoundation.CFString.FromHandle (global::ApiDefinition.Messaging.NativeHandle_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("GetModelName")));
	}
}


// extern NSString * _Nonnull getStatisticsData (int info);
[Export ("getStatisticsData:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual string GetStatisticsData (nint info)
{
	if (IsDirectBinding) {
		return CoreFoundation.CFString.FromHandle (global::ApiDefinition.Messaging.NativeHandle_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("getStatisticsData:"), info));
	} else {
		return CoreFoundation.CFString.FromHandle (global::ApiDefinition.Messaging.NativeHandle_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("getStatisticsData:"), info));
	}
}


// extern NSString * _Nonnull getTrack1Data ();
[Export ("getTrack1Data")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual string GetTrack1Data ()
{
	if (IsDirectBinding) {
		return CoreFoundation.CFString.FromHandle (global::ApiDefinition.Messaging.NativeHandle_objc_msgSend (this.Handle, Selector.GetHandle ("getTrack1Data")));
	} else {
		return CoreFoundation.CFString.FromHandle (global::ApiDefinition.Messaging.NativeHandle_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("getTrack1Data")));
	}
}


// extern NSString * _Nonnull getTrack2Data ();
[Export ("getTrack2Data")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual string GetTrack2Data ()
{
	if (IsDirectBinding) {
		return CoreFoundation.CFString.FromHandle (global::ApiDefinition.Messaging.NativeHandle_objc_msgSend (this.Handle, Selector.GetHandle ("getTrack2Data")));
	} else {
		return CoreFoundation.CFString.FromHandle (global::ApiDefinition.Messaging.NativeHandle_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("getTrack2Data")));
	}
}


// extern NSString * _Nonnull getTrack3Data ();
[Export ("getTrack3Data")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual string GetTrack3Data ()
{
	if (IsDirectBinding) {
		return CoreFoundation.CFString.FromHandle (global::ApiDefinition.Messaging.NativeHandle_objc_msgSend (this.Handle, Selector.GetHandle ("getTrack3Data")));
	} else {
		return CoreFoundation.CFString.FromHandle (global::ApiDefinition.Messaging.NativeHandle_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("getTrack3Data")));
	}
}


// extern int openDrawer (int pinNumber, int onTimePulse, int offTimePulse);
[Export ("openDrawer:onTimePulse:offTimePulse:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult OpenDrawer (nint pinNumber, nint onTimePulse, nint offTimePulse)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("openDrawer:onTimePulse:offTimePulse:"), pinNumber, onTimePulse, offTimePulse);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("openDrawer:onTimePulse:offTimePulse:"), pinNumber, onTimePulse, offTimePulse);
	}
	return __ret;
}

// extern int openDrawer (int onTimePulse, int offTimePulse);
[Export ("openDrawer:offTimePulse:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult OpenDrawer (nint onTimePulse, nint offTimePulse)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("openDrawer:offTimePulse:"), onTimePulse, offTimePulse);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("openDrawer:offTimePulse:"), onTimePulse, offTimePulse);
	}
	return __ret;
}

// extern int openDrawer (int pinNumber);
[Export ("openDrawer:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult OpenDrawer (nint pinNumber)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("openDrawer:"), pinNumber);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("openDrawer:"), pinNumber);
	}
	return __ret;
}


// extern int print1DBarcode (NSString * _Nonnull data, int symbology, int width, int height, int alignment, int textPosition);
[Export ("print1DBarcode:symbology:width:height:alignment:textPosition:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult Print1DBarcode (string data, nint symbology, nint width, nint height, nint alignment, nint textPosition)
{
	if (data == null)
		throw new ArgumentNullException ("data");
	var nsdata = CoreFoundation.CFString.CreateNative (data);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("print1DBarcode:symbology:width:height:alignment:textPosition:"), nsdata, symbology, width, height, alignment, textPosition);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("print1DBarcode:symbology:width:height:alignment:textPosition:"), nsdata, symbology, width, height, alignment, textPosition);
	}
	CoreFoundation.CFString.ReleaseNative (nsdata);
	return __ret;
}


// extern int printAztec (NSString * _Nonnull data, int alignment, int moduleSize, int eccLevel, int mode);
[Export ("printAztec:alignment:moduleSize:eccLevel:mode:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintAztec (string data, nint alignment, nint moduleSize, nint eccLevel, nint mode)
{
	if (data == null)
		throw new ArgumentNullException ("data");
	var nsdata = CoreFoundation.CFString.CreateNative (data);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printAztec:alignment:moduleSize:eccLevel:mode:"), nsdata, alignment, moduleSize, eccLevel, mode);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printAztec:alignment:moduleSize:eccLevel:mode:"), nsdata, alignment, moduleSize, eccLevel, mode);
	}
	CoreFoundation.CFString.ReleaseNative (nsdata);
	return __ret;
}


// extern int printBase64Image (NSString * _Nonnull base64string, int width, int alignment, int threshold, int ditheringType, int compressType);
[Export ("printBase64Image:width:alignment:threshold:ditheringType:compressType:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintBase64Image (string base64string, nint width, nint alignment, nint threshold, nint ditheringType, nint compressType)
{
	if (base64string == null)
		throw new ArgumentNullException ("base64string");
	var nsbase64string = CoreFoundation.CFString.CreateNative (base64string);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printBase64Image:width:alignment:threshold:ditheringType:compressType:"), nsbase64string, width, alignment, threshold, ditheringType, compressType);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printBase64Image:width:alignment:threshold:ditheringType:compressType:"), nsbase64string, width, alignment, threshold, ditheringType, compressType);
	}
	CoreFoundation.CFString.ReleaseNative (nsbase64string);
	return __ret;
}


// extern int printBitmap (UIImage * _Nonnull imgObj, int width, int alignment, int brightness, BOOL isDithering, BOOL isCompress);
[Export ("printBitmap:width:alignment:brightness:isDithering:isCompress:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintBitmap (UIImage imgObj, nint width, nint alignment, nint brightness, bool isDithering, bool isCompress)
{
	if (imgObj == null)
		throw new ArgumentNullException ("imgObj");
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_bool_bool (this.Handle, Selector.GetHandle ("printBitmap:width:alignment:brightness:isDithering:isCompress:"), imgObj.Handle, width, alignment, brightness, isDithering, isCompress);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_bool_bool (this.SuperHandle, Selector.GetHandle ("printBitmap:width:alignment:brightness:isDithering:isCompress:"), imgObj.Handle, width, alignment, brightness, isDithering, isCompress);
	}
	return __ret;
}


// extern int printBitmapFile (NSString * _Nonnull filePath, int width, int alignment, int brightness, BOOL isDithering, BOOL isCompress);
[Export ("printBitmapFile:width:alignment:brightness:isDithering:isCompress:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintBitmapFile (string filePath, nint width, nint alignment, nint brightness, bool isDithering, bool isCompress)
{
	if (filePath == null)
		throw new ArgumentNullException ("filePath");
	var nsfilePath = CoreFoundation.CFString.CreateNative (filePath);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_bool_bool (this.Handle, Selector.GetHandle ("printBitmapFile:width:alignment:brightness:isDithering:isCompress:"), nsfilePath, width, alignment, brightness, isDithering, isCompress);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_bool_bool (this.SuperHandle, Selector.GetHandle ("printBitmapFile:width:alignment:brightness:isDithering:isCompress:"), nsfilePath, width, alignment, brightness, isDithering, isCompress);
	}
	CoreFoundation.CFString.ReleaseNative (nsfilePath);
	return __ret;
}


// extern int printBitmapWithBase64 (NSString * _Nonnull base64String, int width, int alignment, int brightness, BOOL isDithering, BOOL isCompress);
[Export ("printBitmapWithBase64:width:alignment:brightness:isDithering:isCompress:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintBitmapWithBase64 (string base64String, nint width, nint alignment, nint brightness, bool isDithering, bool isCompress)
{
	if (base64String == null)
		throw new ArgumentNullException ("base64String");
	var nsbase64String = CoreFoundation.CFString.CreateNative (base64String);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_bool_bool (this.Handle, Selector.GetHandle ("printBitmapWithBase64:width:alignment:brightness:isDithering:isCompress:"), nsbase64String, width, alignment, brightness, isDithering, isCompress);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_bool_bool (this.SuperHandle, Selector.GetHandle ("printBitmapWithBase64:width:alignment:brightness:isDithering:isCompress:"), nsbase64String, width, alignment, brightness, isDithering, isCompress);
	}
	CoreFoundation.CFString.ReleaseNative (nsbase64String);
	return __ret;
}


// extern int printBox (int x1, int y1, int x2, int y2, int thickness);
[Export ("printBox:y1:x2:y2:thickness:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintBox (nint x1, nint y1, nint x2, nint y2, nint thickness)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printBox:y1:x2:y2:thickness:"), x1, y1, x2, y2, thickness);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printBox:y1:x2:y2:thickness:"), x1, y1, x2, y2, thickness);
	}
	return __ret;
}


// extern int printCompositeSymbology (NSString * _Nonnull data, NSString * _Nonnull cData, int symbol, int cSymbol, int alignment, int size);
[Export ("printCompositeSymbology:cData:symbol:cSymbol:alignment:size:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintCompositeSymbology (string data, string cData, nint symbol, nint cSymbol, nint alignment, nint size)
{
	if (data == null)
		throw new ArgumentNullException ("data");
	if (cData == null)
		throw new ArgumentNullException ("cData");
	var nsdata = CoreFoundation.CFString.CreateNative (data);
	var nscData = CoreFoundation.CFString.CreateNative (cData);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printCompositeSymbology:cData:symbol:cSymbol:alignment:size:"), nsdata, nscData, symbol, cSymbol, alignment, size);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printCompositeSymbology:cData:symbol:cSymbol:alignment:size:"), nsdata, nscData, symbol, cSymbol, alignment, size);
	}
	CoreFoundation.CFString.ReleaseNative (nsdata);
	CoreFoundation.CFString.ReleaseNative (nscData);
	return __ret;
}


// extern int printDataMatrix (NSString * _Nonnull data, int alignment, int moduleSize);
[Export ("printDataMatrix:alignment:moduleSize:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintDataMatrix (string data, nint alignment, nint moduleSize)
{
	if (data == null)
		throw new ArgumentNullException ("data");
	var nsdata = CoreFoundation.CFString.CreateNative (data);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printDataMatrix:alignment:moduleSize:"), nsdata, alignment, moduleSize);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printDataMatrix:alignment:moduleSize:"), nsdata, alignment, moduleSize);
	}
	CoreFoundation.CFString.ReleaseNative (nsdata);
	return __ret;
}


// extern int printGS1Databar (NSString * _Nonnull data, int symbol, int alignment, int moduleSize);
[Export ("printGS1Databar:symbol:alignment:moduleSize:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintGS1Databar (string data, nint symbol, nint alignment, nint moduleSize)
{
	if (data == null)
		throw new ArgumentNullException ("data");
	var nsdata = CoreFoundation.CFString.CreateNative (data);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printGS1Databar:symbol:alignment:moduleSize:"), nsdata, symbol, alignment, moduleSize);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printGS1Databar:symbol:alignment:moduleSize:"), nsdata, symbol, alignment, moduleSize);
	}
	CoreFoundation.CFString.ReleaseNative (nsdata);
	return __ret;
}


// extern int printGS1DatabarMobile (NSString * _Nonnull data, NSString * _Nonnull cData, int symbol, int alignment, int moduleWidth, int moduleHeight, int segmentHeight, int separatorHeight);
[Export ("printGS1DatabarMobile:cData:symbol:alignment:moduleWidth:moduleHeight:segmentHeight:separatorHeight:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintGS1DatabarMobile (string data, string cData, nint symbol, nint alignment, nint moduleWidth, nint moduleHeight, nint segmentHeight, nint separatorHeight)
{
	if (data == null)
		throw new ArgumentNullException ("data");
	if (cData == null)
		throw new ArgumentNullException ("cData");
	var nsdata = CoreFoundation.CFString.CreateNative (data);
	var nscData = CoreFoundation.CFString.CreateNative (cData);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printGS1DatabarMobile:cData:symbol:alignment:moduleWidth:moduleHeight:segmentHeight:separatorHeight:"), nsdata, nscData, symbol, alignment, moduleWidth, moduleHeight, segmentHeight, separatorHeight);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printGS1DatabarMobile:cData:symbol:alignment:moduleWidth:moduleHeight:segmentHeight:separatorHeight:"), nsdata, nscData, symbol, alignment, moduleWidth, moduleHeight, segmentHeight, separatorHeight);
	}
	CoreFoundation.CFString.ReleaseNative (nsdata);
	CoreFoundation.CFString.ReleaseNative (nscData);
	return __ret;
}


// extern int printImage (UIImage * _Nonnull image, int width, int alignment, int threshold, int ditheringType, int compressType);
[Export ("printImage:width:alignment:threshold:ditheringType:compressType:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintImage (UIImage image, nint width, nint alignment, nint threshold, nint ditheringType, nint compressType)
{
	if (image == null)
		throw new ArgumentNullException ("image");
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printImage:width:alignment:threshold:ditheringType:compressType:"), image.Handle, width, alignment, threshold, ditheringType, compressType);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printImage:width:alignment:threshold:ditheringType:compressType:"), image.Handle, width, alignment, threshold, ditheringType, compressType);
	}
	return __ret;
}


// extern int printImageFile (NSString * _Nonnull filename, int width, int alignment, int threshold, int ditheringType, int compressType);
[Export ("printImageFile:width:alignment:threshold:ditheringType:compressType:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintImageFile (string filename, nint width, nint alignment, nint threshold, nint ditheringType, nint compressType)
{
	if (filename == null)
		throw new ArgumentNullException ("filename");
	var nsfilename = CoreFoundation.CFString.CreateNative (filename);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printImageFile:width:alignment:threshold:ditheringType:compressType:"), nsfilename, width, alignment, threshold, ditheringType, compressType);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printImageFile:width:alignment:threshold:ditheringType:compressType:"), nsfilename, width, alignment, threshold, ditheringType, compressType);
	}
	CoreFoundation.CFString.ReleaseNative (nsfilename);
	return __ret;
}


// extern int printLine (int x1, int y1, int x2, int y2, int thickness);
[Export ("printLine:y1:x2:y2:thickness:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintLine (nint x1, nint y1, nint x2, nint y2, nint thickness)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printLine:y1:x2:y2:thickness:"), x1, y1, x2, y2, thickness);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printLine:y1:x2:y2:thickness:"), x1, y1, x2, y2, thickness);
	}
	return __ret;
}


// extern int printMaxicode (NSString * _Nonnull data, int mode, int alignment);
[Export ("printMaxicode:mode:alignment:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintMaxicode (string data, nint mode, nint alignment)
{
	if (data == null)
		throw new ArgumentNullException ("data");
	var nsdata = CoreFoundation.CFString.CreateNative (data);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printMaxicode:mode:alignment:"), nsdata, mode, alignment);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printMaxicode:mode:alignment:"), nsdata, mode, alignment);
	}
	CoreFoundation.CFString.ReleaseNative (nsdata);
	return __ret;
}


// extern int printPDF417 (NSString * _Nonnull data, int symbol, int alignment, int columnNumber, int rowNumber, int moduleWidth, int moduleHeight, int eccLevel);
[Export ("printPDF417:symbol:alignment:columnNumber:rowNumber:moduleWidth:moduleHeight:eccLevel:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintPDF417 (string data, nint symbol, nint alignment, nint columnNumber, nint rowNumber, nint moduleWidth, nint moduleHeight, nint eccLevel)
{
	if (data == null)
		throw new ArgumentNullException ("data");
	var nsdata = CoreFoundation.CFString.CreateNative (data);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printPDF417:symbol:alignment:columnNumber:rowNumber:moduleWidth:moduleHeight:eccLevel:"), nsdata, symbol, alignment, columnNumber, rowNumber, moduleWidth, moduleHeight, eccLevel);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printPDF417:symbol:alignment:columnNumber:rowNumber:moduleWidth:moduleHeight:eccLevel:"), nsdata, symbol, alignment, columnNumber, rowNumber, moduleWidth, moduleHeight, eccLevel);
	}
	CoreFoundation.CFString.ReleaseNative (nsdata);
	return __ret;
}


// extern int printPDFFile (NSString * _Nonnull filename, int width, int alignment, int startPage, int endPage, int threshold, int ditheringType, int compressType);
[Export ("printPDFFile:width:alignment:startPage:endPage:threshold:ditheringType:compressType:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintPDFFile (string filename, nint width, nint alignment, nint startPage, nint endPage, nint threshold, nint ditheringType, nint compressType)
{
	if (filename == null)
		throw new ArgumentNullException ("filename");
	var nsfilename = CoreFoundation.CFString.CreateNative (filename);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printPDFFile:width:alignment:startPage:endPage:threshold:ditheringType:compressType:"), nsfilename, width, alignment, startPage, endPage, threshold, ditheringType, compressType);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printPDFFile:width:alignment:startPage:endPage:threshold:ditheringType:compressType:"), nsfilename, width, alignment, startPage, endPage, threshold, ditheringType, compressType);
	}
	CoreFoundation.CFString.ReleaseNative (nsfilename);
	return __ret;
}


// extern int printPdfFile (NSString * _Nonnull filePath, int startPage, int endPage, int width, int alignment, int brightness, BOOL isDithering, BOOL isCompress);
[Export ("printPdfFile:startPage:endPage:width:alignment:brightness:isDithering:isCompress:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintPdfFile (string filePath, nint startPage, nint endPage, nint width, nint alignment, nint brightness, bool isDithering, bool isCompress)
{
	if (filePath == null)
		throw new ArgumentNullException ("filePath");
	var nsfilePath = CoreFoundation.CFString.CreateNative (filePath);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_bool_bool (this.Handle, Selector.GetHandle ("printPdfFile:startPage:endPage:width:alignment:brightness:isDithering:isCompress:"), nsfilePath, startPage, endPage, width, alignment, brightness, isDithering, isCompress);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_bool_bool (this.SuperHandle, Selector.GetHandle ("printPdfFile:startPage:endPage:width:alignment:brightness:isDithering:isCompress:"), nsfilePath, startPage, endPage, width, alignment, brightness, isDithering, isCompress);
	}
	CoreFoundation.CFString.ReleaseNative (nsfilePath);
	return __ret;
}


// extern int printPdfFile (NSString * _Nonnull filename, int width, int alignment, int startPage, int endPage, int threshold, int ditheringType, int compressType);
[Export ("printPdfFile:width:alignment:startPage:endPage:threshold:ditheringType:compressType:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintPdfFile (string filename, nint width, nint alignment, nint startPage, nint endPage, nint threshold, nint ditheringType, nint compressType)
{
	if (filename == null)
		throw new ArgumentNullException ("filename");
	var nsfilename = CoreFoundation.CFString.CreateNative (filename);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printPdfFile:width:alignment:startPage:endPage:threshold:ditheringType:compressType:"), nsfilename, width, alignment, startPage, endPage, threshold, ditheringType, compressType);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printPdfFile:width:alignment:startPage:endPage:threshold:ditheringType:compressType:"), nsfilename, width, alignment, startPage, endPage, threshold, ditheringType, compressType);
	}
	CoreFoundation.CFString.ReleaseNative (nsfilename);
	return __ret;
}


// extern int printQRCode (NSString * _Nonnull data, int model, int alignment, int moduleSize, int eccLevel);
[Export ("printQRCode:model:alignment:moduleSize:eccLevel:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintQRCode (string data, nint model, nint alignment, nint moduleSize, nint eccLevel)
{
	if (data == null)
		throw new ArgumentNullException ("data");
	var nsdata = CoreFoundation.CFString.CreateNative (data);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printQRCode:model:alignment:moduleSize:eccLevel:"), nsdata, model, alignment, moduleSize, eccLevel);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printQRCode:model:alignment:moduleSize:eccLevel:"), nsdata, model, alignment, moduleSize, eccLevel);
	}
	CoreFoundation.CFString.ReleaseNative (nsdata);
	return __ret;
}


// extern int printText (NSString * _Nonnull string);
[Export ("printText:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintText (string @string)
{
	if (@string == null)
		throw new ArgumentNullException ("string");
	var nsstring = CoreFoundation.CFString.CreateNative (@string);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle (this.Handle, Selector.GetHandle ("printText:"), nsstring);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle (this.SuperHandle, Selector.GetHandle ("printText:"), nsstring);
	}
	CoreFoundation.CFString.ReleaseNative (nsstring);
	return __ret;
}

// extern int printText (NSString * _Nonnull string, MPOS_FONT_ATTRIBUTES* fontAttributes);
[Export ("printText:fontAttributes:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintText (string @string, MPOS_FONT_ATTRIBUTES fontAttributes)
{
	if (@string == null)
		throw new ArgumentNullException ("string");
	var nsstring = CoreFoundation.CFString.CreateNative (@string);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_MPOS_FONT_ATTRIBUTES (this.Handle, Selector.GetHandle ("printText:fontAttributes:"), nsstring, fontAttributes);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_MPOS_FONT_ATTRIBUTES (this.SuperHandle, Selector.GetHandle ("printText:fontAttributes:"), nsstring, fontAttributes);
	}
	CoreFoundation.CFString.ReleaseNative (nsstring);
	return __ret;
}

// extern int printText (NSString * _Nonnull string, int fontType, int fontWidth, int fontHeight, int bold, int underline, int reverse, int alignment);
[Export ("printText:fontType:fontWidth:fontHeight:bold:underline:reverse:alignment:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult PrintText (string @string, nint fontType, nint fontWidth, nint fontHeight, nint bold, nint underline, nint reverse, nint alignment)
{
	if (@string == null)
		throw new ArgumentNullException ("string");
	var nsstring = CoreFoundation.CFString.CreateNative (@string);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("printText:fontType:fontWidth:fontHeight:bold:underline:reverse:alignment:"), nsstring, fontType, fontWidth, fontHeight, bold, underline, reverse, alignment);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("printText:fontType:fontWidth:fontHeight:bold:underline:reverse:alignment:"), nsstring, fontType, fontWidth, fontHeight, bold, underline, reverse, alignment);
	}
	CoreFoundation.CFString.ReleaseNative (nsstring);
	return __ret;
}


// extern int setCharacterset (int characterset);
[Export ("setCharacterset:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult SetCharacterset (nint characterset)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("setCharacterset:"), characterset);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("setCharacterset:"), characterset);
	}
	return __ret;
}


// extern int setInternationalCharacterset (int characterset);
[Export ("setInternationalCharacterset:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult SetInternationalCharacterset (nint characterset)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("setInternationalCharacterset:"), characterset);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("setInternationalCharacterset:"), characterset);
	}
	return __ret;
}


// extern int setPagemode (int mode);
[Export ("setPagemode:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult SetPagemode (nint mode)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("setPagemode:"), mode);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("setPagemode:"), mode);
	}
	return __ret;
}


// extern int setPagemodeDirection (int direction);
[Export ("setPagemodeDirection:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult SetPagemodeDirection (nint direction)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("setPagemodeDirection:"), direction);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("setPagemodeDirection:"), direction);
	}
	return __ret;
}


// extern int setPagemodePosition (int x, int y);
[Export ("setPagemodePosition:y:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult SetPagemodePosition (nint x, nint y)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("setPagemodePosition:y:"), x, y);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("setPagemodePosition:y:"), x, y);
	}
	return __ret;
}


// extern int setPagemodePrintArea (int x, int y, int width, int height);
[Export ("setPagemodePrintArea:y:width:height:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult SetPagemodePrintArea (nint x, nint y, nint width, nint height)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("setPagemodePrintArea:y:width:height:"), x, y, width, height);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("setPagemodePrintArea:y:width:height:"), x, y, width, height);
	}
	return __ret;
}


// extern int setTextEncoding (int textEncoding);
[Export ("setTextEncoding:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult SetTextEncoding (nint textEncoding)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("setTextEncoding:"), textEncoding);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("setTextEncoding:"), textEncoding);
	}
	return __ret;
}


// extern int showCursor (int cursor);
[Export ("showCursor:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult ShowCursor (nint cursor)
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("showCursor:"), cursor);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("showCursor:"), cursor);
	}
	return __ret;
}


// extern int storeImage (UIImage * _Nonnull data, int width, int imageNumber);
[Export ("storeImage:width:imageNumber:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult StoreImage (UIImage data, nint width, nint imageNumber)
{
	if (data == null)
		throw new ArgumentNullException ("data");
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("storeImage:width:imageNumber:"), data.Handle, width, imageNumber);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("storeImage:width:imageNumber:"), data.Handle, width, imageNumber);
	}
	return __ret;
}


// extern int storeImageFile (NSString * _Nonnull filename, int width, int imageNumber);
[Export ("storeImageFile:width:imageNumber:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult StoreImageFile (string filename, nint width, nint imageNumber)
{
	if (filename == null)
		throw new ArgumentNullException ("filename");
	var nsfilename = CoreFoundation.CFString.CreateNative (filename);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("storeImageFile:width:imageNumber:"), nsfilename, width, imageNumber);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("storeImageFile:width:imageNumber:"), nsfilename, width, imageNumber);
	}
	CoreFoundation.CFString.ReleaseNative (nsfilename);
	return __ret;
}


// extern int storeBase64Image (NSString * _Nonnull base64String, int width, int imageNumber);
[Export ("storeBase64Image:width:imageNumber:")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult StoreImageWithBase64 (string base64String, nint width, nint imageNumber)
{
	if (base64String == null)
		throw new ArgumentNullException ("base64String");
	var nsbase64String = CoreFoundation.CFString.CreateNative (base64String);
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr (this.Handle, Selector.GetHandle ("storeBase64Image:width:imageNumber:"), nsbase64String, width, imageNumber);
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr (this.SuperHandle, Selector.GetHandle ("storeBase64Image:width:imageNumber:"), nsbase64String, width, imageNumber);
	}
	CoreFoundation.CFString.ReleaseNative (nsbase64String);
	return __ret;
}


// extern int msrReady ();
[Export ("msrReady")]
[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
public virtual MposResult msrReady ()
{
	MposResult __ret;
	if (IsDirectBinding) {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("msrReady"));
	} else {
		__ret = (MposResult)global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("msrReady"));
	}
	return __ret;
}

[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
static readonly NativeHandle class_ptr = Class.GetHandle ("MPosControllerPrinter");

}}
