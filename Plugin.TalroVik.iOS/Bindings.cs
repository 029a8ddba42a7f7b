/*
 * Declares Xamarin.iOS binding definitions from which the binding generator produces C# wrappers
 * for native Objective-C printer controller classes. Each BaseType attribute ties an interface to
 * a native class and its parent. Each Export attribute maps a C# method to the Objective-C
 * selector sent at runtime. Calls go straight to the native object and return its MposResult, and
 * the interfaces keep no state of their own.
 */
using Foundation;
using ObjCRuntime;
using System;
using UIKit;

namespace Plugin.TalroVik.iOS
{
	// @interface MPosControllerLabelPrinterBind : MPosControllerLabelPrinter
	[BaseType(typeof(MPosControllerLabelPrinter), Name = "MPosControllerLabelPrinterBind")]
	interface MPosControllerLabelPrinterBind
	{
		/// <summary>
		/// The selector has one colon per parameter, and arguments bind to its parts in order, from
		/// data first to rotation last, so changing either side's order or count breaks the mapping
		/// at runtime.
		/// </summary>
		[Export("drawBarcodeAztec:xPos:yPos:size:extendedChannel:eccLevel:menuSymbol:numberOfSymbols:optionalID:rotation:")]
		MposResult DrawBarcodeAztec(string data, nint xPos, nint yPos, nint size, nint extendedChannel, nint eccLevel, nint menuSymbol, nint numberOfSymbols, string optionalID, nint rotation);

		/// <summary>
		/// Unlike most parameters here, mode is a char rather than nint, and its type must match
		/// the native declaration for marshaling to work.
		/// </summary>
		[Export("drawBarcodeCodaBlock:xPos:yPos:widthNarrow:widthWide:height:securityLevel:dataColumns:mode:rowsToEncode:")]
		MposResult DrawBarcodeCodaBlock(string data, nint xPos, nint yPos, nint widthNarrow, nint widthWide, nint height, nint securityLevel, nint dataColumns, char mode, nint rowsToEncode);

		[Export("drawBarcodeDataMatrix:xPos:yPos:size:reverse:rotation:")]
		MposResult DrawBarcodeDataMatrix(string data, nint xPos, nint yPos, nint size, nint reverse, nint rotation);

		[Export("drawBarcodeIMB:xPos:yPos:hri:rotation:")]
		MposResult DrawBarcodeIMB(string data, nint xPos, nint yPos, nint hri, nint rotation);

		[Export("drawBarcodeMSI:xPos:yPos:widthNarrow:widthWide:height:checkDigit:printCheckDigit:hri:rotation:")]
		MposResult DrawBarcodeMSI(string data, nint xPos, nint yPos, nint widthNarrow, nint widthWide, nint height, nint checkDigit, nint printCheckDigit, nint hri, nint rotation);

		[Export("drawBarcodePDF417:xPos:yPos:maximumRowCount:maximumColumnCount:errorCorrectionLevel:dataCompressionMethod:hri:startPosition:moduleWidth:barHeight:rotation:")]
		MposResult DrawBarcodePDF417(string data, nint xPos, nint yPos, nint maximumRowCount, nint maximumColumnCount, nint errorCorrectionLevel, nint dataCompressionMethod, nint hri, nint startPosition, nint moduleWidth, nint barHeight, nint rotation);

		[Export("drawBarcodePlessey:xPos:yPos:widthNarrow:widthWide:height:printCheckDigit:hri:rotation:")]
		MposResult DrawBarcodePlessey(string data, nint xPos, nint yPos, nint widthNarrow, nint widthWide, nint height, nint printCheckDigit, nint hri, nint rotation);

		/// <summary>
		/// DrawImage, DrawImageFile and DrawImageWithBase64 share the same placement and rendering
		/// arguments and differ only in how the image arrives: as a UIImage, a file path or a
		/// Base64 string.
		/// </summary>
		[Export("drawImage:xPos:yPos:width:brightness:isDithering:isCompress:")]
		MposResult DrawImage(UIImage image, nint xPos, nint yPos, nint width, nint brightness, nint isDithering, nint isCompress);

		[Export("drawImageFile:xPos:yPos:width:brightness:isDithering:isCompress:")]
		MposResult DrawImageFile(string filePath, nint xPos, nint yPos, nint width, nint brightness, nint isDithering, nint isCompress);

		[Export("drawImageWithBase64:xPos:yPos:width:brightness:isDithering:isCompress:")]
		MposResult DrawImageWithBase64(string base64String, nint xPos, nint yPos, nint width, nint brightness, nint isDithering, nint isCompress);

		/// <summary>
		/// Parameters typed nint are native-sized integers, so on/off options such as reverse and
		/// bold are passed as integers, not bool.
		/// </summary>
		[Export("drawTextDeviceFont:xPos:yPos:fontSelection:fontWidth:fontHeight:rightSpace:rotation:reverse:bold:rightToLeft:alignment:")]
		MposResult DrawTextDeviceFont(string data, nint xPos, nint yPos, char fontSelection, nint fontWidth, nint fontHeight, nint rightSpace, nint rotation, nint reverse, nint bold, nint rightToLeft, nint alignment);

		/// <summary>
		/// Same as DrawTextDeviceFont, except that an italic argument sits between bold and
		/// rightToLeft.
		/// </summary>
		[Export("drawTextVectorFont:xPos:yPos:fontSelection:fontWidth:fontHeight:rightSpace:rotation:reverse:bold:italic:rightToLeft:alignment:")]
		MposResult DrawTextVectorFont(string data, nint xPos, nint yPos, char fontSelection, nint fontWidth, nint fontHeight, nint rightSpace, nint rotation, nint reverse, nint bold, nint italic, nint rightToLeft, nint alignment);

		[Export("setAutoCutter:cuttingPeriod:")]
		MposResult SetAutoCutter(nint enableAutoCutter, nint cuttingPeriod);

		[Export("setBackFeedOption:stepQuantity:")]
		MposResult SetBackFeedOption(nint enable, nint stepQuantity);

		[Export("setRewinder:")]
		MposResult SetRewinder(nint enable);
	}

	// @interface MPosControllerMSR : MPosControllerDevices
	[BaseType(typeof(MPosControllerDevices), Name = "MPosControllerMSR")]
	interface MPosControllerMSR
	{
	}
}
