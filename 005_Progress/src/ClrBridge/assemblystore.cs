namespace Progress.ClrBridge
{
    using System;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.IO;
    using System.Security;
    using System.Security.Policy;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using System.Collections.Concurrent;
    using System.Runtime.Versioning;

    using Progress.ClrBridge;
    using Progress.Message;

    /// <summary>
    /// Manages loading assemblies and types via the assemblies.xml file
    /// </summary>
    public sealed class AssemblyStore : ITypeResolutionService
    {
        /// <summary>
        /// Created eagerly, so the constructor below runs once per process and adds exactly one
        /// AssemblyResolve handler for the store.
        /// </summary>
        private static readonly AssemblyStore _instance = new AssemblyStore();
        /// <summary>
        /// Guards _assembliesdirty, which watcher threads set and callers of GetType read and
        /// clear.
        /// </summary>
        private static ReaderWriterLock _assemblieslock = new ReaderWriterLock();
        private static bool _assembliesdirty = false;

        /// <summary>
        /// Gets the singleton instance of the assembly store.
        /// </summary>
        public static AssemblyStore Instance
        {
            get { return _instance; }
        }

        private AssemblyStore()
        {
            System.Drawing.Point origin = new Point(0,0);
            AnchorStyles anchor = AnchorStyles.None;
            this._filename = null;
            this._assembliesPath = null;
            this._typecache = new ConcurrentDictionary<string, Type>();
            bInit = false;

            // Every failed bind in the current domain now goes through OEAssemblyResolveHandler,
            // even when this store is not otherwise used.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OEAssemblyResolveHandler);
            bInResolve = false;
            bUseAppDomain = false;
        }

        private string _filename;
        private string _assembliesPath;

        /// <summary>
        /// Sets the directory to the assemblies.xml file.
        /// </summary>
        public string AssembliesPath
        {
            get { return _assembliesPath; }
            set
            {
                _assembliesPath = value;
                // Null or empty falls back to the current directory, so after the setter runs
                // _filename and AssembliesPath are never null.
                if (value == null || value.Equals("")) {
                    _assembliesPath = System.Environment.CurrentDirectory;
                }
                // The watcher filter in WatchAssemblies uses the same file name, so both must
                // change together.
                _filename = Path.Combine(_assembliesPath, "assemblies.xml");

                /* Whenever the path changes, we need to watch a new assemblies.xml file. */
                WatchAssemblies();
            }
        }

        /// <summary>
        /// Loads all the assemblies from the assemblies.xml file
        /// found in the AssembliesPath.
        /// </summary>
        public bool Load()
        {
            // Returns false until AssembliesPath has been set or while the file is absent. XML and
            // IO errors are not caught here and reach the caller.
            if (_filename == null) {
                return false;
            }

            if (!System.IO.File.Exists(_filename)) {
                return false;
            }

            using (XmlTextReader r = new XmlTextReader(_filename)) {
                // With no resolver, external DTDs and entities named in the file are not fetched.
                r.XmlResolver = null;
                while (r.Read()) {
                    // End tags also match this test. GetAttribute returns null for them, and
                    // ReferenceAssembly(string) ignores null, so each entry is loaded once.
                    if (r.Name == "assembly") {
                        ReferenceAssembly(r.GetAttribute("name"));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Loads an assembly by its assembly name
        /// </summary>
        /// <param name="name">The assembly name to reference.</param>
        public void ReferenceAssembly(string name)
        {
            if (name == null)
                return;

            // A malformed name or a load failure is swallowed so one bad entry does not stop the
            // rest of the file from loading.
            try
            {
                ReferenceAssembly(new AssemblyName(name));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A convenience function to see if a type exists
        /// </summary>
        /// <param name="name">the name of the type to find</param>
        public bool TypeExists(string name)
        {
            Type type = GetType(name, false, false);
            if (type != null)
                return true;
            return false;
        }

        /// <summary>
        /// Looks up and returns a loaded assembly, throwing an
        /// exception if specified and the assembly is not found.
        /// </summary>
        /// <param name="name">The AssemblyName to find.</param>
        /// <param name="throwOnError">True to throw an exception.</param>
        public Assembly GetAssembly(AssemblyName name, bool throwOnError)
        {
            foreach (Assembly a in GetAssemblies()) {
                // Exact full display name comparison, so a partial name without version or key
                // never matches a loaded assembly.
                if (name != null && a.FullName.Equals(name.FullName)) {
                    return a;
                }
            }
            if (throwOnError) {

                throw new Exception(ProMessage.GetMessage(BRMsg.brMSG002, name.ToString()));
            }
            return null;
        }

        /// <summary>
        /// Looks up and returns a loaded assembly.
        /// </summary>
        /// <param name="name">The assembly name to find.</param>
        public Assembly GetAssembly(AssemblyName name)
        {
            return GetAssembly(name, false);
        }

        /// <summary>
        /// Returns the pathname of the specified loaded assembly.
        /// </summary>
        public String GetPathOfAssembly(AssemblyName name)
        {
            Assembly assemblyLoaded = GetAssembly(name);

            if (assemblyLoaded != null) {
                return assemblyLoaded.Location;
            }
            return null;
        }

        /// <summary>
        /// Returns a loaded type specified by an assembly qualified
        /// name. This method will throw if the type is not loaded.
        /// </summary>
        /// <param name="name">The type to find.</param>
        public Type GetType(string name, bool throwOnError, bool ignoreCase)
        {
            Type type = null;
            // Runs before every lookup so a changed assemblies.xml is loaded first. Types already
            // in _typecache are kept.
            CheckForAssemblyChanges();

            if (name == null) {
                if (throwOnError) {
                    throw new ArgumentNullException("Null type name");
                }
            } else if (IsAssemblyQualifiedName(name)) {
                type = System.Type.GetType(name, throwOnError, ignoreCase);
            } else if (!_typecache.TryGetValue(name, out type)) {
                type = Find(name, throwOnError, ignoreCase);
            }

            // When throwOnError is true, type is not null here: a null name, a failed Type.GetType
            // and a failed Find all throw first.
            if (throwOnError && type.IsNotPublic)
            {
                throw new TypeLoadException(name);
            }

            return type;
        }

        /// <summary>
        /// Returns a loaded type specified by the assembly qualified
        /// name.
        /// </summary>
        /// <param name="name">The type to find.</param>		
        public Type GetType(string name, bool throwOnError)
        {
            return GetType(name, throwOnError, false);
        }

        /// <summary>
        /// Returns a loaded type specified by the assembly qualified
        /// name.
        /// </summary>
        /// <param name="name">The type to find.</param>		
        public Type GetType(string name)
        {
            return GetType(name, false);
        }
        /// <summary>
        /// Loads an assembly
        /// </summary>
        /// <param name="name">The assembly name to reference.</param>
        public void ReferenceAssembly(AssemblyName name)
        {
            // Unlike the string overload, this lets load failures propagate.
            Assembly.Load(name);
        }

        /// <summary>
        /// Returns an array of the current loaded assemblies in
        /// the order loaded.
        /// </summary>
        public Assembly[] GetAssemblies()
        {
            // All assemblies in the current domain, not only those listed in assemblies.xml.
            return System.AppDomain.CurrentDomain.GetAssemblies();
        }

        private Type Find(string name, bool throwOnError, bool ignoreCase)
        {
            Type type = FindType(name, ignoreCase);

            if (throwOnError && type == null) {
                throw new TypeLoadException(name);
            }

            return type;
        }

        private Type FindType(string name, bool ignoreCase)
        {
            if (name == null) {
                return null;
            }

            // An empty name returns null without scanning the assemblies.
            if (name.Length == 0) {
                return null;
            }

            Type type = null;
            // The first assembly in load order that defines the name wins, and the result is
            // cached under the name as given.
            foreach(Assembly a in GetAssemblies()) {
                type = a.GetType(name, false, ignoreCase);
                if (type != null) {
                    _typecache[name] = type;
                    break;
                }
            }
            return type;
        }

        private bool IsAssemblyQualifiedName(string name)
        {
            return (name.IndexOf(',') != -1);
        }

        /* Runs on a thread pool thread. */
        private void OnAssembliesChanged(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Waits up to 1000 ms. A timeout throws ApplicationException, caught below, and
                // this change notice is dropped. The reload itself happens on the next GetType.
                _assemblieslock.AcquireWriterLock(1 * 1000);

                _assembliesdirty = true;
                _assemblieslock.ReleaseWriterLock();
            }
            catch (ApplicationException)
            {
                /* The lock could not be acquired in time; skip it and continue on. */
            }
        }

        /* Reloads the assemblies if the assemblies.xml file changed. If a lock times out,
         * the check is skipped and tried again on the next request.
         */
        private void CheckForAssemblyChanges()
        {
            try
            {
                // Concurrent lookups can hold the reader lock together, so several may see the
                // flag set and each call Load.
                _assemblieslock.AcquireReaderLock(1 * 1000);
                try
                {
                    if (_assembliesdirty)
                    {
                        try
                        {
                            // XmlException and IOException are swallowed, for example while the
                            // file is still being written. The flag is still cleared below, so
                            // that change is not retried until the file changes again.
                            Load();
                        }
                        catch (XmlException)
                        {
                        }
                        catch (IOException)
                        {
                        }
                        try
                        {
                            // The flag is written only under the writer lock. If the upgrade times
                            // out, the flag stays set and the next lookup reloads.
                            LockCookie wr = _assemblieslock.UpgradeToWriterLock(1 * 1000);
                            try
                            {
                                _assembliesdirty = false;
                            }
                            finally
                            {
                                // Restores the reader lock so the ReleaseReaderLock below matches
                                // the acquire.
                                _assemblieslock.DowngradeFromWriterLock(ref wr);
                            }
                        }
                        catch (ApplicationException)
                        {
                        }
                    }
                }
                finally
                {
                    // Reached only after the acquire above succeeded. A timed-out acquire throws
                    // before this try is entered.
                    _assemblieslock.ReleaseReaderLock();
                }
            }
            catch (ApplicationException)
            {
            }
        }

        private FileSystemWatcher _assemblieswatcher = null;
        private void WatchAssemblies()
        {
            // Stops and disposes the old watcher so events from the previous folder no longer mark
            // the store dirty.
            if (_assemblieswatcher != null)
            {
                _assemblieswatcher.EnableRaisingEvents = false;
                _assemblieswatcher.Dispose();
            }
            _assemblieswatcher = new FileSystemWatcher();
            // Never null here, because the AssembliesPath setter fills _assembliesPath before
            // calling this method.
            _assemblieswatcher.Path = AssembliesPath;
            _assemblieswatcher.Filter = "assemblies.xml";
            _assemblieswatcher.Changed += new FileSystemEventHandler(OnAssembliesChanged);
            _assemblieswatcher.Created += new FileSystemEventHandler(OnAssembliesChanged);
            // Created and Renamed catch saves that replace the file instead of writing it in
            // place.
            _assemblieswatcher.Renamed += new RenamedEventHandler(OnAssembliesChanged);
            _assemblieswatcher.EnableRaisingEvents = true;
        }

        private ConcurrentDictionary<string, Type> _typecache;

        private AppDomain appDomain;
        private string mAppBase;
        private string mAppConfigFile;
        private bool bInit;
        private bool bUseAppDomain;
        private DeployLoader deployLoader;
        private bool bInResolve;
        private PermissionSet mLocalPermissions;
        private string mLoaderLocation;
        private string mLoaderAsm;
        private string mLoaderClass;
        private int mNumResolves;
        private long mSizeOfResolves;

        private Assembly OEAssemblyResolveHandler(Object sender, ResolveEventArgs args)
        {
            Assembly asRes = null;

            // Loading inside the handler can raise AssemblyResolve again. A nested call returns
            // null instead of recursing.
            if (bInResolve)
                return null;
            bInResolve = true;

            // The helper domain is set up on the first resolve. If that fails, bUseAppDomain stays
            // false and, because bInit is set, every later resolve returns null without retrying.
            if (!bInit) {
                InitAppDomain();
            }

            if (bUseAppDomain)
            {
                try
                {
                    // Null after UnloadAppDomain, so the next resolve builds a fresh helper
                    // domain.
                    if (deployLoader == null) {
                       BuildAppDomain();
                    }
                    // The helper domain returns a file path or null. The assembly is then loaded
                    // into this domain from that path.
                    string full = deployLoader.LoadAssembly(args.Name);
                    if (full != null)
                    {
                        // Load it in our AppDomain.
                        asRes = Assembly.LoadFrom(full);
                        // Counts successful resolves since the last BuildAppDomain. At 5 the
                        // helper domain is unloaded and rebuilt on the next resolve.
                        mNumResolves++;

                        FileInfo fi = new FileInfo(full);
                        mSizeOfResolves += fi.Length;
                    }

                    // Unload the domain every so many resolves.
                    if (mNumResolves >= 5)
                        UnloadAppDomain();
                }
                catch (Exception)
                {
                    // Be quiet...
                }
            }

            // The catch above keeps loader exceptions from skipping this reset, so later resolves
            // are not blocked.
            bInResolve = false;

            return asRes;
        }

        /// <summary>
        /// The helper domain uses the assemblies folder as its base, assemblies.config as its
        /// configuration and the current domain's permission set. Failures propagate to the caller.
        /// </summary>
        private void BuildAppDomain()
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationName = "OE Application";
            setup.ApplicationBase = mAppBase;
            setup.ConfigurationFile = mAppConfigFile;

            appDomain = AppDomain.CreateDomain(
                "OE Application Domain",
                null,
                setup,
                mLocalPermissions
            );

            // When loaded from the GAC, the loader must be created from its
            // assembly and class name rather than from Assembly.Location.
            //
            if (typeof(DeployLoader).Assembly.GlobalAssemblyCache)
            {
                try
                {
                    deployLoader = (DeployLoader) appDomain.CreateInstanceAndUnwrap(mLoaderAsm, mLoaderClass);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            else
            {
                try
                {
                    deployLoader = (DeployLoader) appDomain.CreateInstanceFromAndUnwrap(mLoaderLocation, mLoaderClass);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            // Counters apply per helper domain.
            mNumResolves = 0;
            mSizeOfResolves = 0;
        }

        private void UnloadAppDomain()
        {
            deployLoader = null;
            // deployLoader is cleared first, so the next resolve rebuilds through BuildAppDomain.
            AppDomain.Unload(appDomain);
        }

        private void InitAppDomain()
        {
            if (bInit) {
                return;
            }

            // Read once at the first resolve. A later AssembliesPath change does not alter the
            // base of rebuilt helper domains.
            mAppBase = (_assembliesPath != null) ? _assembliesPath : Environment.CurrentDirectory;
            // A relative name, resolved against the helper domain's ApplicationBase.
            mAppConfigFile = "assemblies.config";
            mLocalPermissions = System.AppDomain.CurrentDomain.PermissionSet;

            // Save off the assembly name and class name of the loader in case
            // we are in the GAC.
            //
            mLoaderAsm = typeof(DeployLoader).Assembly.GetName().FullName;
            mLoaderClass = typeof(DeployLoader).FullName;
            if (!typeof(DeployLoader).Assembly.GlobalAssemblyCache)
            {
                // If it's not in the GAC, then we can save off the Location for LoadFrom calls.
                //
                mLoaderLocation = typeof(DeployLoader).Assembly.Location;
            }

            bUseAppDomain = false;
            try
            {
               BuildAppDomain();
               bUseAppDomain = true;
            }
            catch (Exception)
            {
                // If there's a problem, we can't resolve Multi-Versioned Assemblies
                bUseAppDomain = false;
            }
            // Set even when BuildAppDomain failed, so initialisation is attempted only once.
            bInit = true;
        }
    }
}
