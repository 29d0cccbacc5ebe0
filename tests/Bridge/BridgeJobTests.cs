/*
 * Exercises the bridge one xUnit fact per numbered step, 11 to 21, each building a fresh
 * AblRuntime and checking what the bridge handed back to it. The internal static helpers make
 * temporary folders, resx files and one-column data sources. They also run an event subscription
 * whose receiver must later be collected. The Bridge collection keeps these facts from running in
 * parallel with one another, which matters because AssemblyStore.Instance and
 * HybridTypeManager.IsDesignTime are shared by the whole process.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Progress.ClrBridge;
using Progress.Data;
using Progress.Util;
using Xunit;

namespace OpenEdge.Tests.Bridge
{
    // The bridge (005) as the ABL runtime (AblRuntime) drives it.
    [Collection("Bridge")]
    public class BridgeJobTests
    {
        /// <summary>
        /// The bridge assembly under test, reached through a type it defines.
        /// </summary>
        internal static readonly Assembly Progress = typeof(TypeBrowser).Assembly;

        internal static string TempDir()
        {
            // Each call gets a new, uniquely named folder, so facts never see one another's files.
            string dir = Path.Combine(Path.GetTempPath(), "bridge-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static void WriteResx(string path, params string[] nameValues)
        {
            // nameValues alternates names and values and must have an even length; the file is
            // written when the writer is disposed at the end of the using.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var writer = new ResXResourceWriter(path))
                for (int i = 0; i < nameValues.Length; i += 2)
                    writer.AddResource(nameValues[i], nameValues[i + 1]);
        }

        internal static DataSource Source(string buffer, int rows)
        {
            var table = new DataTable("tt" + buffer);
            table.Columns.Add("Num", typeof(int));
            for (int i = 1; i <= rows; i++)
                table.Rows.Add(10 * i);
            return new DataSource(buffer, table);
        }

        // Subscribes the runtime's handler, raises the event, unsubscribes; returns the receiver.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static WeakReference SubscribeTickUnsubscribe(DelegateFactory factory, Ticker ticker, int handlerId)
        {
            EventInfo ticked = typeof(Ticker).GetEvent("Ticked");
            Delegate handler = factory.CreateDelegate(ticker, ticked, 42, "OnTicked", handlerId, 0, null);
            ticked.AddEventHandler(ticker, handler);
            ticker.Tick();
            // FindDelegate matches the method name regardless of case, so ONTICKED finds OnTicked,
            // but it matches the handle exactly, so handle 43 finds nothing.
            Assert.Same(handler, factory.FindDelegate(ticker, ticked, 42, "ONTICKED", handlerId, 0));
            Assert.Null(factory.FindDelegate(ticker, ticked, 43, "OnTicked", handlerId, 0));
            // RemoveDelegate hands back the stored delegate for removal from the event and forgets
            // it, so the next lookup yields null.
            ticked.RemoveEventHandler(ticker, factory.RemoveDelegate(ticker, ticked, 42, "onticked", handlerId, 0));
            Assert.Null(factory.FindDelegate(ticker, ticked, 42, "OnTicked", handlerId, 0));
            // Only a weak reference to the receiver leaves this method; NoInlining keeps handler
            // from staying alive in the caller's frame.
            return new WeakReference(handler.Target);
        }

        internal static void Collect(WeakReference receiver)
        {
            // Tries up to ten collections and stops as soon as the receiver is gone; the assert
            // fails only if all ten leave it alive.
            for (int i = 0; i < 10 && receiver.IsAlive; i++) {
                var idle = new Thread(() => { });   // under Mono stale references keep the receiver until another thread runs
                idle.Start();
                idle.Join();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            Assert.False(receiver.IsAlive);
        }

        [Fact] // 11
        public void BrowsesTheTypesOfAnAssembly()
        {
            var avm = new AblRuntime();
            var browser = new TypeBrowser(avm, avm);
            browser.LoadAssembly(Progress.Location);
            browser.GetTypes(Progress.FullName);
            Assert.Equal(new[] { Progress }, avm.Assemblies);
            // Both sides are sorted by name, so visit order does not matter, only that every
            // exported type was visited.
            Assert.Equal(Progress.GetExportedTypes().OrderBy(t => t.FullName), avm.Types.OrderBy(t => t.FullName));
        }

        [Fact] // 12
        public void InspectsATypeAfterItsAncestors()
        {
            var avm = new AblRuntime();
            new TypeBrowser(avm, avm).Inspect("Progress.ClrBridge.CountingVisitor");
            // ITypeVisitor first (25 methods), then CountingVisitor (25 methods and 4 properties)
            Assert.Equal(new[] { 25, 0, 0, 0, 29, 0, 1, 1 },
                         avm.Builders.SelectMany(c => new[] { c.PublicCount, c.ProtectedCount, c.ConstructorCount, c.InterfaceCount }));
        }

        [Fact] // 13
        public void ResolvesATypeOfAnAssemblyListedInAssembliesXml()
        {
            string dir = TempDir();
            File.WriteAllText(Path.Combine(dir, "assemblies.xml"), "<references><assembly name=\"System.Runtime.Caching, " +
                              "Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a\" /></references>");
            AssemblyStore store = AssemblyStore.Instance;
            // The type stays unknown until the store loads assemblies.xml from AssembliesPath;
            // Load returns true once the listed assembly is read.
            Assert.False(store.TypeExists("System.Runtime.Caching.MemoryCache"));
            store.AssembliesPath = dir;
            Assert.True(store.Load());
            Assert.Equal("System.Runtime.Caching", TypeHelper.GetType("System.Runtime.Caching.MemoryCache", true).Assembly.GetName().Name);
        }

        [Fact] // 14
        public void EnumHelperComputesWithEnums()
        {
            Assert.Equal(FileAttributes.ReadOnly | FileAttributes.Hidden, EnumHelper.Or(FileAttributes.ReadOnly, FileAttributes.Hidden));
            Assert.Equal(FileAttributes.Hidden, EnumHelper.Xor(FileAttributes.ReadOnly | FileAttributes.Hidden, FileAttributes.ReadOnly));
            // Add sums the underlying values: Monday (1) plus Thursday (4) is 5, which is Friday.
            Assert.Equal(DayOfWeek.Friday, EnumHelper.Add(DayOfWeek.Monday, DayOfWeek.Thursday));
            Assert.True(EnumHelper.IsGreater(DayOfWeek.Friday, DayOfWeek.Monday));
            Assert.Equal(5L, EnumHelper.GetEnumVal("System.DayOfWeek", "Friday"));
            Assert.Equal("Saturday", EnumHelper.GetEnumName("System.DayOfWeek", 6));
            // Names and values come back comma-joined in declaration order, with Inheritable as
            // 16.
            Assert.Equal("None,Read,Write,ReadWrite,Delete,Inheritable", EnumHelper.GetEnumNames("System.IO.FileShare"));
            Assert.Equal("0,1,2,3,4,16", EnumHelper.GetEnumValues("System.IO.FileShare"));
        }

        [Fact] // 15
        public void StringHelperBuildsStrings()
        {
            Assert.Equal("ABL", StringHelper.Create(new[] { 'A', 'B', 'L' }));
            Assert.Equal("---", StringHelper.Create('-', 3));
            // Start index 1 and length 3 over bridge give rid.
            Assert.Equal("rid", StringHelper.Create("bridge".ToCharArray(), 1, 3));
        }

        [Fact] // 16
        public void LoadsResxThroughResourceHelperAndTheRuntimesPropath()
        {
            string dir = TempDir();
            WriteResx(Path.Combine(dir, "Demo", "Strings.resx"), "Greeting", "Hello");
            // The folder argument is a semicolon-separated list; the first entry has no
            // Strings.resx, so the file is found in the second.
            Assert.Equal("Hello", ResourceHelper.Load("Strings.resx", "nowhere;" + Path.Combine(dir, "Demo")).GetString("Greeting"));

            // This runtime's Propath maps any name into dir, and the ResourceManager's lookups
            // reach it through the ClrApi; only a neutral file exists, so fr-FR falls back to
            // Hello.
            new ClrApi(new AblRuntime { Propath = name => Path.Combine(dir, name) });
            var resources = new Progress.Util.ResourceManager("Demo.Strings");
            Assert.Equal("Hello", resources.GetString("Greeting", CultureInfo.GetCultureInfo("fr-FR")));
        }

        [Fact] // 17
        public void UInt96Arithmetic()
        {
            UInt96 big = (UInt96)ulong.MaxValue * 1000 + 7;
            Assert.Equal("18446744073709551615007", big.ToString());
            // The 23-digit value needs more than 64 bits; subtracting the 7 and then dividing by
            // 1000 restores ulong.MaxValue exactly.
            Assert.Equal("2635249153387078802143", (big / 7).ToString());
            Assert.Equal((UInt96)7, big % 1000);
            Assert.Equal((UInt96)ulong.MaxValue, (big - 7) / 1000);
            // The float keeps about seven significant digits of 18446744073709551615007.
            Assert.Equal(1.8446744e22f, UInt96.ToSingle(big));
        }

        [Fact] // 18
        public void EventCallsIntoTheRuntimeAndTheCollectedReceiverIsGarbage()
        {
            var avm = new AblRuntime();
            var ticker = new Ticker();
            // Ticking calls HandleUIEvent once; collecting the receiver calls
            // SubscriptionFinalized(42), which queues the entry "42,S", and clearing then leaves
            // no garbage.
            Collect(SubscribeTickUnsubscribe(new DelegateFactory(avm), ticker, 7));
            Assert.Equal(new object[] { ticker, EventArgs.Empty, 42UL, "OnTicked", 7, 0 }, avm.Calls.Single());
            Assert.Equal("42,S", avm.Garbage.GetGarbageAndClear());
            Assert.False(avm.Garbage.HasGarbage());
        }

        [Fact] // 19
        public void HybridGetsItsControlFieldsFromTheRuntime()
        {
            var timer = new Timer();
            var avm = new AblRuntime { Field = () => timer };
            var hybrids = new HybridTypeManager(avm.Proxies, avm);
            var form = (HybridForm)hybrids.NewHybrid(hybrids.GetHybridType("OpenEdge.Tests.Bridge.HybridForm"));
            Assert.Same(timer, form.refreshTimer);
            // GetField receives the hybrid's opaque id 100 and HybridForm's attributes (index 3,
            // dtype 10, depth 1), and the timer it returns is stored in the field.
            Assert.Equal(new object[] { 100UL, 3, 10, 1 }, avm.Calls.Single());
            Assert.True(avm.DesignTimeInNewHybrid);
            Assert.False(HybridTypeManager.IsDesignTime);
        }

        /// <summary>
        /// Needs a display, hence Xvfb when run headless.
        /// </summary>
        [Fact] // 20 (needs Xvfb)
        public void ProWindowHandsTheRuntimesMessagesBack()
        {
            var avm = new AblRuntime();
            var window = new ProWindow(avm);
            window.CreateHandle(new CreateParams { Caption = "" });
            AblRuntime.Post(window.Handle, 0x3402, new IntPtr(16));   // PROM_SOCKET_RECEIVE
            // A wParam above 32 bits checks that the element address reaches HandleSocketEvent as
            // a full 64-bit long.
            AblRuntime.Post(window.Handle, 0x3420, new IntPtr(0x100000010L));   // PROM_DEBUGGER_RESPONSE, an element above 4 GB
            AblRuntime.Post(window.Handle, 0x0400, new IntPtr(1));    // WM_USER: not the runtime's
            Application.DoEvents();
            // Only the two runtime messages are recorded, in posting order; WM_USER is dropped.
            Assert.Equal(new[] { new object[] { 0x3402, 16L }, new object[] { 0x3420, 0x100000010L } }, avm.Calls);
        }

        [Fact] // 21
        public void DataHelpersReachTheChildBuffers()
        {
            DataSource customers = Source("Customer", 1), orders = Source("Order", 3), invoices = Source("Invoice", 1);
            var sources = new[] { customers, orders, invoices };
            var handles = new[] { new ProHandle(1001), new ProHandle(1002), new ProHandle(1003) };
            AblRuntime.Make<ChildrenAllowEdit>(sources, handles)["Order"] = false;
            AblRuntime.Make<ChildrenAllowNew>(sources, handles)[handles[2]] = false;
            var allowRemove = AblRuntime.Make<ChildrenAllowRemove>(sources, handles);
            allowRemove["Invoice"] = false;
            // Each edit lands on the buffer named or the handle given: Order loses AllowEdit,
            // Invoice (handles[2]) loses AllowNew and AllowRemove, and the rest stay true.
            Assert.Equal(new[] { false, true, true, false, true, false },
                         new[] { orders.AllowEdit, invoices.AllowEdit, orders.AllowNew, invoices.AllowNew, allowRemove[handles[1]], allowRemove[handles[2]] });

            // Counts come from the table rows: three for Order and one for Invoice.
            var count = AblRuntime.Make<ChildrenCount>(new[] { orders, invoices }, handles);
            Assert.Equal(3, count[handles[1]]);
            Assert.Equal(1, count["Invoice"]);

            // Zero-based position 2 is the third row, whose Num of 30 is read both by column name
            // and by ordinal 0.
            orders.Position = 2;
            InputValue input = AblRuntime.Make<ChildrenInputValue>(sources, handles)[handles[1]];
            Assert.Equal(30, input["Num"]);
            Assert.Equal(30, input[0]);
        }
    }
}
