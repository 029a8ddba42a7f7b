/*
 * Declares Xamarin.iOS binding interfaces from which the binding generator builds C# proxy classes
 * for a native Objective-C printer library. Base types chain through [BaseType]:
 * MPosControllerGeneric derives from NSObject, MPosControllerDevices from MPosControllerGeneric,
 * and MPosControllerLabelPrinter from MPosControllerDevices, so the label printer class inherits
 * everything bound on its ancestors. Each member of the label printer interface is tied by its
 * [Export] selector to one native method, and a call is forwarded to native code with its
 * arguments marshalled. None of these interfaces declares fields, so all state lives on the native
 * object.
 */
using System;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace Plugin.TalroVik.iOS
{
	// @interface MPosControllerGeneric : NSObject
	[BaseType (typeof(NSObject))]
	interface MPosControllerGeneric
	{
	}

	// @interface MPosControllerDevices : MPosControllerGeneric
	[BaseType (typeof(MPosControllerGeneric))]
	interface MPosControllerDevices
	{
	}
	// @interface MPosControllerLabelPrinter : MPosControllerDevices
	[BaseType (typeof(MPosControllerDevices))]
	interface MPosControllerLabelPrinter
	{
		/// <summary>
		/// Each selector must match the native method exactly, including case, with one colon per
		/// argument: this one has ten colons for the ten parameters, and the first argument is the
		/// one before the first colon. A selector the native class lacks is not caught at build
		/// time; it fails only when the method is called. nint is a native-sized integer, 64-bit on
		/// 64-bit devices, which matches NSInteger. Values pass to native code unchanged, because
		/// the binding checks no ranges.
		/// </summary>
		[Export ("drawBarcode1D:xPos:yPos:barcodeType:widthNarrow:widthWide:height:hri:quietZoneWidth:rotation:")]
		MposResult DrawBarcode1D (string data, nint xPos, nint yPos, nint barcodeType, nint widthNarrow, nint widthWide, nint height, nint hri, nint quietZoneWidth, nint rotation);

		/// <summary>
		/// C# bool parameters marshal to Objective-C BOOL, and string parameters such as data and
		/// optionalID marshal to NSString.
		/// </summary>
		[Export ("drawBarcodeAztec:xPos:yPos:size:extendedChannel:eccLevel:menuSymbol:numberOfSymbols:optionalID:rotation:")]
		MposResult DrawBarcodeAztec (string data, nint xPos, nint yPos, nint size, bool extendedChannel, nint eccLevel, bool menuSymbol, nint numberOfSymbols, string optionalID, nint rotation);

		[Export ("drawBarcodeCodaBlock:xPos:yPos:widthNarrow:widthWide:height:securityLevel:dataColumns:mode:rowsToEncode:")]
		MposResult DrawBarcodeCodaBlock (string data, nint xPos, nint yPos, nint widthNarrow, nint widthWide, nint height, bool securityLevel, nint dataColumns, char mode, nint rowsToEncode);

		[Export ("drawBarcodeCode49:xPos:yPos:widthNarrow:widthWide:height:hri:startingMode:rotation:")]
		MposResult DrawBarcodeCode49 (string data, nint xPos, nint yPos, nint widthNarrow, nint widthWide, nint height, nint hri, nint startingMode, nint rotation);

		[Export ("drawBarcodeDataMatrix:xPos:yPos:size:reverse:rotation:")]
		MposResult DrawBarcodeDataMatrix (string data, nint xPos, nint yPos, nint size, bool reverse, nint rotation);

		[Export ("drawBarcodeIMB:xPos:yPos:hri:rotation:")]
		MposResult DrawBarcodeIMB (string data, nint xPos, nint yPos, bool hri, nint rotation);

		[Export ("drawBarcodeMSI:xPos:yPos:widthNarrow:widthWide:height:checkDigit:printCheckDigit:hri:rotation:")]
		MposResult DrawBarcodeMSI (string data, nint xPos, nint yPos, nint widthNarrow, nint widthWide, nint height, nint checkDigit, bool printCheckDigit, nint hri, nint rotation);

		[Export ("drawBarcodeMaxiCode:xPos:yPos:mode:")]
		MposResult DrawBarcodeMaxiCode (string data, nint xPos, nint yPos, nint mode);

		[Export ("drawBarcodeMicroPDF:xPos:yPos:moduleWidth:height:mode:rotation:")]
		MposResult DrawBarcodeMicroPDF (string data, nint xPos, nint yPos, nint moduleWidth, nint height, nint mode, nint rotation);

		[Export ("drawBarcodePDF417:xPos:yPos:maximumRowCount:maximumColumnCount:errorCorrectionLevel:dataCompressionMethod:hri:startPosition:moduleWidth:barHeight:rotation:")]
		MposResult DrawBarcodePDF417 (string data, nint xPos, nint yPos, nint maximumRowCount, nint maximumColumnCount, nint errorCorrectionLevel, nint dataCompressionMethod, bool hri, nint startPosition, nint moduleWidth, nint barHeight, nint rotation);

		[Export ("drawBarcodePlessey:xPos:yPos:widthNarrow:widthWide:height:printCheckDigit:hri:rotation:")]
		MposResult DrawBarcodePlessey (string data, nint xPos, nint yPos, nint widthNarrow, nint widthWide, nint height, bool printCheckDigit, nint hri, nint rotation);

		[Export ("drawBarcodeQRCode:xPos:yPos:size:model:eccLevel:rotation:")]
		MposResult DrawBarcodeQRCode (string data, nint xPos, nint yPos, nint size, nint model, nint eccLevel, nint rotation);

		[Export ("drawBarcodeRSS:xPos:yPos:barcodeType:magnification:separatorHeight:height:segmentWidth:rotation:")]
		MposResult DrawBarcodeRSS (string data, nint xPos, nint yPos, nint barcodeType, nint magnification, nint separatorHeight, nint height, nint segmentWidth, nint rotation);

		[Export ("drawBarcodeTLC39:xPos:yPos:widthNarrow:widthWide:height:rowHeightOfMicroPDF417:narrowWidthOfMicroPDF417:rotation:")]
		MposResult DrawBarcodeTLC39 (string data, nint xPos, nint yPos, nint widthNarrow, nint widthWide, nint height, nint rowHeightOfMicroPDF417, nint narrowWidthOfMicroPDF417, nint rotation);

		/// <summary>
		/// Takes the image as base64 text, like the two DrawImageWithBase64 overloads further down.
		/// Its selector uses the threshold, ditheringType and compressType labels, so it is a
		/// separate native method and not an overload of those.
		/// </summary>
		[Export ("drawBase64Image:xPos:yPos:width:threshold:ditheringType:compressType:")]
		MposResult DrawBase64Image (string base64String, nint xPos, nint yPos, nint width, nint threshold, nint ditheringType, nint compressType);

		[Export ("drawBlock:startPosY:endPosX:endPosY:option:thickness:")]
		MposResult DrawBlock (nint startPosX, nint startPosY, nint endPosX, nint endPosY, char option, nint thickness);

		[Export ("drawCircle:startPosY:size:multiplier:")]
		MposResult DrawCircle (nint startPosX, nint startPosY, nint size, nint multiplier);

		/// <summary>
		/// DrawImage has four C# overloads, and each one is bound to its own selector. C# overload
		/// resolution therefore decides which native method runs. This four-argument form takes
		/// only position and width.
		/// </summary>
		[Export ("drawImage:xPos:yPos:width:")]
		MposResult DrawImage (UIImage image, nint xPos, nint yPos, nint width);

		/// <summary>
		/// The three seven-argument DrawImage overloads differ only in the types of their last
		/// three parameters. DrawImage(img, 0, 0, 400, 50, true, false) binds to this
		/// brightness/isDithering/isCompress selector. DrawImage(img, 0, 0, 400, 50, 1, true) picks
		/// the compressType/isDithering one. DrawImage(img, 0, 0, 400, 128, 0, 1) can only match
		/// the threshold/ditheringType/compressType form, because an int literal converts
		/// implicitly to nint but never to bool.
		/// </summary>
		[Export ("drawImage:xPos:yPos:width:brightness:isDithering:isCompress:")]
		MposResult DrawImage (UIImage image, nint xPos, nint yPos, nint width, nint brightness, bool isDithering, bool isCompress);

		[Export ("drawImage:xPos:yPos:width:brightness:compressType:isDithering:")]
		MposResult DrawImage (UIImage image, nint xPos, nint yPos, nint width, nint brightness, nint compressType, bool isDithering);

		[Export ("drawImage:xPos:yPos:width:threshold:ditheringType:compressType:")]
		MposResult DrawImage (UIImage image, nint xPos, nint yPos, nint width, nint threshold, nint ditheringType, nint compressType);

		/// <summary>
		/// The DrawImageFile overloads follow the same three-way split as DrawImage, but take a
		/// file path string instead of a UIImage. The same type-based overload resolution chooses
		/// the selector.
		/// </summary>
		[Export ("drawImageFile:xPos:yPos:width:brightness:isDithering:isCompress:")]
		MposResult DrawImageFile (string filePath, nint xPos, nint yPos, nint width, nint brightness, bool isDithering, bool isCompress);

		[Export ("drawImageFile:xPos:yPos:width:brightness:compressType:isDithering:")]
		MposResult DrawImageFile (string filePath, nint xPos, nint yPos, nint width, nint brightness, nint compressType, bool isDithering);

		[Export ("drawImageFile:xPos:yPos:width:threshold:ditheringType:compressType:")]
		MposResult DrawImageFile (string filename, nint xPos, nint yPos, nint width, nint threshold, nint ditheringType, nint compressType);

		[Export ("drawImageWithBase64:xPos:yPos:width:brightness:isDithering:isCompress:")]
		MposResult DrawImageWithBase64 (string base64String, nint xPos, nint yPos, nint width, nint brightness, bool isDithering, bool isCompress);

		[Export ("drawImageWithBase64:xPos:yPos:width:brightness:compressType:isDithering:")]
		MposResult DrawImageWithBase64 (string base64String, nint xPos, nint yPos, nint width, nint brightness, nint compressType, bool isDithering);

		/// <summary>
		/// The position labels here are posX:posY: rather than xPos:yPos:. The selector has to keep
		/// the native spelling, whatever the C# parameter names are.
		/// </summary>
		[Export ("drawPDFFile:posX:posY:width:pageNumber:threshold:ditheringType:compressType:")]
		MposResult DrawPDFFile (string filename, nint posX, nint posY, nint width, nint pageNumber, nint threshold, nint ditheringType, nint compressType);

		[Export ("drawTextDeviceFont:xPos:yPos:fontSelection:fontWidth:fontHeight:rightSpace:rotation:reverse:bold:rightToLeft:alignment:")]
		MposResult DrawTextDeviceFont (string data, nint xPos, nint yPos, char fontSelection, nint fontWidth, nint fontHeight, nint rightSpace, nint rotation, bool reverse, bool bold, bool rightToLeft, nint alignment);

		[Export ("drawTextVectorFont:xPos:yPos:fontSelection:fontWidth:fontHeight:rightSpace:rotation:reverse:bold:italic:rightToLeft:alignment:")]
		MposResult DrawTextVectorFont (string data, nint xPos, nint yPos, char fontSelection, nint fontWidth, nint fontHeight, nint rightSpace, nint rotation, bool reverse, bool bold, bool italic, bool rightToLeft, nint alignment);

		/// <summary>
		/// A selector with no colon takes no arguments. The returned NSString arrives as a C#
		/// string.
		/// </summary>
		[Export ("getFirmwareVersion")]
		string GetFirmwareVersion();

		[Export ("getMaxWidth")]
		nint GetMaxWidth();

		[Export ("GetModelName")]
		string GetModelName();

		[Export ("getPrinterDPI")]
		nint GetPrinterDPI();

		[Export ("getStatisticsData:")]
		string GetStatisticsData(nint info);

		/// <summary>
		/// The array holds NSNumber objects, not integers. Callers read each value through an
		/// accessor such as NIntValue or Int32Value.
		/// </summary>
		[Export ("getSupportedSpeeds")]
		NSArray<NSNumber> GetSupportedSpeeds();

		[Export ("printBuffer:")]
		MposResult PrintBuffer(nint numberOfCopies);

		/// <summary>
		/// Sends bytes that are already formatted, as NSData. A C# byte[] can be wrapped with
		/// NSData.FromArray before the call.
		/// </summary>
		[Export ("printRawData:")]
		MposResult PrintRawData(NSData rawData);

		[Export ("setAutoCutter:cuttingPeriod:")]
		MposResult SetAutoCutter(bool enableAutoCutter, nint cuttingPeriod);

		[Export ("setBackFeedOption:stepQuantity:")]
		MposResult SetBackFeedOption(bool enable, nint stepQuantity);

		[Export ("setBufferMode:")]
		MposResult SetBufferMode(bool doubleBuffer);

		[Export ("setCharacterset:internationalCharset:")]
		MposResult SetCharacterset(nint characterset, nint internationalCharset);

		[Export ("setCuttingPosition:")]
		MposResult SetCuttingPosition(nint cuttiongPosition);

		[Export ("setDensity:")]
		MposResult SetDensity(nint density);

		/// <summary>
		/// Takes four values in one call: label length, gap length, a media type char and an offset
		/// length, in the order the selector labels them.
		/// </summary>
		[Export ("setLength:gapLength:mediaType:offsetLength:")]
		MposResult SetLength(nint labelLength, nint gapLength, char mediaType, nint offsetLength);

		[Export ("setMargin:verticalMargin:")]
		MposResult SetMargin(nint horizontalMargin, nint verticalMargin);

		[Export ("setOffset:")]
		MposResult SetOffset(nint offset);

		[Export ("setOrientation:")]
		MposResult SetOrientation(char orientation);

		[Export ("setPrintingType:")]
		MposResult SetPrintingType(char printingType);

		[Export ("setSpeed:")]
		MposResult SetSpeed(nint speed);

		[Export ("setTextEncoding:")]
		MposResult SetTextEncoding(nint textEncoding);

		[Export ("setWidth:")]
		MposResult SetWidth(nint labelWidth);

		/// <summary>
		/// The RFID members keep lower-case C# names that match their selectors, so C# callers use
		/// calibrateRFID, lockRFID and the rest exactly as written here.
		/// </summary>
		[Export ("calibrateRFID")]
		MposResult calibrateRFID();

		[Export ("lockRFID")]
		MposResult lockRFID();

		/// <summary>
		/// Passes the total size as a number and the field sizes as a single string. The binding
		/// does not parse or check that string.
		/// </summary>
		[Export ("setEPCDataStructure:fieldSizes:")]
		MposResult setEPCDataStructure(nint totalSize, string fieldSizes);

		/// <summary>
		/// The four password strings go in selector order: old access, old kill, new access, new
		/// kill. Swapping two arguments of the same type still compiles, so the compiler cannot
		/// catch a mix-up here.
		/// </summary>
		[Export ("setRFIDPassword:oldKillPwd:newAccessPwd:newKillPwd:")]
		MposResult setRFIDPassword(string oldAccessPwd, string oldKillPwd, string newAccessPwd, string newKillPwd);

		[Export ("setRFIDPosition:")]
		MposResult setRFIDPosition(nint transPosition);

		[Export ("setupRFID:numberOfRetries:numberOfLabel:radioPower:")]
		MposResult setupRFID(nint rfidType, nint numberOfRetries, nint numberOfLabel, nint radioPower);

		/// <summary>
		/// dataLength is passed as given, alongside the data string. This binding does not check it
		/// against the actual length of data.
		/// </summary>
		[Export ("writeRFID:startingBlockNumber:dataLength:data:")]
		MposResult writeRFID(nint dataType, nint startingBlockNumber, nint dataLength, string data);

	}
}
