// Stand-in for the Java VM behind JNI of the Android host: the Java objects, classes, method and
// field ids as handles, the one managed peer of each object, and Java-side calls.
// A Java object is either a Java-side stand-in object (an instance of a [JavaClass] class, a string,
// an array, a class, a member id) or a plain managed Java.Lang.Object, which is its own Java object.
// Java-side stand-ins call Java methods with JavaSide.Call(target, name, signature, args...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;

namespace Android.Runtime
{
    public static class JavaSide
    {
        sealed class Entry { public object Java; public WeakReference<Java.Lang.Object> Peer; }
        internal sealed class JClass { public string Name; public Type Type; public override string ToString() => Name.Replace('/', '.'); }
        internal sealed class JMember { public string Name, Sig; }

        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic;
        static readonly object Gate = new object();
        static readonly Dictionary<IntPtr, Entry> heap = new Dictionary<IntPtr, Entry>();
        static readonly Dictionary<object, IntPtr> handles = new Dictionary<object, IntPtr>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<string, IntPtr> named = new Dictionary<string, IntPtr>();
        static readonly Dictionary<(Type, string, string), Delegate> handlers = new Dictionary<(Type, string, string), Delegate>();
        static Dictionary<string, Type> standIns;
        static long last;
        static int purgeAt = 4096;

        static IntPtr Add(Entry e)
        {
            var h = new IntPtr(++last);
            heap[h] = e;
            return h;
        }

        internal static IntPtr NewPeerHandle(Java.Lang.Object peer)
        {
            lock (Gate) {
                if (heap.Count >= purgeAt) {
                    foreach (var h in heap.Where(p => p.Value.Java == null && !p.Value.Peer.TryGetTarget(out _)).Select(p => p.Key).ToList())
                        heap.Remove(h);
                    purgeAt = Math.Max(4096, heap.Count * 2);
                }
                return Add(new Entry { Peer = new WeakReference<Java.Lang.Object>(peer) });
            }
        }

        static Entry Get(IntPtr h)
        {
            // An unknown handle throws ArgumentException, where using an invalid or deleted
            // reference in real JNI is undefined behavior.
            lock (Gate)
                return heap.TryGetValue(h, out var e) ? e : throw new ArgumentException("Invalid JNI handle 0x" + h.ToString("x"));
        }

        internal static void Bind(IntPtr h, Java.Lang.Object peer) { lock (Gate) Get(h).Peer = new WeakReference<Java.Lang.Object>(peer); }

        internal static void Unbind(IntPtr h, Java.Lang.Object peer)
        {
            lock (Gate) {
                if (!heap.TryGetValue(h, out var e) || e.Peer == null || !e.Peer.TryGetTarget(out var p) || p != peer)
                    return;
                if (e.Java == null) heap.Remove(h); else e.Peer = null;
            }
        }

        // Frees a handle whose object has no identity to keep (a string); other handles stay stable.
        internal static void Release(IntPtr h) { lock (Gate) if (heap.TryGetValue(h, out var e) && e.Java is string) heap.Remove(h); }

        public static object JavaOf(IntPtr h)
        {
            if (h == IntPtr.Zero)
                return null;
            var e = Get(h);
            // An entry holds its peer only through a weak reference, so once the managed object is
            // collected its handle reads as null, where a JNI reference keeps its object alive.
            return e.Java ?? (e.Peer.TryGetTarget(out var peer) ? peer : null);
        }

        public static IntPtr HandleOf(object java)
        {
            if (java == null)
                return IntPtr.Zero;
            if (java is Java.Lang.Object peer)
                return peer.Handle;
            lock (Gate) {
                if (java is string)
                    return Add(new Entry { Java = java });
                if (!handles.TryGetValue(java, out var h))
                    handles[java] = h = Add(new Entry { Java = java });
                return h;
            }
        }

