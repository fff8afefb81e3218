// Stand-in for Java.Lang.Object of the Android host: the managed peer of a Java object, over the
// managed JNI emulation (Android.Runtime.JavaSide keeps the objects, handles and peers).
using System;
using Android.Runtime;

namespace Java.Lang
{
    public partial class Object : IJavaObject, IDisposable
    {
        // A plain managed object (an app class made with new) is its own Java object: it gets a handle now.
        public Object() { Handle = JavaSide.NewPeerHandle(this); }
        public Object(IntPtr handle, JniHandleOwnership transfer) { SetHandle(handle, transfer); }
        public IntPtr Handle { get; protected set; }
        protected virtual IntPtr ThresholdClass => IntPtr.Zero;
        protected virtual Type ThresholdType => GetType();

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            if (value == IntPtr.Zero)
                return;
            Handle = value;
            JavaSide.Bind(value, this);
        }

        // The one peer of the Java object behind handle, made with T's (IntPtr, JniHandleOwnership)
        // constructor (an interface's Invoker) when it has none yet.
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
            => (T)JavaSide.GetPeer(handle, typeof(T));

        public void Dispose() { Dispose(true); }

        protected virtual void Dispose(bool disposing)
        {
            if (Handle != IntPtr.Zero)
                JavaSide.Unbind(Handle, this);
            Handle = IntPtr.Zero;
        }

        // Java's toString for a Java-side object; a plain managed object is its own.
        public override string ToString()
        {
            object java = Handle == IntPtr.Zero ? null : JavaSide.JavaOf(Handle);
            return java == null || java == this ? base.ToString() : java.ToString();
        }
    }
}
