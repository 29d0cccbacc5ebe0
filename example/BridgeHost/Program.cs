/*
 * Runs the bridge's features in turn against a console runtime and prints one numbered line for
 * each of steps 11 to 21. The steps cover browsing and inspecting types, resolving a type through
 * assemblies.xml, the enum, string and resx helpers, UInt96 arithmetic, events and receiver
 * garbage, hybrid field filling, ProWindow messages and the child-buffer data helpers. A single
 * Runtime object serves as assembly visitor, type system and callback target, so every bridge
 * object built in Main reports back into its lists and console output. Its Builders and Garbage
 * lists build up across the steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Progress.ClrBridge;
using Progress.Data;
using Progress.Util;

namespace BridgeHost
{
    /// <summary>Plays the ABL runtime: what it hands the bridge, and no more.</summary>
    public class Runtime : IAssemblyVisitor, ITypeSystem, IClrToPro
    {
        /// <summary>
        /// Holds every class and interface the browser visits, in visit order; step 11 splits this
        /// list by IsInterface to count each kind.
        /// </summary>
        public readonly List<Type> Browsed = new List<Type>();
        /// <summary>
        /// CreateBuilder appends one visitor per type it builds, so the last entry belongs to the
        /// last type built; step 12 reads Count and Last().
        /// </summary>
        public readonly List<CountingVisitor> Builders = new List<CountingVisitor>();
        public readonly GarbageList Garbage = new GarbageList();
        public readonly ProxyFactory Proxies = new ProxyFactory();
        public string Propath;
        /// <summary>
        /// Opaque ids start at 100 and rise by one per NewHybrid, so the first hybrid in step 19
        /// prints #100.
        /// </summary>
        private ulong _nextId = 100;

        public void VisitAssembly(Assembly assembly) { Console.WriteLine("   loaded " + assembly.GetName().Name); }
        public void VisitClass(Type type) { Browsed.Add(type); }
        public void VisitInterface(Type type) { Browsed.Add(type); }

        /// <summary>
        /// Answers true only for System.Object, whatever optimizecall says.
        /// </summary>
        public bool ContainsType(Type type, bool optimizecall) { return type == typeof(object); }
        public ITypeVisitor CreateBuilder() { var builder = new CountingVisitor(); Builders.Add(builder); return builder; }

        public void HandleUIEvent(object sender, EventArgs e, ulong handle, string method, int methodId, int rncoddIdx)
        {
            // sender must not be null, because its type name is printed.
            Console.WriteLine("   HandleUIEvent: run {0} in #{1} (handler {2}) for a {3}", method, handle, methodId, sender.GetType().Name);
        }

        /// <summary>
        /// Runs when a subscribed receiver is finalized; queuing its handle is what lets step 18
        /// read it back from GetGarbageAndClear.
        /// </summary>
        public void SubscriptionFinalized(ulong handle) { Garbage.AddUnsubscribed(handle); }

        public object NewHybrid(string name)
        {
            // Asks the proxy factory for the named type, creates it with its parameterless
            // constructor and attaches a holder carrying the next opaque id.
            object hybrid = Activator.CreateInstance(Proxies.GetProxyType(name, true));
            ((IAblProxy)hybrid).PHH = new ProxyHandleHolder(hybrid, _nextId++);
            return hybrid;
        }

        public object GetField(ulong opaqueId, int index, int dtype, int depth)
        {
            // Ignores the id, type and depth, and returns a fresh timer whose interval scales with
            // the field index: refreshTimer has index 3, so step 19 prints 300.
            return new System.Windows.Forms.Timer { Interval = 100 * index };
        }

        public string FindOnPropath(string fileName)
        {
            // Propath here is a single directory rather than a list; a missing file yields null
            // instead of a path.
            string path = Path.Combine(Propath, fileName);
            return File.Exists(path) ? path : null;
        }

        public void HandleSocketEvent(int msg, long queueElemAddr)
        {
            // Prints the message in hex, so the 0x3402 posted in step 20 shows as 0x3402.
            Console.WriteLine("   HandleSocketEvent(0x{0:X}, {1})", msg, queueElemAddr);
        }
    }

    public class Ticker
    {
        public event EventHandler Ticked;
        /// <summary>
        /// Raises Ticked directly, so at least one handler must be attached first.
        /// </summary>
        public void Tick() { Ticked(this, EventArgs.Empty); }
    }

    /// <summary>Stands for the proxy type of an ABL class that inherits a .NET class.</summary>
    public class HybridForm : Component, IAblProxy
    {
        /// <summary>
        /// The bridge reads these attributes to call GetField with index 3, data type 10 and depth
        /// 0 for this field.
        /// </summary>
        [FieldIndex(3), FieldDType(10), FieldDepth(0)]
        public System.Windows.Forms.Timer refreshTimer;

        public ProxyHandleHolder PHH { get; set; }
    }

    public static class Program
    {
        public static void Main()
        {
            string home = AppDomain.CurrentDomain.BaseDirectory;
            // Propath and, later, AssembliesPath both point at the executable's folder, so
            // assemblies.xml and Demo/Strings.resx must sit beside it.
            var avm = new Runtime { Propath = home };
            // The ClrApi is created for its effect and not kept; it must exist before step 16,
            // whose ResourceManager finds files through this runtime's FindOnPropath.
            new ClrApi(avm);

            var browser = new TypeBrowser(avm, avm);
            Assembly progress = typeof(TypeBrowser).Assembly;
            browser.LoadAssembly(progress.Location);
            browser.GetTypes(progress.FullName);
            Console.WriteLine("11 browse: {0} classes, {1} interfaces in {2}", avm.Browsed.Count(t => !t.IsInterface),
                              avm.Browsed.Count(t => t.IsInterface), progress.GetName().Name);

            // Inspect builds a type's ancestors before the type itself, so the last builder holds
            // the counts for CountingVisitor.
            browser.Inspect("Progress.ClrBridge.CountingVisitor");
            CountingVisitor counts = avm.Builders.Last();
            Console.WriteLine("12 inspect CountingVisitor: {0} types built; public {1}, protected {2}, constructors {3}, interfaces {4}",
                              avm.Builders.Count, counts.PublicCount, counts.ProtectedCount, counts.ConstructorCount, counts.InterfaceCount);

            AssemblyStore store = AssemblyStore.Instance;
            // Checked before Load, this prints False; once assemblies.xml is loaded, the type
            // resolves to System.Runtime.Caching.
            bool before = store.TypeExists("System.Runtime.Caching.MemoryCache");
            store.AssembliesPath = home;
            bool loaded = store.Load();
            Console.WriteLine("13 resolve MemoryCache: before {0}, assemblies.xml loaded {1}, now {2}", before, loaded,
                              TypeHelper.GetType("System.Runtime.Caching.MemoryCache").Assembly.GetName().Name);

            Console.WriteLine("14 enums: ReadOnly OR Hidden = {0}; Friday > Monday {1}; Friday = {2}; FileShare names {3}",
                              EnumHelper.Or(FileAttributes.ReadOnly, FileAttributes.Hidden),
                              EnumHelper.IsGreater(DayOfWeek.Friday, DayOfWeek.Monday),
                              EnumHelper.GetEnumVal("System.DayOfWeek", "Friday"), EnumHelper.GetEnumNames("System.IO.FileShare"));

            // Using the whole array gives ABL, repeating a char three times gives ---, and start 1
            // with length 3 over bridge gives rid.
            Console.WriteLine("15 strings: {0} {1} {2}", StringHelper.Create(new[] { 'A', 'B', 'L' }), StringHelper.Create('-', 3),
                              StringHelper.Create("bridge".ToCharArray(), 1, 3));

            // Only a neutral Strings.resx exists, so the fr-FR lookup falls back to its Greeting
            // value.
            Console.WriteLine("16 resx: ResourceHelper \"{0}\"; ResourceManager (fr-FR falls back) \"{1}\"",
                              ResourceHelper.Load("Strings.resx", Path.Combine(home, "Demo")).GetString("Greeting"),
                              new Progress.Util.ResourceManager("Demo.Strings").GetString("Greeting", CultureInfo.GetCultureInfo("fr-FR")));

            // Casting before multiplying keeps the product in 96 bits: 18446744073709551615 * 1000
            // + 7 = 18446744073709551615007. Dividing by 7 gives 2635249153387078802143, % 1000
            // gives 7, and One << 64 gives 18446744073709551616.
            UInt96 big = (UInt96)ulong.MaxValue * 1000 + 7;
            Console.WriteLine("17 UInt96: (2^64-1)*1000+7 = {0}; /7 = {1}; %1000 = {2}; 1<<64 = {3}; ToSingle = {4}",
                              big, big / 7, big % 1000, UInt96.One << 64, UInt96.ToSingle(big));

            Console.WriteLine("18 events:");
            var factory = new DelegateFactory(avm);
            var ticker = new Ticker();
            // Subscribing happens in a non-inlined method, so no local in Main still holds the
            // receiver when the collection below runs.
            SubscribeTickUnsubscribe(factory, ticker);
            // Collecting and waiting for finalizers lets the receiver report handle 42 through
            // SubscriptionFinalized; GetGarbageAndClear then returns the queued entries and
            // empties the list.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Console.WriteLine("   garbage list after the receiver is collected: \"{0}\"", avm.Garbage.GetGarbageAndClear());

            var hybrids = new HybridTypeManager(avm.Proxies, avm);
            // NewHybrid calls back into Runtime.NewHybrid for the instance, and then into
            // Runtime.GetField to fill refreshTimer.
            var form = (HybridForm)hybrids.NewHybrid(hybrids.GetHybridType("BridgeHost.HybridForm"));
            Console.WriteLine("19 hybrid: {0} #{1}, refreshTimer from the runtime with interval {2}",
                              form.GetType().Name, form.PHH.OpaqueId, form.refreshTimer.Interval);

            Console.WriteLine("20 ProWindow: post PROM_SOCKET_RECEIVE and WM_USER");
            var window = new ProWindow(avm);
            // Creating the handle gives the window a native handle that messages can be posted to.
            window.CreateHandle(new CreateParams { Caption = "" });
            Post(window.Handle, 0x3402, new IntPtr(16));
            Post(window.Handle, 0x0400, new IntPtr(1));
            // Pumping the queue once delivers both posts to ProWindow on this thread; only
            // PROM_SOCKET_RECEIVE reaches HandleSocketEvent.
            Application.DoEvents();

            // Order gets three rows with Num 10, 20 and 30; Customer and Invoice get one row each.
            DataSource customers = Source("Customer", 1), orders = Source("Order", 3), invoices = Source("Invoice", 1);
            var sources = new[] { customers, orders, invoices };
            var handles = new[] { new ProHandle(1001), new ProHandle(1002), new ProHandle(1003) };
            var allowEdit = Make<ChildrenAllowEdit>(sources, handles);
            // Setting by buffer name reaches orders, so orders.AllowEdit prints False.
            allowEdit["Order"] = false;
            var count = Make<ChildrenCount>(new[] { orders, invoices }, handles);
            // Position is zero-based, so 2 selects the third Order row and the input value reads
            // Num 30.
            orders.Position = 2;
            Console.WriteLine("21 data: Order AllowEdit {0}; Order rows {1}; Invoice rows {2}; Order input Num {3}", orders.AllowEdit,
                              count[handles[1]], count["Invoice"], Make<ChildrenInputValue>(sources, handles)["Order"]["Num"]);
            try {
                // No source has the buffer Shipment, so the indexer throws
                // IndexOutOfRangeException, and its message is printed.
                allowEdit["Shipment"] = true;
            } catch (IndexOutOfRangeException e) {
                Console.WriteLine("   " + e.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SubscribeTickUnsubscribe(DelegateFactory factory, Ticker ticker)
        {
            EventInfo ticked = typeof(Ticker).GetEvent("Ticked");
            // 42 is the subscriber handle and 7 the handler id; the method name is matched
            // regardless of case, so removing with "onticked" finds the delegate made for
            // "OnTicked".
            ticked.AddEventHandler(ticker, factory.CreateDelegate(ticker, ticked, 42, "OnTicked", 7, 0, null));
            ticker.Tick();
            ticked.RemoveEventHandler(ticker, factory.RemoveDelegate(ticker, ticked, 42, "onticked", 7, 0));
        }

        /* The ABL runtime posts its messages to the window: XplatUI under Mono, user32 on Windows. */
        private static void Post(IntPtr hwnd, int msg, IntPtr wParam)
        {
            // XplatUI exists only in Mono's WinForms assembly; where it is absent, user32's
            // PostMessage is used instead.
            Type xplat = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI");
            if (xplat == null) {
                PostMessage(hwnd, msg, wParam, IntPtr.Zero);
                return;
            }
            // XplatUI.PostMessage is internal and static and takes the message as the Msg enum, so
            // the int is converted to that parameter's type with Enum.ToObject.
            MethodInfo post = xplat.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null,
                new[] { typeof(IntPtr), typeof(Form).Assembly.GetType("System.Windows.Forms.Msg"), typeof(IntPtr), typeof(IntPtr) }, null);
            post.Invoke(null, new object[] { hwnd, Enum.ToObject(post.GetParameters()[1].ParameterType, msg), wParam, IntPtr.Zero });
        }

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

        private static DataSource Source(string buffer, int rows)
        {
            // Each table is named tt plus the buffer name and has one int column, Num, holding ten
            // times the row number.
            var table = new DataTable("tt" + buffer);
            table.Columns.Add("Num", typeof(int));
            for (int i = 1; i <= rows; i++)
                table.Rows.Add(10 * i);
            return new DataSource(buffer, table);
        }

        /* The binding source that builds these helpers is the runtime's; their constructors are internal. */
        private static T Make<T>(params object[] args)
        {
            // Picks a non-public instance constructor by the runtime types of args; each array
            // passed counts as one argument.
            return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic, null, args, null);
        }
    }
}