        internal static IJavaObject GetPeer(IntPtr h, Type type)
        {
            if (h == IntPtr.Zero)
                return null;
            lock (Gate) {
                var e = Get(h);
                if (e.Peer != null && e.Peer.TryGetTarget(out var peer))
                    return peer;
                if (e.Java == null)
                    return null;
                if (type.IsInterface) {
                    var invoker = type.GetCustomAttribute<RegisterAttribute>()?.Connector;
                    type = type.Assembly.GetType(invoker.Replace('/', '+'), true);
                }
                var ctor = type.GetConstructor(BindingFlags.Instance | Any, new[] { typeof(IntPtr), typeof(JniHandleOwnership) })
                    ?? throw new MissingMethodException(type.FullName, ".ctor(IntPtr, JniHandleOwnership)");
                return (IJavaObject)ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, new object[] { h, JniHandleOwnership.DoNotTransfer }, null);
            }
        }

        // Classes: each JNI name is one class object, whose stand-in type is found on the classpath.
        static IntPtr ClassHandle(string name, Type type)
        {
            lock (Gate) {
                if (!named.TryGetValue("class " + name, out var h))
                    named["class " + name] = h = Add(new Entry { Java = new JClass { Name = name, Type = type } });
                else if (type != null)
                    ((JClass)heap[h].Java).Type = type;
                return h;
            }
        }

        internal static IntPtr FindClass(string name)
            => ClassHandle(name, StandIn(name) ?? throw new TypeLoadException("Java class not found: " + name));

        internal static Type StandIn(string name)
        {
            lock (Gate) {
                if (standIns == null || !standIns.ContainsKey(name)) {
                    LoadClasspath();
                    standIns = new Dictionary<string, Type>();
                    foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Mono.Android")))
                        foreach (var t in Types(a))
                            if (t.GetCustomAttribute<JavaClassAttribute>(false) is JavaClassAttribute j)
                                standIns[j.Name] = t;
                }
                return standIns.TryGetValue(name, out var type) ? type : null;
            }
        }

        static IEnumerable<Type> Types(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        // The classpath: the app's assemblies that build on this host (a binding's Java library among them).
        static void LoadClasspath()
        {
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (var path in Directory.GetFiles(AppContext.BaseDirectory, "*.dll")) {
                try {
                    var name = AssemblyName.GetAssemblyName(path);
                    if (loaded.Contains(name.Name))
                        continue;
                    using (var pe = new PEReader(File.OpenRead(path))) {
                        var md = pe.GetMetadataReader();
                        if (!md.AssemblyReferences.Any(r => md.GetString(md.GetAssemblyReference(r).Name) == "Mono.Android"))
                            continue;
                    }
                    Assembly.Load(name);
                } catch (BadImageFormatException) { }
            }
        }

        internal static IntPtr ClassOf(object java)
        {
            // A managed peer's class is the first Java name registered up its type chain, else
            // java/lang/Object, where on the device a managed subclass has its own generated Java
            // class.
            if (java is Java.Lang.Object peer)
                return ClassHandle(Registered(peer.GetType()).Select(r => r.Name).FirstOrDefault() ?? "java/lang/Object", null);
            if (java is string)
                return ClassHandle("java/lang/String", typeof(string));
            var t = java.GetType();
            return ClassHandle(t.GetCustomAttribute<JavaClassAttribute>(true)?.Name ?? t.FullName.Replace('.', '/'), t);
        }

        static IEnumerable<RegisterAttribute> Registered(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.GetCustomAttribute<RegisterAttribute>(false) is RegisterAttribute r)
                    yield return r;
        }

        // A managed peer is an instance of the Java classes and interfaces its types register.
        internal static bool IsInstance(object java, JClass c)
        {
            if (java is Java.Lang.Object peer)
                return Registered(peer.GetType()).Concat(peer.GetType().GetInterfaces().Select(i => i.GetCustomAttribute<RegisterAttribute>(false)))
                    .Any(r => r?.Name == c.Name);
            return c.Type != null && c.Type.IsInstanceOfType(java);
        }

