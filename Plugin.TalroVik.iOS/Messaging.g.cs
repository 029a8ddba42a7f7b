using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Foundation;
using ObjCRuntime;
using Plugin.TalroVik.iOS;

namespace ApiDefinition;

// There is a DllImport for each permutation of each selector call that uses the type of the arguments (params) and return for 
// each selector call.  Not all selector calls available in libobjc.dylib are here.
// (found at /usr/lib/libobjc.dylib on any OSX Mac computer)
internal static class Messaging
{
	internal const string LIBOBJC_DYLIB = "/usr/lib/libobjc.dylib";

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend (IntPtr receiever, IntPtr selector);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper (IntPtr receiever, IntPtr selector);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiever, IntPtr selector, IntPtr arg1);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr (IntPtr receiever, IntPtr selector, IntPtr arg1);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern NativeHandle NativeHandle_objc_msgSend (IntPtr receiver, IntPtr selector);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern NativeHandle NativeHandle_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern NativeHandle NativeHandle_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern NativeHandle NativeHandle_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_IntPtr_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	[return: MarshalAs (UnmanagedType.I1)]
	public static extern bool bool_objc_msgSend (IntPtr receiver, IntPtr selector);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	[return: MarshalAs (UnmanagedType.I1)]
	public static extern bool bool_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_IntPtr_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern void void_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern void void_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern void void_objc_msgSend_bool_bool_bool (IntPtr receiver, IntPtr selector, [MarshalAs (UnmanagedType.I1)] bool arg1, [MarshalAs (UnmanagedType.I1)] bool arg2, [MarshalAs (UnmanagedType.I1)] bool arg3);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern void void_objc_msgSendSuper_bool_bool_bool (IntPtr receiver, IntPtr selector, [MarshalAs (UnmanagedType.I1)] bool arg1, [MarshalAs (UnmanagedType.I1)] bool arg2, [MarshalAs (UnmanagedType.I1)] bool arg3);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_char (IntPtr receiver, IntPtr selector, [MarshalAs (UnmanagedType.U2)] char arg1);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_char (IntPtr receiver, IntPtr selector, [MarshalAs (UnmanagedType.U2)] char arg1);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_bool_IntPtr (IntPtr receiver, IntPtr selector, [MarshalAs (UnmanagedType.I1)] bool arg1, IntPtr arg2);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_bool_IntPtr (IntPtr receiver, IntPtr selector, [MarshalAs (UnmanagedType.I1)] bool arg1, IntPtr arg2);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr_char_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, [MarshalAs (UnmanagedType.U2)] char arg3, IntPtr arg4);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr_char_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, [MarshalAs (UnmanagedType.U2)] char arg3, IntPtr arg4);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_bool (IntPtr receiver, IntPtr selector, [MarshalAs (UnmanagedType.I1)] bool arg1);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_bool (IntPtr receiver, IntPtr selector, [MarshalAs (UnmanagedType.I1)] bool arg1);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_bool_bool (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, [MarshalAs (UnmanagedType.I1)] bool arg6, [MarshalAs (UnmanagedType.I1)] bool arg7);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_bool_bool (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, [MarshalAs (UnmanagedType.I1)] bool arg6, [MarshalAs (UnmanagedType.I1)] bool arg7);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_bool (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, [MarshalAs (UnmanagedType.I1)] bool arg7);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_bool (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, [MarshalAs (UnmanagedType.I1)] bool arg7);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_char_IntPtr_IntPtr_IntPtr_IntPtr_bool_bool_bool_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, [MarshalAs (UnmanagedType.U2)] char arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, [MarshalAs (UnmanagedType.I1)] bool arg9, [MarshalAs (UnmanagedType.I1)] bool arg10, [MarshalAs (UnmanagedType.I1)] bool arg11, IntPtr arg12);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_char_IntPtr_IntPtr_IntPtr_IntPtr_bool_bool_bool_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, [MarshalAs (UnmanagedType.U2)] char arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, [MarshalAs (UnmanagedType.I1)] bool arg9, [MarshalAs (UnmanagedType.I1)] bool arg10, [MarshalAs (UnmanagedType.I1)] bool arg11, IntPtr arg12);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_char_IntPtr_IntPtr_IntPtr_IntPtr_bool_bool_bool_bool_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, [MarshalAs (UnmanagedType.U2)] char arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, [MarshalAs (UnmanagedType.I1)] bool arg9, [MarshalAs (UnmanagedType.I1)] bool arg10, [MarshalAs (UnmanagedType.I1)] bool arg11, [MarshalAs (UnmanagedType.I1)] bool arg12, IntPtr arg13);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_char_IntPtr_IntPtr_IntPtr_IntPtr_bool_bool_bool_bool_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, [MarshalAs (UnmanagedType.U2)] char arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, [MarshalAs (UnmanagedType.I1)] bool arg9, [MarshalAs (UnmanagedType.I1)] bool arg10, [MarshalAs (UnmanagedType.I1)] bool arg11, [MarshalAs (UnmanagedType.I1)] bool arg12, IntPtr arg13);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, IntPtr arg9, IntPtr arg10);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, IntPtr arg9, IntPtr arg10);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_bool_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, [MarshalAs (UnmanagedType.I1)] bool arg8, IntPtr arg9, IntPtr arg10, IntPtr arg11, IntPtr arg12);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_bool_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, [MarshalAs (UnmanagedType.I1)] bool arg8, IntPtr arg9, IntPtr arg10, IntPtr arg11, IntPtr arg12);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_bool_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, [MarshalAs (UnmanagedType.I1)] bool arg5, IntPtr arg6);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_bool_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, [MarshalAs (UnmanagedType.I1)] bool arg5, IntPtr arg6);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_bool_IntPtr_bool_IntPtr_NativeHandle_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, [MarshalAs (UnmanagedType.I1)] bool arg5, IntPtr arg6, [MarshalAs (UnmanagedType.I1)] bool arg7, IntPtr arg8, NativeHandle arg9, IntPtr arg10);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_bool_IntPtr_bool_IntPtr_NativeHandle_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, [MarshalAs (UnmanagedType.I1)] bool arg5, IntPtr arg6, [MarshalAs (UnmanagedType.I1)] bool arg7, IntPtr arg8, NativeHandle arg9, IntPtr arg10);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, IntPtr arg9);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, IntPtr arg9);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_bool_IntPtr_char_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, [MarshalAs (UnmanagedType.I1)] bool arg7, IntPtr arg8, [MarshalAs (UnmanagedType.U2)] char arg9, IntPtr arg10);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_bool_IntPtr_char_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, [MarshalAs (UnmanagedType.I1)] bool arg7, IntPtr arg8, [MarshalAs (UnmanagedType.U2)] char arg9, IntPtr arg10);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_bool_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, [MarshalAs (UnmanagedType.I1)] bool arg4, IntPtr arg5);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_bool_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, [MarshalAs (UnmanagedType.I1)] bool arg4, IntPtr arg5);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_bool_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, [MarshalAs (UnmanagedType.I1)] bool arg8, IntPtr arg9, IntPtr arg10);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_bool_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, [MarshalAs (UnmanagedType.I1)] bool arg8, IntPtr arg9, IntPtr arg10);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_bool_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, [MarshalAs (UnmanagedType.I1)] bool arg7, IntPtr arg8, IntPtr arg9);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_bool_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, [MarshalAs (UnmanagedType.I1)] bool arg7, IntPtr arg8, IntPtr arg9);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr_char_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, [MarshalAs (UnmanagedType.U2)] char arg5, IntPtr arg6);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_IntPtr_char_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, [MarshalAs (UnmanagedType.U2)] char arg5, IntPtr arg6);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, NativeHandle arg4);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, NativeHandle arg4);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_char_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, [MarshalAs (UnmanagedType.U2)] char arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, IntPtr arg9, IntPtr arg10, IntPtr arg11, IntPtr arg12);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_char_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, [MarshalAs (UnmanagedType.U2)] char arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, IntPtr arg9, IntPtr arg10, IntPtr arg11, IntPtr arg12);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_char_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, [MarshalAs (UnmanagedType.U2)] char arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, IntPtr arg9, IntPtr arg10, IntPtr arg11, IntPtr arg12, IntPtr arg13);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_char_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, [MarshalAs (UnmanagedType.U2)] char arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, IntPtr arg9, IntPtr arg10, IntPtr arg11, IntPtr arg12, IntPtr arg13);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, IntPtr arg9, IntPtr arg10, IntPtr arg11, IntPtr arg12);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, IntPtr arg9, IntPtr arg10, IntPtr arg11, IntPtr arg12);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_NativeHandle_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, NativeHandle arg9, IntPtr arg10);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_NativeHandle_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, NativeHandle arg9, IntPtr arg10);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_char_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, [MarshalAs (UnmanagedType.U2)] char arg9, IntPtr arg10);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_char_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8, [MarshalAs (UnmanagedType.U2)] char arg9, IntPtr arg10);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_MPOS_FONT_ATTRIBUTES (IntPtr receiver, IntPtr selector, NativeHandle arg1, MPOS_FONT_ATTRIBUTES arg2);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_MPOS_FONT_ATTRIBUTES (IntPtr receiver, IntPtr selector, NativeHandle arg1, MPOS_FONT_ATTRIBUTES arg2);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, IntPtr arg8);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_bool_bool (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, [MarshalAs (UnmanagedType.I1)] bool arg5, [MarshalAs (UnmanagedType.I1)] bool arg6);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_bool_bool (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, [MarshalAs (UnmanagedType.I1)] bool arg5, [MarshalAs (UnmanagedType.I1)] bool arg6);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_bool_bool (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, [MarshalAs (UnmanagedType.I1)] bool arg7, [MarshalAs (UnmanagedType.I1)] bool arg8);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_IntPtr_IntPtr_IntPtr_IntPtr_IntPtr_bool_bool (IntPtr receiver, IntPtr selector, NativeHandle arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, IntPtr arg6, [MarshalAs (UnmanagedType.I1)] bool arg7, [MarshalAs (UnmanagedType.I1)] bool arg8);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern void void_objc_msgSend_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern void void_objc_msgSendSuper_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
	public static extern IntPtr IntPtr_objc_msgSend_NativeHandle_NativeHandle_NativeHandle_NativeHandle_IntPtr_IntPtr_IntPtr_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, NativeHandle arg8);

	[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
	public static extern IntPtr IntPtr_objc_msgSendSuper_NativeHandle_NativeHandle_NativeHandle_NativeHandle_IntPtr_IntPtr_IntPtr_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, IntPtr arg5, IntPtr arg6, IntPtr arg7, NativeHandle arg8);

	internal static Assembly this_assembly = typeof (Messaging).Assembly;

}
