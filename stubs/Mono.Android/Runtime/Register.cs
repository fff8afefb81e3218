// Stand-in for Android.Runtime.RegisterAttribute and JNINativeWrapper of the Android host, and the
// JavaClass attribute that declares a Java-side stand-in class of the JNI emulation.
using System;

namespace Android.Runtime
{
    // Names the Java class, method or field a managed member binds; Connector names the handler
    // ("GetXHandler[:Type, Assembly]") whose delegate Java calls on a managed peer.
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    // Declares a plain C# class or interface as the Java class of that JNI name (e.g.
    // "net/renvedex/reader/ReaderController"); its public members carry the Java names: constructors
    // are <init>, methods and static fields are found by Java name (and argument count).
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false)]
    public sealed class JavaClassAttribute : Attribute
    {
        public JavaClassAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public static class JNINativeWrapper
    {
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }
}
