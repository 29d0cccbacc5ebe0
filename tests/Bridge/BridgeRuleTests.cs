/*
 * Checks the rules the bridge jobs rely on, one fact per rule, each building its own AblRuntime
 * and reading back what it records. The runtime is handed to the inspector, browser, delegate
 * factory and hybrid manager, and its collections (Builders, Assemblies, Types, Calls, Garbage)
 * serve as the observed result. TempDir, WriteResx, Collect, SubscribeTickUnsubscribe and Source
 * come from the statically imported BridgeJobTests. Membership in the "Bridge" collection keeps
 * xUnit from running these alongside other tests of that collection, which also touch the shared
 * AssemblyStore.Instance.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Progress.ClrBridge;
using Progress.Data;
using Progress.Util;
using Xunit;
using static OpenEdge.Tests.Bridge.BridgeJobTests;

namespace OpenEdge.Tests.Bridge
{
    // The rules the bridge jobs rest on.
    [Collection("Bridge")]
    public class BridgeRuleTests
    {
        [Fact]
        public void WalkerVisitsDeclaredPublicAndProtectedMembersOnly_AndAncestorsOnlyOnce()
        {
            var avm = new AblRuntime();
            var inspector = new TypeInspector(avm, AssemblyStore.Instance);
            // Inspecting Sample first builds its ancestor IDisposable, so the builder list starts
            // with IDisposable's counts and then Sample's.
            inspector.Inspect(typeof(Sample));
            // IDisposable, then Sample: public A, G, Dispose, P, E, F; protected B, Fp; 2 constructors; 1 interface
            Assert.Equal(new[] { 1, 0, 0, 0, 6, 2, 2, 1 },
                         avm.Builders.SelectMany(c => new[] { c.PublicCount, c.ProtectedCount, c.ConstructorCount, c.InterfaceCount }));
            inspector.Inspect(typeof(Sample));   // the subject is searched in full again, its ancestors are not
            // The first inspection left two builders and the second adds only one for Sample,
            // giving 3; a second IDisposable builder would make it 4.
            Assert.Equal(3, avm.Builders.Count);
        }

        [Fact]
        public void StoresReportWhatTheyCannotFind()
        {
            var avm = new AblRuntime();
            var browser = new TypeBrowser(avm, avm);
            // Loading or listing a missing assembly through the browser does not throw, and it
            // records nothing in the runtime.
            browser.LoadAssembly("No.Such.Assembly");
            browser.GetTypes("No.Such.Assembly");
            Assert.Empty(avm.Assemblies);
            Assert.Empty(avm.Types);

            AssemblyStore store = AssemblyStore.Instance;
            // With the flag set, a missing assembly surfaces as a plain Exception carrying this
            // exact message.
            Assert.Equal("Could not find assembly 'Nope'.",
                         Assert.Throws<Exception>(() => store.GetAssembly(new AssemblyName("Nope"), true)).Message);
            // The boolean picks the failure mode: false yields null, true throws
            // TypeLoadException.
            Assert.Null(store.GetType("No.Such.Type", false));
            Assert.Throws<TypeLoadException>(() => store.GetType("No.Such.Type", true));
            Assert.Equal(typeof(TypeBrowser), store.GetType(typeof(TypeBrowser).AssemblyQualifiedName));
            Assembly bridge = typeof(TypeBrowser).Assembly;
            // The store reports an assembly's path as the loaded assembly's Location.
            Assert.Equal(bridge.Location, store.GetPathOfAssembly(bridge.GetName()));
        }

        [Fact]
        public void ResourcesPreferTheCultureFile_AndFallBackPerKey()
        {
            string dir = TempDir();
            WriteResx(Path.Combine(dir, "Strings.resx"), "Greeting", "Hello", "Only", "invariant only");
            WriteResx(Path.Combine(dir, "Strings.fr.resx"), "Greeting", "Bonjour");
            // The ClrApi instance is discarded; the test relies only on constructing it over a
            // runtime whose Propath maps each file name into dir, so ResourceManager finds
            // Strings*.resx there.
            new ClrApi(new AblRuntime { Propath = name => Path.Combine(dir, name) });
            var resources = new Progress.Util.ResourceManager("Strings");
            CultureInfo fr = CultureInfo.GetCultureInfo("fr-FR");
            // fr-FR has no file of its own, so the lookup lands on Strings.fr.resx, which holds
            // Greeting.
            Assert.Equal("Bonjour", resources.GetString("Greeting", fr));
            // Only is missing from the French file, so this single key falls back to the invariant
            // Strings.resx.
            Assert.Equal("invariant only", resources.GetString("Only", fr));
            Assert.Throws<FileNotFoundException>(() => ResourceHelper.Load("Strings.resx", Path.Combine(dir, "nowhere")));
        }

        [Fact]
        public void UInt96CarriesAcrossWords_AndRefusesWhatItCannotHold()
        {
            Assert.Equal((UInt96)(1UL << 40), UInt96.One << 40);
            // (2^32 − 1)(2^32 + 1) + 1 = 2^64 − 1 + 1 = 2^64, which equals UInt96(1, 0, 0), so the
            // first constructor argument is the highest 32-bit word.
            Assert.Equal(new UInt96(1, 0, 0), (UInt96)uint.MaxValue * ((UInt96)uint.MaxValue + 2) + 1);
            // 2^64 is one more than ulong.MaxValue, so the comparison has to consult the high
            // word.
            Assert.True(new UInt96(1, 0, 0) > (UInt96)ulong.MaxValue);
            Assert.Throws<OverflowException>(() => UInt96.MaxValue + 1);
            Assert.Throws<ArithmeticException>(() => UInt96.Zero - 1);
            Assert.Throws<DivideByZeroException>(() => UInt96.One / 0);
            Assert.Throws<OverflowException>(() => UInt96.ToUInt64(new UInt96(1, 0, 0)));
        }

        [Fact]
        public void HandlerWithoutCallbackIsNotReportedWhenCollected()
        {
            var avm = new AblRuntime();
            // The handle is passed as −7, and the recorded call is expected to carry 7.
            Collect(SubscribeTickUnsubscribe(new DelegateFactory(avm), new Ticker(), -7));
            Assert.Equal(7, avm.Calls.Single()[4]);
            // The handler had no callback, so collecting it leaves nothing pending in the
            // runtime's garbage list.
            Assert.False(avm.Garbage.HasGarbage());
        }

        [Fact]
        public void HybridsRefuseWhatIsNotTheirs()
        {
            var avm = new AblRuntime();
            var hybrids = new HybridTypeManager(avm.Proxies, avm);
            // With the flag false, an ordinary CLR type name yields null; the default overload
            // throws instead.
            Assert.Null(hybrids.GetHybridType("System.String", false));
            Assert.Throws<TypeLoadException>(() => hybrids.GetHybridType("System.String"));
            Assert.Null(hybrids.NewHybrid(typeof(string)));

            avm.Field = () => new Component();   // the ABL class gives a value the proxy's field cannot hold
            Assert.Throws<OutOfDateException>(() => hybrids.NewHybrid("OpenEdge.Tests.Bridge.HybridForm"));

            avm.Hybrid = new InvalidOperationException("no such class");   // the runtime answers with an error
            // The runtime's own exception instance reaches the caller unchanged, not wrapped.
            Assert.Same(avm.Hybrid, Assert.Throws<InvalidOperationException>(() => hybrids.NewHybrid("Acme.Missing")));
            Assert.False(HybridTypeManager.IsDesignTime);
        }

        [Fact]
        public void DataHelpersSeeOnlyTheChildBuffers()
        {
            // Customer and Order are the top-level buffers; the helpers below are expected to know
            // only child buffers.
            DataSource customers = Source("Customer", 1), orders = Source("Order", 2);
            var sources = new[] { customers, orders };
            var handles = new[] { new ProHandle(1001), new ProHandle(1002) };
            var allowEdit = AblRuntime.Make<ChildrenAllowEdit>(sources, handles);
            // Customer is not a child buffer, so indexing by its name throws, and the message
            // names both the buffer and the helper type.
            Assert.Equal("There is no buffer 'Customer' among the children of this ChildrenAllowEdit.",
                         Assert.Throws<IndexOutOfRangeException>(() => allowEdit["Customer"]).Message);
            // Handle 1001 belongs to Customer, so setting it fails too, and the assertion below
            // shows AllowEdit stayed true.
            Assert.Throws<IndexOutOfRangeException>(() => allowEdit[handles[0]] = false);
            Assert.Throws<IndexOutOfRangeException>(() => AblRuntime.Make<ChildrenInputValue>(sources, handles)["Customer"]);
            Assert.True(customers.AllowEdit);

            // With only Order among the sources, the Customer handle gets a count of 0 rather than
            // an exception.
            Assert.Equal(0, AblRuntime.Make<ChildrenCount>(new[] { orders }, handles)[handles[0]]);
            // Even with null sources, an unknown buffer name yields 0 for ChildrenCount, unlike
            // the name lookups above.
            Assert.Equal(0, AblRuntime.Make<ChildrenCount>(null, handles)["ttOrder"]);
        }
    }
}