        internal static IntPtr MemberId(IntPtr cls, string name, string sig)
        {
            lock (Gate) {
                string key = cls + " " + name + sig;
                if (!named.TryGetValue(key, out var h))
                    named[key] = h = Add(new Entry { Java = new JMember { Name = name, Sig = sig } });
                return h;
            }
        }

        // The parameter types of a JNI signature, and its return type.
        internal static List<string> Params(string sig, out string ret)
        {
            var list = new List<string>();
            int i = 1;
            while (sig[i] != ')') {
                int s = i;
                while (sig[i] == '[') i++;
                if (sig[i] == 'L') i = sig.IndexOf(';', i);
                list.Add(sig.Substring(s, ++i - s));
            }
            ret = sig.Substring(i + 1);
            return list;
        }

        internal static bool IsRef(string type) => type[0] == 'L' || type[0] == '[';

        // A Java call on target: a stand-in object's public method of that Java name, or on a managed
        // peer the member whose [Register] names that method, through its connector's handler.
        public static object Call(object target, string name, string sig, params object[] args)
        {
            // A null target throws .NET's NullReferenceException, not Java's NullPointerException.
            if (target == null)
                throw new NullReferenceException("Java call " + name + " on null");
            // Exceptions thrown by the called code reach the caller as the .NET exceptions
            // themselves, not as a pending Java throwable raised by JNIEnv.
            return target is Java.Lang.Object peer ? CallPeer(peer, name, sig, args) : Invoke(target.GetType(), target, name, args);
        }

        // target null: a static method (or "<init>", a constructor) of type.
        internal static object Invoke(Type type, object target, string name, object[] args)
        {
            // Overloads are told apart only by parameter count, and the first match wins, where
            // Java resolves the exact signature. The signature is not passed here.
            MethodBase m = name == "<init>"
                ? type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == args.Length)
                : type.GetMethods(BindingFlags.Public | (target == null ? BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Instance))
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
            if (m == null)
                throw new MissingMethodException(type.FullName, name);
            return m is ConstructorInfo c ? c.Invoke(BindingFlags.DoNotWrapExceptions, null, args, null)
                : m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        static object CallPeer(Java.Lang.Object peer, string name, string sig, object[] args)
        {
            var d = Handler(peer.GetType(), name, sig);
            var types = Params(sig, out var ret);
            var raw = new object[args.Length + 2];
            raw[0] = IntPtr.Zero;
            raw[1] = peer.Handle;
            for (int i = 0; i < args.Length; i++)
                raw[i + 2] = IsRef(types[i]) ? HandleOf(args[i]) : args[i];
            try {
                var r = d.Method.Invoke(d.Target, BindingFlags.DoNotWrapExceptions, null, raw, null);
                if (!IsRef(ret))
                    return r;
                var java = JavaOf((IntPtr)r);
                Release((IntPtr)r);
                return java;
            } finally {
                for (int i = 0; i < args.Length; i++)
                    if (args[i] is string) Release((IntPtr)raw[i + 2]);
            }
        }

        static Delegate Handler(Type type, string name, string sig)
        {
            lock (Gate) {
                if (handlers.TryGetValue((type, name, sig), out var d))
                    return d;
                var types = new List<Type>();
                for (var t = type; t != null; t = t.BaseType) types.Add(t);
                foreach (var t in types.Concat(type.GetInterfaces()))
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.DeclaredOnly | Any)) {
                        var r = m.GetCustomAttribute<RegisterAttribute>(false);
                        if (r == null || r.Name != name || r.Signature != sig || string.IsNullOrEmpty(r.Connector))
                            continue;
                        int colon = r.Connector.IndexOf(':');
                        var owner = colon < 0 ? m.DeclaringType : Type.GetType(r.Connector.Substring(colon + 1).Replace('/', '+'), true);
                        var get = owner.GetMethod(colon < 0 ? r.Connector : r.Connector.Substring(0, colon), BindingFlags.Static | Any);
                        return handlers[(type, name, sig)] = (Delegate)get.Invoke(null, null);
                    }
                throw new MissingMethodException(type.FullName, name + sig);
            }
        }
    }
}
