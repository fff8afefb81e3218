// Stand-in for Android.Runtime.JNIEnv and JValue of the Android host: JNI over the managed Java side
// (JavaSide). Handles are stable per Java object, so references need no counting: only a string's
// handle is freed when its reference is deleted.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using static Android.Runtime.JavaSide;

namespace Android.Runtime
{
    [StructLayout(LayoutKind.Explicit)]
    public struct JValue
    {
        [FieldOffset(0)] internal bool z;
        [FieldOffset(0)] internal int i;
        [FieldOffset(0)] internal long j;
        [FieldOffset(0)] internal float f;
        [FieldOffset(0)] internal double d;
        [FieldOffset(0)] internal IntPtr l;

        public JValue(bool value) : this() { z = value; }
        public JValue(int value) : this() { i = value; }
        public JValue(long value) : this() { j = value; }
        public JValue(float value) : this() { f = value; }
        public JValue(double value) : this() { d = value; }
        public JValue(IntPtr value) : this() { l = value; }
        public JValue(IJavaObject value) : this() { l = value == null ? IntPtr.Zero : value.Handle; }
    }

    public static class JNIEnv
    {
        /// <summary>
        /// An unknown class name throws .NET's TypeLoadException here, not a Java exception as on
        /// the device.
        /// </summary>
        public static IntPtr FindClass(string classname) => JavaSide.FindClass(classname);

        public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
        {
            if (cachedJniClassHandle == IntPtr.Zero)
                cachedJniClassHandle = FindClass(classname);
            return cachedJniClassHandle;
        }

        /// <summary>
        /// Unlike JNI's lookups, these three check nothing: any name and signature get an id. A
        /// missing member only shows when it is used, as MissingMethodException or
        /// MissingFieldException rather than NoSuchMethodError or NoSuchFieldError.
        /// </summary>
        public static IntPtr GetMethodID(IntPtr kls, string name, string signature) => MemberId(kls, name, signature);
        public static IntPtr GetStaticMethodID(IntPtr kls, string name, string signature) => MemberId(kls, name, signature);
        public static IntPtr GetStaticFieldID(IntPtr kls, string name, string signature) => MemberId(kls, name, signature);

        static JClass Class(IntPtr kls) => (JClass)JavaOf(kls);

        // Calls the Java method id names on obj (or, obj zero, the static method of kls); returns the
        // Java-side result.
        static object Call(IntPtr obj, IntPtr kls, IntPtr id, JValue[] args)
        {
            var m = (JMember)JavaOf(id);
            var types = Params(m.Sig, out _);
            var a = new object[types.Count];
            for (int n = 0; n < a.Length; n++) {
                var v = args[n];
                switch (types[n][0]) {
                    case 'Z': a[n] = v.z; break;
                    case 'I': a[n] = v.i; break;
                    case 'J': a[n] = v.j; break;
                    case 'F': a[n] = v.f; break;
                    case 'D': a[n] = v.d; break;
                    default: a[n] = JavaOf(v.l); break;
                }
            }
            if (obj != IntPtr.Zero)
                return JavaSide.Call(JavaOf(obj), m.Name, m.Sig, a);
            return Invoke(Class(kls).Type, null, m.Name, a);
        }

        public static IntPtr NewObject(IntPtr jclass, IntPtr jmethod, params JValue[] parms) => HandleOf(Call(IntPtr.Zero, jclass, jmethod, parms));

        // The Java object of the nearest registered Java class of a managed subclass.
        public static IntPtr CreateInstance(Type type, string signature, params JValue[] parms)
        {
            for (var t = type; t != null; t = t.BaseType) {
                var name = (Attribute.GetCustomAttribute(t, typeof(RegisterAttribute), false) as RegisterAttribute)?.Name;
                if (name != null && StandIn(name) != null) {
                    var kls = FindClass(name);
                    return NewObject(kls, GetMethodID(kls, "<init>", signature), parms);
                }
            }
            throw new TypeLoadException("No Java class for " + type.FullName);
        }

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => Call(jobject, IntPtr.Zero, jmethod, parms);
        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => (bool)Call(jobject, IntPtr.Zero, jmethod, parms);
        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => HandleOf(Call(jobject, IntPtr.Zero, jmethod, parms));
        /// <summary>
        /// Unlike JNI, the nonvirtual calls dispatch like the virtual ones: with an object given,
        /// jclass is ignored and the object's own member runs.
        /// </summary>
        public static void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => Call(jobject, jclass, jmethod, parms);
        public static bool CallNonvirtualBooleanMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => (bool)Call(jobject, jclass, jmethod, parms);
        public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => HandleOf(Call(jobject, jclass, jmethod, parms));
        public static IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) => HandleOf(Call(IntPtr.Zero, jclass, jmethod, parms));

        static MemberInfo StaticField(IntPtr jclass, IntPtr jfieldID)
        {
            var type = Class(jclass).Type;
            var name = ((JMember)JavaOf(jfieldID)).Name;
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            return (MemberInfo)type.GetField(name, flags) ?? type.GetProperty(name, flags) ?? throw new MissingFieldException(type.FullName, name);
        }

        public static IntPtr GetStaticObjectField(IntPtr jclass, IntPtr jfieldID)
        {
            var m = StaticField(jclass, jfieldID);
            return HandleOf(m is FieldInfo f ? f.GetValue(null) : ((PropertyInfo)m).GetValue(null));
        }

        public static void SetStaticField(IntPtr jclass, IntPtr jfieldID, IntPtr val)
        {
            var m = StaticField(jclass, jfieldID);
            if (m is FieldInfo f) f.SetValue(null, JavaOf(val)); else ((PropertyInfo)m).SetValue(null, JavaOf(val));
        }

        public static IntPtr NewString(string text) => HandleOf(text);

        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            var s = (string)JavaOf(value);
            if (transfer != JniHandleOwnership.DoNotTransfer)
                Release(value);
            return s;
        }

        // A Java array as a managed array of elementType (peers for Java objects).
        public static Array GetArray(IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
        {
            // transfer is ignored, so the array's handle is kept, where the real call deletes a
            // transferred reference.
            var java = (Array)JavaOf(array_ptr);
            if (java == null)
                return null;
            var result = Array.CreateInstance(element_type, java.Length);
            bool peers = typeof(IJavaObject).IsAssignableFrom(element_type);
            for (int n = 0; n < java.Length; n++)
                result.SetValue(peers ? GetPeer(HandleOf(java.GetValue(n)), element_type) : java.GetValue(n), n);
            return result;
        }

        public static IntPtr ToLocalJniHandle(IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;
        /// <summary>
        /// The global reference is the same handle, not a new one as in JNI, so for a string,
        /// deleting either the local or the global reference frees both.
        /// </summary>
        public static IntPtr NewGlobalRef(IntPtr jobject) => jobject;
        public static void DeleteLocalRef(IntPtr jobject) => Release(jobject);
        public static void DeleteGlobalRef(IntPtr jobject) => Release(jobject);
        public static IntPtr GetObjectClass(IntPtr jobject) => ClassOf(JavaOf(jobject));
        public static bool IsInstanceOf(IntPtr obj, IntPtr clazz) => IsInstance(JavaOf(obj), Class(clazz));
        public static string GetClassNameFromInstance(IntPtr jobject) => Class(GetObjectClass(jobject)).ToString();
    }
}
