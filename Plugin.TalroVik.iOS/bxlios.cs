/*
 * Exposes three native Objective-C classes, MPosControllerDevices, MPosControllerDotPrinter and
 * MPosControllerHID, to C# as NSObject wrappers. Each method or property getter sends one
 * Objective-C message, named by its Export selector, to the wrapped native object and converts the
 * reply: integer replies are cast to MposResult or returned as nint, booleans pass straight
 * through, and strings go through CFString. Every instance member chooses between objc_msgSend on
 * Handle and objc_msgSendSuper on SuperHandle using IsDirectBinding, which each constructor sets
 * before any message is sent. The two subclasses add only constructors and their own class handle,
 * so they reuse the inherited calls.
 */
using System;
using Foundation;
using ObjCRuntime;
using CoreFoundation;
using UIKit;
using System.ComponentModel;

namespace Plugin.TalroVik.iOS
{
	/// <summary>
	/// Binds this type to the native class of the same name; the true argument marks it as a
	/// wrapper over an existing Objective-C class rather than one to be created from managed code.
	/// </summary>
	[Register ("MPosControllerDevices", true)]
	public unsafe class MPosControllerDevices : NSObject {
		/// <summary>
		/// Looked up by class name once, when the type is first used; ClassHandle reports it and
		/// the static SetEnableLog sends its message to it.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly NativeHandle class_ptr = Class.GetHandle ("MPosControllerDevices");

		/// <summary>
		/// Tells the runtime which native class this wrapper stands for, so each subclass overrides
		/// it with its own handle.
		/// </summary>
		public override NativeHandle ClassHandle => class_ptr;

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[Export ("init")]
		public MPosControllerDevices () : base (NSObjectFlag.Empty)
		{
			// True only when the object's runtime type is declared in the binding assembly itself;
			// a subclass from another assembly gets false, so calls use objc_msgSendSuper and
			// reach this class's native implementation instead of dispatching back into the
			// subclass's exported overrides.
			IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
			if (IsDirectBinding) {
				// The base constructor with NSObjectFlag.Empty leaves initialization to this body,
				// which sends init and hands the returned native pointer to InitializeHandle.
				InitializeHandle (global::ApiDefinition.Messaging.IntPtr_objc_msgSend (this.Handle, global::ObjCRuntime.Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("init")), "init");
			}
		}

		/// <summary>
		/// For subclasses that run their own native init; no message is sent here.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		protected MPosControllerDevices (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps a native object that already exists, so no init is sent; only the dispatch mode is
		/// decided.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		protected internal MPosControllerDevices (NativeHandle handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
		}

		/// <summary>
		/// The timeout is passed through unchanged as a native integer.
		/// </summary>
		[Export ("closeService:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual MposResult CloseService (nint timeout)
		{
			MposResult _retval;
			if (IsDirectBinding) {
				// The native integer reply is cast to MposResult without checking that it names a
				// defined member, so unknown codes come back as raw enum values.
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, global::ObjCRuntime.Selector.GetHandle ("closeService:"), timeout);
			} else {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("closeService:"), timeout);
			}
			return _retval;
		}

