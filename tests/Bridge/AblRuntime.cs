/*
 * Records every callback the bridge makes so tests can assert on it, and supplies the types those
 * tests drive. Assemblies, Types, Builders, Calls and Garbage fill in call order. Propath and
 * Field are delegates a test replaces in its initializer to choose what FindOnPropath and GetField
 * return, and a preset Hybrid makes NewHybrid return it instead of building a proxy. Post and Make
 * reach internal WinForms and bridge members through reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Progress.ClrBridge;

namespace OpenEdge.Tests.Bridge
{
    // Plays the ABL runtime for the bridge tests: records what the bridge hands it.
    public class AblRuntime : IAssemblyVisitor, ITypeSystem, IClrToPro
    {
        public readonly List<Assembly> Assemblies = new List<Assembly>();
        public readonly List<Type> Types = new List<Type>();
        public readonly List<CountingVisitor> Builders = new List<CountingVisitor>();
        /// <summary>
        /// Each entry holds one callback's arguments in parameter order, so a test can compare it
        /// with an object array literal.
        /// </summary>
        public readonly List<object[]> Calls = new List<object[]>();
        public readonly GarbageList Garbage = new GarbageList();
        public readonly ProxyFactory Proxies = new ProxyFactory();
        /// <summary>
        /// By default, no file is found on the propath.
        /// </summary>
        public Func<string, string> Propath = name => null;
        public Func<object> Field = () => null;
        public object Hybrid;
        /// <summary>
        /// Captures HybridTypeManager.IsDesignTime while the bridge is inside the NewHybrid
        /// callback; test 19 expects true here and false afterwards.
        /// </summary>
        public bool DesignTimeInNewHybrid;

        public void VisitAssembly(Assembly assembly) { Assemblies.Add(assembly); }
        public void VisitClass(Type type) { Types.Add(type); }
        public void VisitInterface(Type type) { Types.Add(type); }

        public bool ContainsType(Type type, bool optimizecall) { return type == typeof(object); }
        public ITypeVisitor CreateBuilder() { var b = new CountingVisitor(); Builders.Add(b); return b; }

        public void HandleUIEvent(object sender, EventArgs e, ulong handle, string method, int methodId, int rncoddIdx)
        {
            Calls.Add(new object[] { sender, e, handle, method, methodId, rncoddIdx });
        }
        public void SubscriptionFinalized(ulong handle) { Garbage.AddUnsubscribed(handle); }
        public object NewHybrid(string name)
        {
            DesignTimeInNewHybrid = HybridTypeManager.IsDesignTime;
            if (Hybrid != null) return Hybrid;
            object hybrid = Activator.CreateInstance(Proxies.GetProxyType(name, true));
            ((IAblProxy)hybrid).PHH = new ProxyHandleHolder(hybrid, 100);
            return hybrid;
        }
        public object GetField(ulong opaqueId, int index, int dtype, int depth)
        {
            Calls.Add(new object[] { opaqueId, index, dtype, depth });
            return Field();
        }
        public string FindOnPropath(string fileName) { return Propath(fileName); }
        public void HandleSocketEvent(int msg, long queueElemAddr) { Calls.Add(new object[] { msg, queueElemAddr }); }

        // The runtime posts its messages to a ProWindow: XplatUI under Mono.
        public static void Post(IntPtr hwnd, int msg, IntPtr wParam)
        {
            Assembly winforms = typeof(Form).Assembly;
            // Needs a WinForms assembly that has XplatUI, as under Mono; the message number is
            // converted to its internal Msg enum.
            MethodInfo post = winforms.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic,
                null, new[] { typeof(IntPtr), winforms.GetType("System.Windows.Forms.Msg"), typeof(IntPtr), typeof(IntPtr) }, null);
            post.Invoke(null, new object[] { hwnd, Enum.ToObject(post.GetParameters()[1].ParameterType, msg), wParam, IntPtr.Zero });
        }

        // The binding source that builds the Progress.Data helpers is the runtime's: their constructors are internal.
        public static T Make<T>(params object[] args)
        {
            return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic, null, args, null);
        }
    }

    public class Ticker
    {
        public event EventHandler Ticked;
        public void Tick() { Ticked(this, EventArgs.Empty); }
    }

    public class HybridForm : System.ComponentModel.Component, IAblProxy
    {
        /// <summary>
        /// Depth is 1 here, so the bridge's GetField call carries 3, 10 and 1.
        /// </summary>
        [FieldIndex(3), FieldDType(10), FieldDepth(1)]
        public Timer refreshTimer;
        public ProxyHandleHolder PHH { get; set; }
    }

    /// <summary>
    /// Has constructors, methods, properties and fields at public, protected and private access,
    /// plus a generic method, an event and an interface, for type inspection.
    /// </summary>
    public class Sample : IDisposable
    {
        public Sample() { }
        protected Sample(int x) { }
        private Sample(string s) { }
        public void A(int a, string b) { }
        protected void B() { }
        private void C() { }
        internal void D() { }
        public T G<T>(T t) { return t; }
        public int P { get; set; }
        private int Q { get; set; }
        public event EventHandler E { add { } remove { } }
        public int F;
        protected int Fp;
        private int Fx;
        public void Dispose() { }
    }
}
