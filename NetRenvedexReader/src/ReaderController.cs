/*
 * Exposes a Java reader-controller class, its two nested Java enums and its listener interface to
 * C# through JNI. Calls from C# go out through method and field IDs that are looked up on first
 * use and then cached. The static n_ methods and their cached delegates carry calls from Java back
 * into managed overrides. A ReaderController is built from an Android context and an
 * IReaderStateChangedListener, after which StartReader, StopReader, DeleteReader and the
 * device-detection members act on the Java object behind Handle. A listener written in Java is
 * reached through IReaderStateChangedListenerInvoker, which forwards each call back to that Java
 * object.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Lang;

namespace Net.Renvedex.Reader
{
	/// <summary>
	/// Binds the Java class net/renvedex/reader/ReaderController. DoNotGenerateAcw marks that the
	/// Java class already exists, so this type only wraps it and no new Java class is produced for
	/// it.
	/// </summary>
	[global::Android.Runtime.Register ("net/renvedex/reader/ReaderController", DoNotGenerateAcw=true)]
	public class ReaderController : global::Java.Lang.Object {

		/// <summary>
		/// Holds the class reference once FindClass has found it. It starts as IntPtr.Zero, and
		/// later class_ref reads return the stored value instead of searching again.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// The method and field lookups in ReaderController go through this property, so the Java
		/// class is resolved on first use rather than when the type loads.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("net/renvedex/reader/ReaderController", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType mark where Java dispatch stops. The member wrappers
		/// compare GetType() with ThresholdType to choose between a virtual and a non-virtual Java
		/// call.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ReaderController); }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java instance that already exists. transfer says whether
		/// this wrapper takes over the incoming reference or leaves it with the caller.
		/// </summary>
		protected ReaderController (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Constructor method ID, fetched on the first direct construction and reused after that.
		/// IntPtr.Zero means it has not been looked up yet.
		/// </summary>
		static IntPtr id_ctor_Landroid_content_Context_Lnet_renvedex_reader_ReaderController_ReaderStateChangedListener_;
		[Register (".ctor", "(Landroid/content/Context;Lnet/renvedex/reader/ReaderController$ReaderStateChangedListener;)V", "")]
		public ReaderController (global::Android.Content.Context p0, global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java peer is already attached, as when Java created the
			// object and the runtime is now building its managed side. In that case no second Java
			// object is made.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass needs a Java object of its own peer class, not of the base Java
			// class, so that Java calls reach its overrides. CreateInstance builds that instance
			// from the subclass type with the same constructor signature.
			if (GetType () != typeof (ReaderController)) {
				JValue[] __ctor_args = new JValue [2];
				__ctor_args [0] = new JValue (p0);
				__ctor_args [1] = new JValue (p1);
				// The new object arrives as a local reference. TransferLocalRef lets SetHandle
				// take it over, which is why it is not deleted here.
				SetHandle (JNIEnv.CreateInstance (GetType (), "(Landroid/content/Context;Lnet/renvedex/reader/ReaderController$ReaderStateChangedListener;)V", __ctor_args), JniHandleOwnership.TransferLocalRef);
				return;
			}

			// Direct construction of ReaderController itself calls the Java constructor through
			// the cached ID. The context and the listener are passed as the two arguments, in
			// signature order.
			if (id_ctor_Landroid_content_Context_Lnet_renvedex_reader_ReaderController_ReaderStateChangedListener_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_Lnet_renvedex_reader_ReaderController_ReaderStateChangedListener_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Lnet/renvedex/reader/ReaderController$ReaderStateChangedListener;)V");
			JValue[] __args = new JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			SetHandle (JNIEnv.NewObject (class_ref, id_ctor_Landroid_content_Context_Lnet_renvedex_reader_ReaderController_ReaderStateChangedListener_, __args), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Method IDs belong to the class, not to an instance, so one static cache serves every
		/// ReaderController.
		/// </summary>
		static IntPtr id_isDevicePresent;
		/// <summary>
		/// Each read calls isDevicePresent on the Java object. No value is kept on the managed
		/// side, so two reads can differ.
		/// </summary>
		public virtual bool IsDevicePresent {
			[Register ("isDevicePresent", "()Z", "GetIsDevicePresentHandler")]
			get {
				if (id_isDevicePresent == IntPtr.Zero)
					id_isDevicePresent = JNIEnv.GetMethodID (class_ref, "isDevicePresent", "()Z");
				try {

					// When the runtime type is exactly ReaderController, a normal virtual call is
					// made. For a managed subclass, the Java peer routes isDevicePresent back into
					// the managed override, so a virtual call would loop. The non-virtual call
					// against ThresholdClass runs the base Java implementation instead.
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod  (Handle, id_isDevicePresent);
					else
						return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_isDevicePresent);
				} finally {
				}
				
			}
		}

		/// <summary>
		/// Keeps the delegate in a static field so it stays reachable while Java may call through
		/// it. Once built, it is reused.
		/// </summary>
		static Delegate cb_isDevicePresent;

		/// <summary>
		/// This is the handler named in the Register attribute above. It hands the runtime a
		/// delegate wrapping n_IsDevicePresent when a managed subclass is registered with Java.
		/// </summary>
		static Delegate GetIsDevicePresentHandler ()
		{
			if (cb_isDevicePresent == null)
				cb_isDevicePresent = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsDevicePresent);
			return cb_isDevicePresent;
		}

		/// <summary>
		/// Entry point for Java calling isDevicePresent on a managed subclass. The wrapper for
		/// native__this is looked up with DoNotTransfer because the reference belongs to the JNI
		/// call, and then the virtual property runs the override.
		/// </summary>
		static bool n_IsDevicePresent (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Renvedex.Reader.ReaderController __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsDevicePresent;
		}

		static IntPtr id_getReaderState;
		/// <summary>
		/// Returns the Java state constant wrapped as a ReaderControllerState. Each read asks the
		/// Java object again.
		/// </summary>
		public virtual global::Net.Renvedex.Reader.ReaderController.ReaderControllerState ReaderState {
			[Register ("getReaderState", "()Lnet/renvedex/reader/ReaderController$ReaderControllerState;", "GetGetReaderStateHandler")]
			get {
				if (id_getReaderState == IntPtr.Zero)
					id_getReaderState = JNIEnv.GetMethodID (class_ref, "getReaderState", "()Lnet/renvedex/reader/ReaderController$ReaderControllerState;");
				try {

					// The local reference returned by the Java getter goes to GetObject with
					// TransferLocalRef, so the wrapper owns it and nothing is left to delete here.
					// Dispatch follows the same subclass test as IsDevicePresent.
					if (GetType () == ThresholdType)
						return global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.ReaderControllerState> (JNIEnv.CallObjectMethod (Handle, id_getReaderState), JniHandleOwnership.TransferLocalRef);
					else
						return global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.ReaderControllerState> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, id_getReaderState), JniHandleOwnership.TransferLocalRef);
				} finally {
				}
				
			}
		}

		static Delegate cb_getReaderState;

		static Delegate GetGetReaderStateHandler ()
		{
			if (cb_getReaderState == null)
				cb_getReaderState = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetReaderState);
			return cb_getReaderState;
		}

		/// <summary>
		/// Java expects a JNI reference as the return value, so ToLocalJniHandle turns the managed
		/// enum back into a local reference for Java to receive.
		/// </summary>
		static IntPtr n_GetReaderState (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Renvedex.Reader.ReaderController __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.ReaderState);
		}

		static IntPtr id_deleteReader;
		/// <summary>
		/// Calls the Java deleteReader with no arguments.
		/// </summary>
		[Register ("deleteReader", "()V", "GetDeleteReaderHandler")]
		public virtual void DeleteReader ()
		{
			if (id_deleteReader == IntPtr.Zero)
				id_deleteReader = JNIEnv.GetMethodID (class_ref, "deleteReader", "()V");
			try {

				// Uses the same virtual or non-virtual choice as the other wrappers. An override
				// that calls base.DeleteReader ends up in the non-virtual branch and runs the Java
				// implementation.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_deleteReader);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_deleteReader);
			} finally {
			}
			
		}

		static Delegate cb_deleteReader;

		static Delegate GetDeleteReaderHandler ()
		{
			if (cb_deleteReader == null)
				cb_deleteReader = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_DeleteReader);
			return cb_deleteReader;
		}

		/// <summary>
		/// Java's deleteReader on a subclass peer lands here and runs the managed DeleteReader,
		/// which may be an override.
		/// </summary>
		static void n_DeleteReader (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Renvedex.Reader.ReaderController __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.DeleteReader ();
		}

		static IntPtr id_detectDeviceChange;
		/// <summary>
		/// Returns the boolean that the Java detectDeviceChange method reports.
		/// SetDetectDeviceChange below passes a flag to the matching Java setter.
		/// </summary>
		[Register ("detectDeviceChange", "()Z", "GetDetectDeviceChangeHandler")]
		public virtual bool DetectDeviceChange ()
		{
			if (id_detectDeviceChange == IntPtr.Zero)
				id_detectDeviceChange = JNIEnv.GetMethodID (class_ref, "detectDeviceChange", "()Z");
			try {

				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_detectDeviceChange);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_detectDeviceChange);
			} finally {
			}
			
		}

		static Delegate cb_detectDeviceChange;

		static Delegate GetDetectDeviceChangeHandler ()
		{
			if (cb_detectDeviceChange == null)
				cb_detectDeviceChange = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_DetectDeviceChange);
			return cb_detectDeviceChange;
		}

		static bool n_DetectDeviceChange (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Renvedex.Reader.ReaderController __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.DetectDeviceChange ();
		}

		/// <summary>
		/// The cache name carries the Z suffix from the (Z)V signature, the JNI code for a single
		/// boolean parameter.
		/// </summary>
		static IntPtr id_setDetectDeviceChange_Z;
		[Register ("setDetectDeviceChange", "(Z)V", "GetSetDetectDeviceChange_ZHandler")]
		public virtual void SetDetectDeviceChange (bool p0)
		{
			if (id_setDetectDeviceChange_Z == IntPtr.Zero)
				id_setDetectDeviceChange_Z = JNIEnv.GetMethodID (class_ref, "setDetectDeviceChange", "(Z)V");
			try {
				// The bool is packed into a one-element JValue array to match the single (Z)
				// parameter.
				JValue[] __args = new JValue [1];
				__args [0] = new JValue (p0);

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setDetectDeviceChange_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setDetectDeviceChange_Z, __args);
			} finally {
			}
			
		}

		static Delegate cb_setDetectDeviceChange_Z;

		static Delegate GetSetDetectDeviceChange_ZHandler ()
		{
			if (cb_setDetectDeviceChange_Z == null)
				cb_setDetectDeviceChange_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetDetectDeviceChange_Z);
			return cb_setDetectDeviceChange_Z;
		}

		/// <summary>
		/// The jboolean from Java arrives already as a C# bool, so the managed method is called
		/// without any conversion step.
		/// </summary>
		static void n_SetDetectDeviceChange_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Net.Renvedex.Reader.ReaderController __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetDetectDeviceChange (p0);
		}

		static IntPtr id_startReader;
		/// <summary>
		/// Calls the Java startReader. Nothing in this wrapper checks ReaderState before or after
		/// the call.
		/// </summary>
		[Register ("startReader", "()V", "GetStartReaderHandler")]
		public virtual void StartReader ()
		{
			if (id_startReader == IntPtr.Zero)
				id_startReader = JNIEnv.GetMethodID (class_ref, "startReader", "()V");
			try {

				// Uses the same dispatch choice as IsDevicePresent.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_startReader);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_startReader);
			} finally {
			}
			
		}

		static Delegate cb_startReader;

		static Delegate GetStartReaderHandler ()
		{
			if (cb_startReader == null)
				cb_startReader = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StartReader);
			return cb_startReader;
		}

		/// <summary>
		/// Java's startReader on a managed subclass peer is routed here and then to the managed
		/// StartReader.
		/// </summary>
		static void n_StartReader (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Renvedex.Reader.ReaderController __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.StartReader ();
		}

		static IntPtr id_stopReader;
		/// <summary>
		/// Calls the Java stopReader with no arguments. Like StartReader, it returns nothing and
		/// checks no state.
		/// </summary>
		[Register ("stopReader", "()V", "GetStopReaderHandler")]
		public virtual void StopReader ()
		{
			if (id_stopReader == IntPtr.Zero)
				id_stopReader = JNIEnv.GetMethodID (class_ref, "stopReader", "()V");
			try {

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_stopReader);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stopReader);
			} finally {
			}
			
		}

		static Delegate cb_stopReader;

		static Delegate GetStopReaderHandler ()
		{
			if (cb_stopReader == null)
				cb_stopReader = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StopReader);
			return cb_stopReader;
		}

		/// <summary>
		/// Java's stopReader on a managed subclass peer is routed here and then to the managed
		/// StopReader.
		/// </summary>
		static void n_StopReader (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Renvedex.Reader.ReaderController __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.StopReader ();
		}

		/// <summary>
		/// Wraps the Java enum ReaderController$DecodeResult. The class is sealed and has only an
		/// internal constructor, so its instances come from Java through GetObject.
		/// </summary>
		[Register ("net/renvedex/reader/ReaderController$DecodeResult", DoNotGenerateAcw=true)]
		public sealed class DecodeResult : global::Java.Lang.Enum {

			/// <summary>
			/// One cached field ID per enum constant, each looked up on first use through the
			/// nested class_ref.
			/// </summary>
			static IntPtr DECODE_COMM_ERROR_jfieldId;
			static IntPtr DECODE_CRC_ERROR_jfieldId;
			static IntPtr DECODE_SUCCESS_jfieldId;
			static IntPtr DECODE_SWIPE_FAIL_jfieldId;
			static IntPtr DECODE_UNKNOWN_ERROR_jfieldId;

			/// <summary>
			/// The getter reads the static Java field anew on every call and wraps the local
			/// reference it gets back. The constant is not stored on the managed side.
			/// </summary>
			[Register ("DECODE_COMM_ERROR")]
			public static global::Net.Renvedex.Reader.ReaderController.DecodeResult DecodeCommError {
				get {
					if (DECODE_COMM_ERROR_jfieldId == IntPtr.Zero)
						DECODE_COMM_ERROR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DECODE_COMM_ERROR", "Lnet/renvedex/reader/ReaderController$DecodeResult;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, DECODE_COMM_ERROR_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.DecodeResult> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				// The setter turns the value into a temporary local reference, writes it into the
				// static Java field, and then deletes that reference. The field keeps its own hold
				// on the object.
				set {
					if (DECODE_COMM_ERROR_jfieldId == IntPtr.Zero)
						DECODE_COMM_ERROR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DECODE_COMM_ERROR", "Lnet/renvedex/reader/ReaderController$DecodeResult;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value); JNIEnv.SetStaticField (class_ref, DECODE_COMM_ERROR_jfieldId, native_value); JNIEnv.DeleteLocalRef (native_value);
				}
			}

			/// <summary>
			/// Uses the same read-through getter and temporary-reference setter as DecodeCommError,
			/// bound to the Java field DECODE_CRC_ERROR.
			/// </summary>
			[Register ("DECODE_CRC_ERROR")]
			public static global::Net.Renvedex.Reader.ReaderController.DecodeResult DecodeCrcError {
				get {
					if (DECODE_CRC_ERROR_jfieldId == IntPtr.Zero)
						DECODE_CRC_ERROR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DECODE_CRC_ERROR", "Lnet/renvedex/reader/ReaderController$DecodeResult;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, DECODE_CRC_ERROR_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.DecodeResult> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (DECODE_CRC_ERROR_jfieldId == IntPtr.Zero)
						DECODE_CRC_ERROR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DECODE_CRC_ERROR", "Lnet/renvedex/reader/ReaderController$DecodeResult;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value); JNIEnv.SetStaticField (class_ref, DECODE_CRC_ERROR_jfieldId, native_value); JNIEnv.DeleteLocalRef (native_value);
				}
			}

			/// <summary>
			/// Uses the same pattern, bound to DECODE_SUCCESS. Each access crosses JNI.
			/// </summary>
			[Register ("DECODE_SUCCESS")]
			public static global::Net.Renvedex.Reader.ReaderController.DecodeResult DecodeSuccess {
				get {
					if (DECODE_SUCCESS_jfieldId == IntPtr.Zero)
						DECODE_SUCCESS_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DECODE_SUCCESS", "Lnet/renvedex/reader/ReaderController$DecodeResult;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, DECODE_SUCCESS_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.DecodeResult> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (DECODE_SUCCESS_jfieldId == IntPtr.Zero)
						DECODE_SUCCESS_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DECODE_SUCCESS", "Lnet/renvedex/reader/ReaderController$DecodeResult;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value); JNIEnv.SetStaticField (class_ref, DECODE_SUCCESS_jfieldId, native_value); JNIEnv.DeleteLocalRef (native_value);
				}
			}

			/// <summary>
			/// Uses the same pattern, bound to DECODE_SWIPE_FAIL.
			/// </summary>
			[Register ("DECODE_SWIPE_FAIL")]
			public static global::Net.Renvedex.Reader.ReaderController.DecodeResult DecodeSwipeFail {
				get {
					if (DECODE_SWIPE_FAIL_jfieldId == IntPtr.Zero)
						DECODE_SWIPE_FAIL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DECODE_SWIPE_FAIL", "Lnet/renvedex/reader/ReaderController$DecodeResult;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, DECODE_SWIPE_FAIL_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.DecodeResult> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (DECODE_SWIPE_FAIL_jfieldId == IntPtr.Zero)
						DECODE_SWIPE_FAIL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DECODE_SWIPE_FAIL", "Lnet/renvedex/reader/ReaderController$DecodeResult;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value); JNIEnv.SetStaticField (class_ref, DECODE_SWIPE_FAIL_jfieldId, native_value); JNIEnv.DeleteLocalRef (native_value);
				}
			}

			/// <summary>
			/// Uses the same pattern, bound to DECODE_UNKNOWN_ERROR.
			/// </summary>
			[Register ("DECODE_UNKNOWN_ERROR")]
			public static global::Net.Renvedex.Reader.ReaderController.DecodeResult DecodeUnknownError {
				get {
					if (DECODE_UNKNOWN_ERROR_jfieldId == IntPtr.Zero)
						DECODE_UNKNOWN_ERROR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DECODE_UNKNOWN_ERROR", "Lnet/renvedex/reader/ReaderController$DecodeResult;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, DECODE_UNKNOWN_ERROR_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.DecodeResult> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (DECODE_UNKNOWN_ERROR_jfieldId == IntPtr.Zero)
						DECODE_UNKNOWN_ERROR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DECODE_UNKNOWN_ERROR", "Lnet/renvedex/reader/ReaderController$DecodeResult;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value); JNIEnv.SetStaticField (class_ref, DECODE_UNKNOWN_ERROR_jfieldId, native_value); JNIEnv.DeleteLocalRef (native_value);
				}
			}

			/// <summary>
			/// The `new` keyword hides the outer class's class_ref and cache. Without it, the enum
			/// field and method lookups below would search net/renvedex/reader/ReaderController
			/// instead of the nested DecodeResult class and fail.
			/// </summary>
			internal static new IntPtr java_class_handle;
			internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("net/renvedex/reader/ReaderController$DecodeResult", ref java_class_handle);
				}
			}

			/// <summary>
			/// Makes the nested enum class, not the outer controller class, the dispatch limit for
			/// this wrapper.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (DecodeResult); }
			}

			/// <summary>
			/// Only the runtime creates DecodeResult wrappers, when it wraps a Java reference.
			/// </summary>
			internal DecodeResult (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			static IntPtr id_valueOf_Ljava_lang_String_;
			[Register ("valueOf", "(Ljava/lang/String;)Lnet/renvedex/reader/ReaderController$DecodeResult;", "")]
			public static unsafe global::Net.Renvedex.Reader.ReaderController.DecodeResult ValueOf (string p0)
			{
				if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
					id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lnet/renvedex/reader/ReaderController$DecodeResult;");
				IntPtr native_p0 = JNIEnv.NewString (p0);
				global::Net.Renvedex.Reader.ReaderController.DecodeResult __ret = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.DecodeResult> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, new JValue[] { new JValue (native_p0) }), JniHandleOwnership.TransferLocalRef);
				JNIEnv.DeleteLocalRef (native_p0);
				return __ret;
			}

			static IntPtr id_values;
			[Register ("values", "()[Lnet/renvedex/reader/ReaderController$DecodeResult;", "")]
			public static unsafe global::Net.Renvedex.Reader.ReaderController.DecodeResult[] Values ()
			{
				if (id_values == IntPtr.Zero)
					id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lnet/renvedex/reader/ReaderController$DecodeResult;");
				return (global::Net.Renvedex.Reader.ReaderController.DecodeResult[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Net.Renvedex.Reader.ReaderController.DecodeResult));
			}

		}

		/// <summary>
		/// Wraps the Java enum ReaderController$ReaderControllerState, which ReaderState returns.
		/// It follows the same layout as DecodeResult, with four constants instead of five.
		/// </summary>
		[Register ("net/renvedex/reader/ReaderController$ReaderControllerState", DoNotGenerateAcw=true)]
		public sealed class ReaderControllerState : global::Java.Lang.Enum {

			/// <summary>
			/// Cached field IDs, one per state constant, each filled on first use.
			/// </summary>
			static IntPtr STATE_DECODING_jfieldId;
			static IntPtr STATE_IDLE_jfieldId;
			static IntPtr STATE_RECORDING_jfieldId;
			static IntPtr STATE_WAITING_FOR_DEVICE_jfieldId;

			/// <summary>
			/// Reads STATE_DECODING from Java on every access. The setter writes the field through
			/// a temporary reference that it then deletes.
			/// </summary>
			[Register ("STATE_DECODING")]
			public static global::Net.Renvedex.Reader.ReaderController.ReaderControllerState StateDecoding {
				get {
					if (STATE_DECODING_jfieldId == IntPtr.Zero)
						STATE_DECODING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_DECODING", "Lnet/renvedex/reader/ReaderController$ReaderControllerState;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, STATE_DECODING_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.ReaderControllerState> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (STATE_DECODING_jfieldId == IntPtr.Zero)
						STATE_DECODING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_DECODING", "Lnet/renvedex/reader/ReaderController$ReaderControllerState;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value); JNIEnv.SetStaticField (class_ref, STATE_DECODING_jfieldId, native_value); JNIEnv.DeleteLocalRef (native_value);
				}
			}

			/// <summary>
			/// Uses the same pattern, bound to STATE_IDLE.
			/// </summary>
			[Register ("STATE_IDLE")]
			public static global::Net.Renvedex.Reader.ReaderController.ReaderControllerState StateIdle {
				get {
					if (STATE_IDLE_jfieldId == IntPtr.Zero)
						STATE_IDLE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_IDLE", "Lnet/renvedex/reader/ReaderController$ReaderControllerState;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, STATE_IDLE_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.ReaderControllerState> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (STATE_IDLE_jfieldId == IntPtr.Zero)
						STATE_IDLE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_IDLE", "Lnet/renvedex/reader/ReaderController$ReaderControllerState;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value); JNIEnv.SetStaticField (class_ref, STATE_IDLE_jfieldId, native_value); JNIEnv.DeleteLocalRef (native_value);
				}
			}

			/// <summary>
			/// Uses the same pattern, bound to STATE_RECORDING.
			/// </summary>
			[Register ("STATE_RECORDING")]
			public static global::Net.Renvedex.Reader.ReaderController.ReaderControllerState StateRecording {
				get {
					if (STATE_RECORDING_jfieldId == IntPtr.Zero)
						STATE_RECORDING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_RECORDING", "Lnet/renvedex/reader/ReaderController$ReaderControllerState;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, STATE_RECORDING_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.ReaderControllerState> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (STATE_RECORDING_jfieldId == IntPtr.Zero)
						STATE_RECORDING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_RECORDING", "Lnet/renvedex/reader/ReaderController$ReaderControllerState;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value); JNIEnv.SetStaticField (class_ref, STATE_RECORDING_jfieldId, native_value); JNIEnv.DeleteLocalRef (native_value);
				}
			}

			/// <summary>
			/// Uses the same pattern, bound to STATE_WAITING_FOR_DEVICE.
			/// </summary>
			[Register ("STATE_WAITING_FOR_DEVICE")]
			public static global::Net.Renvedex.Reader.ReaderController.ReaderControllerState StateWaitingForDevice {
				get {
					if (STATE_WAITING_FOR_DEVICE_jfieldId == IntPtr.Zero)
						STATE_WAITING_FOR_DEVICE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_WAITING_FOR_DEVICE", "Lnet/renvedex/reader/ReaderController$ReaderControllerState;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, STATE_WAITING_FOR_DEVICE_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.ReaderControllerState> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (STATE_WAITING_FOR_DEVICE_jfieldId == IntPtr.Zero)
						STATE_WAITING_FOR_DEVICE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_WAITING_FOR_DEVICE", "Lnet/renvedex/reader/ReaderController$ReaderControllerState;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value); JNIEnv.SetStaticField (class_ref, STATE_WAITING_FOR_DEVICE_jfieldId, native_value); JNIEnv.DeleteLocalRef (native_value);
				}
			}

			/// <summary>
			/// Hides the outer cache and class_ref as DecodeResult does, here resolving
			/// ReaderController$ReaderControllerState.
			/// </summary>
			internal static new IntPtr java_class_handle;
			internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("net/renvedex/reader/ReaderController$ReaderControllerState", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (ReaderControllerState); }
			}

			/// <summary>
			/// Only the runtime creates these wrappers, from Java references.
			/// </summary>
			internal ReaderControllerState (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// This cache is separate from DecodeResult's field of the same name, because method
			/// IDs belong to the class they were looked up on.
			/// </summary>
			static IntPtr id_valueOf_Ljava_lang_String_;
			[Register ("valueOf", "(Ljava/lang/String;)Lnet/renvedex/reader/ReaderController$ReaderControllerState;", "")]
			public static unsafe global::Net.Renvedex.Reader.ReaderController.ReaderControllerState ValueOf (string p0)
			{
				if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
					id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lnet/renvedex/reader/ReaderController$ReaderControllerState;");
				IntPtr native_p0 = JNIEnv.NewString (p0);
				global::Net.Renvedex.Reader.ReaderController.ReaderControllerState __ret = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.ReaderControllerState> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, new JValue[] { new JValue (native_p0) }), JniHandleOwnership.TransferLocalRef);
				JNIEnv.DeleteLocalRef (native_p0);
				return __ret;
			}

			static IntPtr id_values;
			[Register ("values", "()[Lnet/renvedex/reader/ReaderController$ReaderControllerState;", "")]
			public static unsafe global::Net.Renvedex.Reader.ReaderController.ReaderControllerState[] Values ()
			{
				if (id_values == IntPtr.Zero)
					id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lnet/renvedex/reader/ReaderController$ReaderControllerState;");
				return (global::Net.Renvedex.Reader.ReaderController.ReaderControllerState[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Net.Renvedex.Reader.ReaderController.ReaderControllerState));
			}

		}

		/// <summary>
		/// Callback contract passed to the ReaderController constructor. Implementations must also
		/// be IJavaObject, so they need a Java peer, for example by deriving from Java.Lang.Object.
		/// The third Register argument on each method names the handler, the invoker type and the
		/// MyReaderController assembly used to connect a managed implementation to Java.
		/// </summary>
		[Register ("net/renvedex/reader/ReaderController$ReaderStateChangedListener", "", "Net.Renvedex.Reader.ReaderController/IReaderStateChangedListenerInvoker")]
		public interface IReaderStateChangedListener : IJavaObject, IDisposable {

			[Register ("onCardSwipeDetected", "()V", "GetOnCardSwipeDetectedHandler:Net.Renvedex.Reader.ReaderController/IReaderStateChangedListenerInvoker, MyReaderController")]
			void OnCardSwipeDetected ();

			/// <summary>
			/// Takes eight values in Java signature order: three strings, two ints, then three more
			/// strings. The signature codes them as three Ljava/lang/String; entries, II, and three
			/// more string entries.
			/// </summary>
			[Register ("onDecodeCompleted", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;IILjava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "GetOnDecodeCompleted_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IILjava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler:Net.Renvedex.Reader.ReaderController/IReaderStateChangedListenerInvoker, MyReaderController")]
			void OnDecodeCompleted (string p0, string p1, string p2, int p3, int p4, string p5, string p6, string p7);

			/// <summary>
			/// Receives one DecodeResult constant.
			/// </summary>
			[Register ("onDecodeError", "(Lnet/renvedex/reader/ReaderController$DecodeResult;)V", "GetOnDecodeError_Lnet_renvedex_reader_ReaderController_DecodeResult_Handler:Net.Renvedex.Reader.ReaderController/IReaderStateChangedListenerInvoker, MyReaderController")]
			void OnDecodeError (global::Net.Renvedex.Reader.ReaderController.DecodeResult p0);

			/// <summary>
			/// This and the other parameterless callbacks map to ()V Java methods.
			/// </summary>
			[Register ("onDecodingStart", "()V", "GetOnDecodingStartHandler:Net.Renvedex.Reader.ReaderController/IReaderStateChangedListenerInvoker, MyReaderController")]
			void OnDecodingStart ();

			[Register ("onDevicePlugged", "()V", "GetOnDevicePluggedHandler:Net.Renvedex.Reader.ReaderController/IReaderStateChangedListenerInvoker, MyReaderController")]
			void OnDevicePlugged ();

			[Register ("onDeviceUnplugged", "()V", "GetOnDeviceUnpluggedHandler:Net.Renvedex.Reader.ReaderController/IReaderStateChangedListenerInvoker, MyReaderController")]
			void OnDeviceUnplugged ();

			/// <summary>
			/// Carries a single string, whereas OnDecodeError carries an enum constant.
			/// </summary>
			[Register ("onError", "(Ljava/lang/String;)V", "GetOnError_Ljava_lang_String_Handler:Net.Renvedex.Reader.ReaderController/IReaderStateChangedListenerInvoker, MyReaderController")]
			void OnError (string p0);

			[Register ("onInterrupted", "()V", "GetOnInterruptedHandler:Net.Renvedex.Reader.ReaderController/IReaderStateChangedListenerInvoker, MyReaderController")]
			void OnInterrupted ();

			[Register ("onNoDeviceDetected", "()V", "GetOnNoDeviceDetectedHandler:Net.Renvedex.Reader.ReaderController/IReaderStateChangedListenerInvoker, MyReaderController")]
			void OnNoDeviceDetected ();

			[Register ("onTimeout", "()V", "GetOnTimeoutHandler:Net.Renvedex.Reader.ReaderController/IReaderStateChangedListenerInvoker, MyReaderController")]
			void OnTimeout ();

			[Register ("onWaitingForCardSwipe", "()V", "GetOnWaitingForCardSwipeHandler:Net.Renvedex.Reader.ReaderController/IReaderStateChangedListenerInvoker, MyReaderController")]
			void OnWaitingForCardSwipe ();

			[Register ("onWaitingForDevice", "()V", "GetOnWaitingForDeviceHandler:Net.Renvedex.Reader.ReaderController/IReaderStateChangedListenerInvoker, MyReaderController")]
			void OnWaitingForDevice ();

		}

		/// <summary>
		/// Wraps a listener implemented in Java so that C# code can call it. Each interface method
		/// here forwards to the matching Java method on the wrapped object.
		/// </summary>
		[global::Android.Runtime.Register ("net/renvedex/reader/ReaderController$ReaderStateChangedListener", DoNotGenerateAcw=true)]
		internal class IReaderStateChangedListenerInvoker : global::Java.Lang.Object, IReaderStateChangedListener {
			/// <summary>
			/// Class reference for the listener interface, found when the type is initialized.
			/// Validate uses it to check incoming handles.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("net/renvedex/reader/ReaderController$ReaderStateChangedListener");
			
			/// <summary>
			/// Hides the inherited GetObject so that callers get back the listener interface type
			/// directly from the runtime lookup.
			/// </summary>
			public static new IReaderStateChangedListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<IReaderStateChangedListener> (handle, transfer);
			}

			/// <summary>
			/// Runs before the base constructor stores the handle. If the Java object does not
			/// implement the listener interface, construction fails with an InvalidCastException
			/// naming both types instead of wrapping the wrong object.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "net.renvedex.reader.ReaderController.ReaderStateChangedListener"));
				return handle;
			}

			/// <summary>
			/// Releases the global reference to the concrete Java class before the base disposal.
			/// Resetting class_ref to IntPtr.Zero makes a second Dispose skip the delete.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// Takes the class of the actual Java object rather than the interface, so method IDs
			/// resolve on the class that implements them. GetObjectClass returns a local reference
			/// that is valid only in the current JNI frame, so it is promoted to a global reference
			/// for the invoker's lifetime and the local one is deleted at once.
			/// </summary>
			public IReaderStateChangedListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// The dispatch limit is the concrete Java class held by this instance, not a shared
			/// static class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return this.class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IReaderStateChangedListenerInvoker); }
			}

			/// <summary>
			/// Per-instance global class reference, set in the constructor and freed in Dispose.
			/// </summary>
			IntPtr class_ref;

			static Delegate cb_onCardSwipeDetected;
#pragma warning disable 0169
			/// <summary>
			/// The Get...Handler and n_ methods are reached only by name, through the connector
			/// strings on the interface, and not by any C# call.
			/// </summary>
			static Delegate GetOnCardSwipeDetectedHandler ()
			{
				if (cb_onCardSwipeDetected == null)
					cb_onCardSwipeDetected = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnCardSwipeDetected);
				return cb_onCardSwipeDetected;
			}

			/// <summary>
			/// Java calling onCardSwipeDetected on a managed listener lands here. The listener is
			/// looked up without taking over the reference, and then the managed method runs.
			/// </summary>
			static void n_OnCardSwipeDetected (IntPtr jnienv, IntPtr native__this)
			{
				global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener> (native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnCardSwipeDetected ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Method IDs in the invoker are instance fields, not static ones, because each invoker
			/// may wrap a different concrete Java class.
			/// </summary>
			IntPtr id_onCardSwipeDetected;
			/// <summary>
			/// Unlike ReaderController's wrappers, the invoker always makes a plain virtual call on
			/// its Java object.
			/// </summary>
			public void OnCardSwipeDetected ()
			{
				if (id_onCardSwipeDetected == IntPtr.Zero)
					id_onCardSwipeDetected = JNIEnv.GetMethodID (class_ref, "onCardSwipeDetected", "()V");
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onCardSwipeDetected);
			}

			static Delegate cb_onDecodeCompleted_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IILjava_lang_String_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
			static Delegate GetOnDecodeCompleted_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IILjava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler ()
			{
				if (cb_onDecodeCompleted_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IILjava_lang_String_Ljava_lang_String_Ljava_lang_String_ == null)
					cb_onDecodeCompleted_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IILjava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, int, int, IntPtr, IntPtr, IntPtr>) n_OnDecodeCompleted_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IILjava_lang_String_Ljava_lang_String_Ljava_lang_String_);
				return cb_onDecodeCompleted_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IILjava_lang_String_Ljava_lang_String_Ljava_lang_String_;
			}

			/// <summary>
			/// Converts the six JNI string arguments to C# strings without taking over their
			/// references, while the two ints pass through unchanged. The managed OnDecodeCompleted
			/// is then called with all eight in their original order.
			/// </summary>
			static void n_OnDecodeCompleted_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IILjava_lang_String_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2, int p3, int p4, IntPtr native_p5, IntPtr native_p6, IntPtr native_p7)
			{
				global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener> (native__this, JniHandleOwnership.DoNotTransfer);
				string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
				string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
				string p2 = JNIEnv.GetString (native_p2, JniHandleOwnership.DoNotTransfer);
				string p5 = JNIEnv.GetString (native_p5, JniHandleOwnership.DoNotTransfer);
				string p6 = JNIEnv.GetString (native_p6, JniHandleOwnership.DoNotTransfer);
				string p7 = JNIEnv.GetString (native_p7, JniHandleOwnership.DoNotTransfer);
				__this.OnDecodeCompleted (p0, p1, p2, p3, p4, p5, p6, p7);
			}
#pragma warning restore 0169

			IntPtr id_onDecodeCompleted_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IILjava_lang_String_Ljava_lang_String_Ljava_lang_String_;
			public void OnDecodeCompleted (string p0, string p1, string p2, int p3, int p4, string p5, string p6, string p7)
			{
				if (id_onDecodeCompleted_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IILjava_lang_String_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
					id_onDecodeCompleted_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IILjava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onDecodeCompleted", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;IILjava/lang/String;Ljava/lang/String;Ljava/lang/String;)V");
				// Each C# string becomes a new local Java string reference that lives until the
				// cleanup after the call.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				IntPtr native_p1 = JNIEnv.NewString (p1);
				IntPtr native_p2 = JNIEnv.NewString (p2);
				IntPtr native_p5 = JNIEnv.NewString (p5);
				IntPtr native_p6 = JNIEnv.NewString (p6);
				IntPtr native_p7 = JNIEnv.NewString (p7);
				// Slots follow the Java signature: 0 to 2 for native_p0 to native_p2, 3 and 4 for
				// the ints, and 5 to 7 for native_p5 to native_p7. For example, p5 goes to slot 5
				// even though it is the fourth string.
				JValue[] __args = new JValue [8];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (native_p1);
				__args [2] = new JValue (native_p2);
				__args [3] = new JValue (p3);
				__args [4] = new JValue (p4);
				__args [5] = new JValue (native_p5);
				__args [6] = new JValue (native_p6);
				__args [7] = new JValue (native_p7);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onDecodeCompleted_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IILjava_lang_String_Ljava_lang_String_Ljava_lang_String_, __args);
				// The six temporary string references are released after the Java call returns.
				// The two ints need no cleanup.
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
				JNIEnv.DeleteLocalRef (native_p2);
				JNIEnv.DeleteLocalRef (native_p5);
				JNIEnv.DeleteLocalRef (native_p6);
				JNIEnv.DeleteLocalRef (native_p7);
			}

			static Delegate cb_onDecodeError_Lnet_renvedex_reader_ReaderController_DecodeResult_;
#pragma warning disable 0169
			static Delegate GetOnDecodeError_Lnet_renvedex_reader_ReaderController_DecodeResult_Handler ()
			{
				if (cb_onDecodeError_Lnet_renvedex_reader_ReaderController_DecodeResult_ == null)
					cb_onDecodeError_Lnet_renvedex_reader_ReaderController_DecodeResult_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnDecodeError_Lnet_renvedex_reader_ReaderController_DecodeResult_);
				return cb_onDecodeError_Lnet_renvedex_reader_ReaderController_DecodeResult_;
			}

			static void n_OnDecodeError_Lnet_renvedex_reader_ReaderController_DecodeResult_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener> (native__this, JniHandleOwnership.DoNotTransfer);
				// The DecodeResult argument is wrapped with DoNotTransfer, since that reference
				// still belongs to the JNI call.
				global::Net.Renvedex.Reader.ReaderController.DecodeResult p0 = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.DecodeResult> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnDecodeError (p0);
			}
#pragma warning restore 0169

			IntPtr id_onDecodeError_Lnet_renvedex_reader_ReaderController_DecodeResult_;
			public void OnDecodeError (global::Net.Renvedex.Reader.ReaderController.DecodeResult p0)
			{
				if (id_onDecodeError_Lnet_renvedex_reader_ReaderController_DecodeResult_ == IntPtr.Zero)
					id_onDecodeError_Lnet_renvedex_reader_ReaderController_DecodeResult_ = JNIEnv.GetMethodID (class_ref, "onDecodeError", "(Lnet/renvedex/reader/ReaderController$DecodeResult;)V");
				JValue[] __args = new JValue [1];
				// The enum wrapper's own handle is passed, so no temporary reference is created
				// and nothing needs deleting afterwards.
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onDecodeError_Lnet_renvedex_reader_ReaderController_DecodeResult_, __args);
			}

			static Delegate cb_onDecodingStart;
#pragma warning disable 0169
			static Delegate GetOnDecodingStartHandler ()
			{
				if (cb_onDecodingStart == null)
					cb_onDecodingStart = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnDecodingStart);
				return cb_onDecodingStart;
			}

			/// <summary>
			/// Java's onDecodingStart on a managed listener is routed here and then to the managed
			/// method.
			/// </summary>
			static void n_OnDecodingStart (IntPtr jnienv, IntPtr native__this)
			{
				global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener> (native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnDecodingStart ();
			}
#pragma warning restore 0169

			IntPtr id_onDecodingStart;
			/// <summary>
			/// Forwards onDecodingStart to the wrapped Java object with no arguments.
			/// </summary>
			public void OnDecodingStart ()
			{
				if (id_onDecodingStart == IntPtr.Zero)
					id_onDecodingStart = JNIEnv.GetMethodID (class_ref, "onDecodingStart", "()V");
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onDecodingStart);
			}

			static Delegate cb_onDevicePlugged;
#pragma warning disable 0169
			static Delegate GetOnDevicePluggedHandler ()
			{
				if (cb_onDevicePlugged == null)
					cb_onDevicePlugged = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnDevicePlugged);
				return cb_onDevicePlugged;
			}

			/// <summary>
			/// Java's onDevicePlugged on a managed listener is routed here.
			/// </summary>
			static void n_OnDevicePlugged (IntPtr jnienv, IntPtr native__this)
			{
				global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener> (native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnDevicePlugged ();
			}
#pragma warning restore 0169

			IntPtr id_onDevicePlugged;
			/// <summary>
			/// Forwards onDevicePlugged to the wrapped Java object.
			/// </summary>
			public void OnDevicePlugged ()
			{
				if (id_onDevicePlugged == IntPtr.Zero)
					id_onDevicePlugged = JNIEnv.GetMethodID (class_ref, "onDevicePlugged", "()V");
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onDevicePlugged);
			}

			static Delegate cb_onDeviceUnplugged;
#pragma warning disable 0169
			static Delegate GetOnDeviceUnpluggedHandler ()
			{
				if (cb_onDeviceUnplugged == null)
					cb_onDeviceUnplugged = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnDeviceUnplugged);
				return cb_onDeviceUnplugged;
			}

			/// <summary>
			/// Java's onDeviceUnplugged on a managed listener is routed here.
			/// </summary>
			static void n_OnDeviceUnplugged (IntPtr jnienv, IntPtr native__this)
			{
				global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener> (native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnDeviceUnplugged ();
			}
#pragma warning restore 0169

			IntPtr id_onDeviceUnplugged;
			/// <summary>
			/// Forwards onDeviceUnplugged to the wrapped Java object.
			/// </summary>
			public void OnDeviceUnplugged ()
			{
				if (id_onDeviceUnplugged == IntPtr.Zero)
					id_onDeviceUnplugged = JNIEnv.GetMethodID (class_ref, "onDeviceUnplugged", "()V");
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onDeviceUnplugged);
			}

			static Delegate cb_onError_Ljava_lang_String_;
#pragma warning disable 0169
			static Delegate GetOnError_Ljava_lang_String_Handler ()
			{
				if (cb_onError_Ljava_lang_String_ == null)
					cb_onError_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnError_Ljava_lang_String_);
				return cb_onError_Ljava_lang_String_;
			}

			/// <summary>
			/// The Java string argument is copied into a C# string without taking over its
			/// reference before the managed OnError runs.
			/// </summary>
			static void n_OnError_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener> (native__this, JniHandleOwnership.DoNotTransfer);
				string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnError (p0);
			}
#pragma warning restore 0169

			IntPtr id_onError_Ljava_lang_String_;
			public void OnError (string p0)
			{
				if (id_onError_Ljava_lang_String_ == IntPtr.Zero)
					id_onError_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onError", "(Ljava/lang/String;)V");
				// The message is converted to a temporary Java string, passed as the single
				// argument, and released after the call.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				JValue[] __args = new JValue [1];
				__args [0] = new JValue (native_p0);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onError_Ljava_lang_String_, __args);
				JNIEnv.DeleteLocalRef (native_p0);
			}

			static Delegate cb_onInterrupted;
#pragma warning disable 0169
			static Delegate GetOnInterruptedHandler ()
			{
				if (cb_onInterrupted == null)
					cb_onInterrupted = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnInterrupted);
				return cb_onInterrupted;
			}

			/// <summary>
			/// Java's onInterrupted on a managed listener is routed here.
			/// </summary>
			static void n_OnInterrupted (IntPtr jnienv, IntPtr native__this)
			{
				global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener> (native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnInterrupted ();
			}
#pragma warning restore 0169

			IntPtr id_onInterrupted;
			/// <summary>
			/// Forwards onInterrupted to the wrapped Java object.
			/// </summary>
			public void OnInterrupted ()
			{
				if (id_onInterrupted == IntPtr.Zero)
					id_onInterrupted = JNIEnv.GetMethodID (class_ref, "onInterrupted", "()V");
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onInterrupted);
			}

			static Delegate cb_onNoDeviceDetected;
#pragma warning disable 0169
			static Delegate GetOnNoDeviceDetectedHandler ()
			{
				if (cb_onNoDeviceDetected == null)
					cb_onNoDeviceDetected = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnNoDeviceDetected);
				return cb_onNoDeviceDetected;
			}

			/// <summary>
			/// Java's onNoDeviceDetected on a managed listener is routed here.
			/// </summary>
			static void n_OnNoDeviceDetected (IntPtr jnienv, IntPtr native__this)
			{
				global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener> (native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnNoDeviceDetected ();
			}
#pragma warning restore 0169

			IntPtr id_onNoDeviceDetected;
			/// <summary>
			/// Forwards onNoDeviceDetected to the wrapped Java object.
			/// </summary>
			public void OnNoDeviceDetected ()
			{
				if (id_onNoDeviceDetected == IntPtr.Zero)
					id_onNoDeviceDetected = JNIEnv.GetMethodID (class_ref, "onNoDeviceDetected", "()V");
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onNoDeviceDetected);
			}

			static Delegate cb_onTimeout;
#pragma warning disable 0169
			static Delegate GetOnTimeoutHandler ()
			{
				if (cb_onTimeout == null)
					cb_onTimeout = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnTimeout);
				return cb_onTimeout;
			}

			/// <summary>
			/// Java's onTimeout on a managed listener is routed here.
			/// </summary>
			static void n_OnTimeout (IntPtr jnienv, IntPtr native__this)
			{
				global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener> (native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnTimeout ();
			}
#pragma warning restore 0169

			IntPtr id_onTimeout;
			/// <summary>
			/// Forwards onTimeout to the wrapped Java object. Like the other invoker methods, it
			/// resolves the method ID on the instance's own class_ref the first time.
			/// </summary>
			public void OnTimeout ()
			{
				if (id_onTimeout == IntPtr.Zero)
					id_onTimeout = JNIEnv.GetMethodID (class_ref, "onTimeout", "()V");
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onTimeout);
			}

			static Delegate cb_onWaitingForCardSwipe;
#pragma warning disable 0169
			static Delegate GetOnWaitingForCardSwipeHandler ()
			{
				if (cb_onWaitingForCardSwipe == null)
					cb_onWaitingForCardSwipe = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnWaitingForCardSwipe);
				return cb_onWaitingForCardSwipe;
			}

			/// <summary>
			/// Java's onWaitingForCardSwipe on a managed listener is routed here.
			/// </summary>
			static void n_OnWaitingForCardSwipe (IntPtr jnienv, IntPtr native__this)
			{
				global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener> (native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnWaitingForCardSwipe ();
			}
#pragma warning restore 0169

			IntPtr id_onWaitingForCardSwipe;
			/// <summary>
			/// Forwards onWaitingForCardSwipe to the wrapped Java object.
			/// </summary>
			public void OnWaitingForCardSwipe ()
			{
				if (id_onWaitingForCardSwipe == IntPtr.Zero)
					id_onWaitingForCardSwipe = JNIEnv.GetMethodID (class_ref, "onWaitingForCardSwipe", "()V");
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onWaitingForCardSwipe);
			}

			static Delegate cb_onWaitingForDevice;
#pragma warning disable 0169
			static Delegate GetOnWaitingForDeviceHandler ()
			{
				if (cb_onWaitingForDevice == null)
					cb_onWaitingForDevice = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnWaitingForDevice);
				return cb_onWaitingForDevice;
			}

			/// <summary>
			/// Java's onWaitingForDevice on a managed listener is routed here.
			/// </summary>
			static void n_OnWaitingForDevice (IntPtr jnienv, IntPtr native__this)
			{
				global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener __this = global::Java.Lang.Object.GetObject<global::Net.Renvedex.Reader.ReaderController.IReaderStateChangedListener> (native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnWaitingForDevice ();
			}
#pragma warning restore 0169

			IntPtr id_onWaitingForDevice;
			/// <summary>
			/// Forwards onWaitingForDevice to the wrapped Java object. It is the last of the twelve
			/// listener methods the invoker implements.
			/// </summary>
			public void OnWaitingForDevice ()
			{
				if (id_onWaitingForDevice == IntPtr.Zero)
					id_onWaitingForDevice = JNIEnv.GetMethodID (class_ref, "onWaitingForDevice", "()V");
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onWaitingForDevice);
			}

		}
	}
}