		[Export ("directIO:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual MposResult DirectIO (NSData data)
		{
			// Throws ArgumentNullException for null data before any message is sent; only the
			// native handle crosses over.
			var native_data = data.GetNonNullHandle (nameof (data));
			MposResult _retval;
			if (IsDirectBinding) {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSend_NativeHandle (this.Handle, global::ObjCRuntime.Selector.GetHandle ("directIO:"), native_data);
			} else {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_NativeHandle (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("directIO:"), native_data);
			}
			return _retval;
		}

		/// <summary>
		/// deviceID is forwarded as is; IsOpen and DeviceId read the state on the native side
		/// afterwards.
		/// </summary>
		[Export ("openService:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual MposResult OpenService (nint deviceID)
		{
			MposResult _retval;
			if (IsDirectBinding) {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, global::ObjCRuntime.Selector.GetHandle ("openService:"), deviceID);
			} else {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("openService:"), deviceID);
			}
			return _retval;
		}

		[Export ("selectCommandMode:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual MposResult SelectCommandMode (MposCommandMode commandMode)
		{
			MposResult _retval;
			if (IsDirectBinding) {
				// The enum is cast to nint to match the native integer parameter; a member with
				// value 1 is sent as 1.
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, global::ObjCRuntime.Selector.GetHandle ("selectCommandMode:"), (nint) commandMode);
			} else {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("selectCommandMode:"), (nint) commandMode);
			}
			return _retval;
		}

		[Export ("selectInterface:address:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual MposResult SelectInterface (MposInterfaceType interfaceType, string address)
		{
			// Checked before CFString.CreateNative, so a rejected call creates no native string.
			if (address is null)
				throw new ArgumentNullException (nameof (address));
			// The native string is owned by this method and released once the send returns.
			var native_address = CFString.CreateNative (address);
			MposResult _retval;
			if (IsDirectBinding) {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr_NativeHandle (this.Handle, global::ObjCRuntime.Selector.GetHandle ("selectInterface:address:"), (nint) interfaceType, native_address);
			} else {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr_NativeHandle (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("selectInterface:address:"), (nint) interfaceType, native_address);
			}
			CFString.ReleaseNative (native_address);
			return _retval;
		}

		[Export ("setEnableLog:saveFile:saveToHex:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public static void SetEnableLog (bool printLog, bool saveFile, bool saveToHex)
		{
			// Sent to the class object rather than to an instance, so it needs no instance and no
			// direct-or-super choice.
			global::ApiDefinition.Messaging.void_objc_msgSend_bool_bool_bool (class_ptr, global::ObjCRuntime.Selector.GetHandle ("setEnableLog:saveFile:saveToHex:"), printLog, saveFile, saveToHex);
		}

		[Export ("setReadMode:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual MposResult SetReadMode (nint mode)
		{
			MposResult _retval;
			if (IsDirectBinding) {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, global::ObjCRuntime.Selector.GetHandle ("setReadMode:"), mode);
			} else {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("setReadMode:"), mode);
			}
			return _retval;
		}

		[Export ("setReadModeUsbPeripheral:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual MposResult SetReadModeUsbPeripheral (nint mode)
		{
			MposResult _retval;
			if (IsDirectBinding) {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, global::ObjCRuntime.Selector.GetHandle ("setReadModeUsbPeripheral:"), mode);
			} else {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("setReadModeUsbPeripheral:"), mode);
			}
			return _retval;
		}

		[Export ("setTimeout:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual MposResult SetTimeout (nint timeoutInSecond)
		{
			MposResult _retval;
			if (IsDirectBinding) {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, global::ObjCRuntime.Selector.GetHandle ("setTimeout:"), timeoutInSecond);
			} else {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("setTimeout:"), timeoutInSecond);
			}
			return _retval;
		}

		[Export ("setTransaction:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual MposResult SetTransaction (nint mode)
		{
			MposResult _retval;
			if (IsDirectBinding) {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, global::ObjCRuntime.Selector.GetHandle ("setTransaction:"), mode);
			} else {
				_retval = (MposResult) global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("setTransaction:"), mode);
			}
			return _retval;
		}

		[Export ("setKeepNetworkConnection:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void setKeepNetworkConnection (nint enable)
		{
			if (IsDirectBinding) {
				global::ApiDefinition.Messaging.void_objc_msgSend_IntPtr (this.Handle, global::ObjCRuntime.Selector.GetHandle ("setKeepNetworkConnection:"), enable);
			} else {
				global::ApiDefinition.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("setKeepNetworkConnection:"), enable);
			}
		}

		/// <summary>
		/// Each read sends getDeviceId; no value is cached on the managed side.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual nint DeviceId {
			[Export ("getDeviceId")]
			get {
				if (IsDirectBinding) {
					return global::ApiDefinition.Messaging.IntPtr_objc_msgSend (this.Handle, global::ObjCRuntime.Selector.GetHandle ("getDeviceId"));
				} else {
					return global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("getDeviceId"));
				}
			}
		}

		/// <summary>
		/// Each read asks the native object again, so the result follows opens and closes made
		/// through OpenService and CloseService.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual bool IsOpen {
			[Export ("isOpen")]
			get {
				if (IsDirectBinding) {
					return global::ApiDefinition.Messaging.bool_objc_msgSend (this.Handle, global::ObjCRuntime.Selector.GetHandle ("isOpen"));
				} else {
					return global::ApiDefinition.Messaging.bool_objc_msgSendSuper (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("isOpen"));
				}
			}
		}

		/// <summary>
		/// Read fresh from the native isUSBPeripheralPrinter selector on every access.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual bool IsUSBPeripheralPrinter {
			[Export ("isUSBPeripheralPrinter")]
			get {
				if (IsDirectBinding) {
					return global::ApiDefinition.Messaging.bool_objc_msgSend (this.Handle, global::ObjCRuntime.Selector.GetHandle ("isUSBPeripheralPrinter"));
				} else {
					return global::ApiDefinition.Messaging.bool_objc_msgSendSuper (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("isUSBPeripheralPrinter"));
				}
			}
		}

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual string NotificationKey {
			[Export ("getNotificationKey")]
			get {
				if (IsDirectBinding) {
					// CFString.FromHandle copies the native string into a new managed string on
					// each read.
					return CFString.FromHandle (global::ApiDefinition.Messaging.NativeHandle_objc_msgSend (this.Handle, global::ObjCRuntime.Selector.GetHandle ("getNotificationKey")));
				} else {
					return CFString.FromHandle (global::ApiDefinition.Messaging.NativeHandle_objc_msgSendSuper (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("getNotificationKey")));
				}
			}
		}

		/// <summary>
		/// Returned as a raw nint, unlike the methods above, which cast their replies to
		/// MposResult.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual nint Result {
			[Export ("getResult")]
			get {
				if (IsDirectBinding) {
					return global::ApiDefinition.Messaging.IntPtr_objc_msgSend (this.Handle, global::ObjCRuntime.Selector.GetHandle ("getResult"));
				} else {
					return global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("getResult"));
				}
			}
		}
	}

