using System.Diagnostics.CodeAnalysis;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace Plugin.TalroVik.iOS
{
	// @interface MPosControllerNFC : MPosControllerDevices
	[BaseType(typeof(MPosControllerDevices))]
	interface MPosControllerNFC
	{
	}
}