	/// <summary>
	/// Derives from MPosControllerPrinter and binds the native MPosControllerDotPrinter class; all
	/// its calls are inherited.
	/// </summary>
	[Register ("MPosControllerDotPrinter", true)]
	public unsafe class MPosControllerDotPrinter : MPosControllerPrinter {
		/// <summary>
		/// Its own class handle, so instances created here are allocated as the native
		/// MPosControllerDotPrinter class.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly NativeHandle class_ptr = Class.GetHandle ("MPosControllerDotPrinter");

		public override NativeHandle ClassHandle => class_ptr;

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[Export ("init")]
		public MPosControllerDotPrinter () : base (NSObjectFlag.Empty)
		{
			// Set here as well as in the base chain, since the NSObjectFlag base constructor
			// leaves it to this body.
			IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
			if (IsDirectBinding) {
				// Sends init to the object allocated for this class and takes the returned pointer
				// as the wrapper's handle.
				InitializeHandle (global::ApiDefinition.Messaging.IntPtr_objc_msgSend (this.Handle, global::ObjCRuntime.Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("init")), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		protected MPosControllerDotPrinter (NSObjectFlag t) : base (t)
		{
			// For further subclasses that run their own native init.
			IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		protected internal MPosControllerDotPrinter (NativeHandle handle) : base (handle)
		{
			// Wraps an existing native object without sending init.
			IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
		}
	}

	/// <summary>
	/// Subclass of MPosControllerDevices that inherits all of its methods and properties; only the
	/// bound native class differs.
	/// </summary>
	[Register ("MPosControllerHID", true)]
	public unsafe class MPosControllerHID : MPosControllerDevices {
		/// <summary>
		/// Gives this type its own native class, so inherited messages are dispatched on an
		/// MPosControllerHID instance.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly NativeHandle class_ptr = Class.GetHandle ("MPosControllerHID");

		public override NativeHandle ClassHandle => class_ptr;

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[Export ("init")]
		public MPosControllerHID () : base (NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
			if (IsDirectBinding) {
				// Same init sequence as the base class, but the object was allocated from this
				// type's ClassHandle.
				InitializeHandle (global::ApiDefinition.Messaging.IntPtr_objc_msgSend (this.Handle, global::ObjCRuntime.Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (global::ApiDefinition.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, global::ObjCRuntime.Selector.GetHandle ("init")), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		protected MPosControllerHID (NSObjectFlag t) : base (t)
		{
			// Used by further subclasses that run their own native init.
			IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		protected internal MPosControllerHID (NativeHandle handle) : base (handle)
		{
			// Wraps an existing native object; no init is sent.
			IsDirectBinding = GetType ().Assembly == global::ApiDefinition.Messaging.this_assembly;
		}
	}
}
