namespace Progress.ClrBridge
{
    using System;
    using System.ComponentModel.Design;
    using System.IO;
    using System.Reflection;
    using System.Security;
    using System.Security.Policy;
    using System.Collections.Generic;
    using System.Runtime.Versioning;

    using Progress.Message;

    /// <summary> 
    /// This class is a simple implementation of the ITypeResolutionService.
    /// This implementation of the ITypeResolutionService is designed to be used by the class browser
    /// and it uses a caching model whereby types and
    /// assemblies are loaded only once.
    /// </summary>
    public class BrowseStore : ITypeResolutionService
    {
        /// <summary>
        /// Defines a constructor so we can initialize a couple of items
        /// </summary>
        public BrowseStore()
        {
            // The first domain uses prowin32.exe.config from the DLC bin folder and stays unused
            // until SetDLCPath supplies a path. The second uses assemblies.config.
            _typecache = new Dictionary<string, Type>();
            appDomainData1 = new AppDomainData("Class Browser Domain 1");
            appDomainData1.bUseProwin32AppConfig = true;

            appDomainData2 = new AppDomainData("Class Browser Domain 2");

            // Each BrowseStore adds its own handler, and the event keeps the instance reachable
            // from the current domain.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OEAssemblyResolveHandler);
            bInResolve = false;
        }

        /// <summary>
        /// Looks up and returns a loaded assembly.
        /// </summary>
        /// <param name="name">The AssemblyName to find.</param>
        /// <param name="throwOnError">True to throw an exception if the assembly cannot be found.</param>
        public Assembly GetAssembly(AssemblyName name, bool throwOnError)
        {
            foreach (Assembly a in GetAssemblies()) {
                // Exact full display name comparison, so a partial name never matches.
                if (a.FullName.Equals(name.FullName)) {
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
        /// <param name="name">The AssemblyName to find.</param>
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
            
            if (name == null) {
                if (throwOnError) {
                    throw new ArgumentNullException("Null type name");
                }
            } else if (IsAssemblyQualifiedName(name)) {
                type = System.Type.GetType(name, throwOnError, ignoreCase);
            } else if (!_typecache.TryGetValue(name, out type)) {
                type = Find(name, throwOnError, ignoreCase);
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
            // Loads by full display name, so version and key in name take part in the bind.
            Assembly.Load(name.FullName);
        }
 
        /// <summary>
        /// Returns an array of the current loaded assemblies in
        /// the order loaded.
        /// </summary>
        public Assembly[] GetAssemblies()
        {
            return System.AppDomain.CurrentDomain.GetAssemblies();
        }

        /// <summary>
        /// Loads an assembly by strong name and returns
        /// a reference to it.
        /// </summary>
        /// <param name="name">A strong name.</param>
        public Assembly Load(string name)
        {
            return Assembly.Load(name);
        }

        /// <summary>
        /// Loads an assembly by pathname and returns
        /// a reference to it.
        /// </summary>
        /// <param name="pathname">An absolute pathname.</param>
        public Assembly LoadFrom(string pathname)
        {
            Assembly rtnVal = Assembly.LoadFrom(pathname);
            if (rtnVal == null)
            {
                FileInfo fi = new FileInfo(pathname);
                if (fi.Exists)
                {
                    // Set the AssembliesPath to the folder where this file is located,
                    // which resets the AppDomains, then try LoadFrom again.
                    //
                    SetAssembliesPath(fi.Directory.FullName);
                    rtnVal = Assembly.LoadFrom(pathname);
                }
            }
            return rtnVal;
        }

        /// <summary>
        /// Sets the path to the base of the DLC.
        /// </summary>
        /// <param name="path">An absolute pathname.</param>
        public void SetDLCPath(string path)
        {
            // Empty is treated as no DLC path.
            if ("".Equals(path)) {
                path = null;
            }

            _DLCPath = path;
            //
            // The AppDomain that uses the DLC's bin folder is unloaded
            // so it picks up the new path.
            //
            UnloadAppDomain(appDomainData1);
            // Clearing bInit makes the next resolve rerun InitAppDomain and pick up the new config
            // path. With a null path, InitAppDomain returns before setting bInit, so each resolve
            // tries again.
            appDomainData1.bUseAppDomain = false;
            appDomainData1.bInit = false;
        }

        /// <summary>
        /// Sets the folder used for assembly resolutions.
        /// If the path is different than before, the AppDomains used for
        /// browsing are reset to use that folder.
        /// </summary>
        /// <param name="path">An absolute pathname.</param>
        public void SetAssembliesPath(string path)
        {
            // Empty is treated as no path.
            if ("".Equals(path)) {
                path = null;
            }

            // Both null means nothing changed. Non-null paths are compared case-sensitively, so a
            // difference in case also resets the domains.
            if (path == null && _assembliesPath == null)
                return;

            if (path == null || !path.Equals(_assembliesPath)) {
                //
                // If the path changed, we need to reset the AppDomain used for browsing
                //
                _assembliesPath = path;

                // Both domains share one base folder.
                string AppBase = (_assembliesPath != null) ? _assembliesPath : Environment.CurrentDirectory;

                /* We need to unload the appdomain here so we pick up the new folders */
                appDomainData1.mAppBase = AppBase;

                appDomainData2.mAppBase = AppBase;

                // bInit is left set, so InitAppDomain is not rerun. The next resolve rebuilds each
                // domain in BuildAppDomain with the mAppBase set above.
                UnloadAppDomain(appDomainData1);
                UnloadAppDomain(appDomainData2);
            }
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
            // The first assembly in load order that defines the name wins, and it is cached under
            // the name as given.
            foreach(Assembly a in GetAssemblies()) {
                Type type = a.GetType(name, false, ignoreCase);
                if (type != null) {
                    _typecache[name] = type;
                    return type;
                }
            }
            return null;
        }

        private bool IsAssemblyQualifiedName(string name)
        {
            return (name.IndexOf(',') != -1);
        }

        /// <summary>
        /// Per-domain state. bInit means InitAppDomain has finished. bUseAppDomain is true only
        /// after a successful BuildAppDomain.
        /// </summary>
        private class AppDomainData
        {
            public string          mName;
            public AppDomain       appDomain;
            public string          mAppBase;
            public string          mAppConfigFile;
            public bool            bInit;
            public bool            bUseAppDomain;
            public DeployLoader    deployLoader; 
            public PermissionSet   mLocalPermissions;
            public bool            bUseProwin32AppConfig;
            public int             mNumResolves;
            public long            mSizeOfResolves;

            public AppDomainData(string name)
            {
                mName = name;
                bInit = false;
                bUseAppDomain = false;
                bUseProwin32AppConfig = false;
                mAppConfigFile = ASSEMBLIES_CONFIG;
                appDomain = null;
                deployLoader = null;
            }
        }

        /// <summary>
        /// Looked up in the bin folder under the DLC path.
        /// </summary>
        private const string PROWIN32_CONFIG      = "prowin32.exe.config";
        private const string ASSEMBLIES_CONFIG    = "assemblies.config";

        private Dictionary<string, Type> _typecache;
        private string _assembliesPath;
        private string _DLCPath;
        private AppDomainData appDomainData1;
        private AppDomainData appDomainData2;
        private bool bInResolve;
        /// <summary>
        /// Shared by both domains and filled in InitAppDomain before the first BuildAppDomain.
        /// </summary>
        public string mLoaderLocation;
        public string mLoaderAsm;
        public string mLoaderClass;

        private Assembly OEAssemblyResolveHandler(Object sender, ResolveEventArgs args)
        {
            // Loading inside the handler can raise AssemblyResolve again. A nested call returns
            // null instead of recursing.
            if (bInResolve)
                return null;
            bInResolve = true;

            Assembly asRes = null;

            /* Lazy init Appdomains */
            if (!appDomainData1.bInit) {
                InitAppDomain(appDomainData1);
            }
            if (!appDomainData2.bInit) {
                InitAppDomain(appDomainData2);
            }

            // The domain using prowin32.exe.config is searched first. The second domain is asked
            // only when the first finds nothing.
            if (appDomainData1.bUseAppDomain)
                asRes = SearchAppDomain(appDomainData1, args.Name);
            if (asRes == null && appDomainData2.bUseAppDomain)
                asRes = SearchAppDomain(appDomainData2, args.Name);

            bInResolve = false;

            return asRes;
        }
        private Assembly SearchAppDomain(AppDomainData appDomainData, string name)
        {
            Assembly ret = null;
            try
            {
                // Null after UnloadAppDomain, so the domain is rebuilt on demand.
                if (appDomainData.deployLoader == null) {
                    BuildAppDomain(appDomainData);
                }
                string full = appDomainData.deployLoader.LoadAssembly(name);
                if (full != null)
                {
                    // Load it in our AppDomain.
                    ret = Assembly.LoadFrom(full);
                    // Counts successful resolves since the last build. At 10 this domain is
                    // unloaded and rebuilt on the next search.
                    appDomainData.mNumResolves++;

                    FileInfo fi = new FileInfo(full);
                    appDomainData.mSizeOfResolves += fi.Length;
                }

                // Unload the domain every so many resolves.
                if (appDomainData.mNumResolves >= 10)
                    UnloadAppDomain(appDomainData);
            }
            catch (Exception)
            {
                // Be quiet.
            }
            return ret;
        }
        private void BuildAppDomain(AppDomainData appDomainData)
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationName = appDomainData.mName;
            setup.ApplicationBase = appDomainData.mAppBase;
            setup.ConfigurationFile = appDomainData.mAppConfigFile;

            // Both domains share this friendly name. ApplicationName above tells them apart.
            appDomainData.appDomain = AppDomain.CreateDomain(
                "Class Browser Application Domain",
                null,
                setup,
                appDomainData.mLocalPermissions
            );


            // When loaded from the GAC, the loader must be created from its
            // assembly and class name rather than from Assembly.Location.
            //
            if (typeof(DeployLoader).Assembly.GlobalAssemblyCache)
            {
                try
                {
                    appDomainData.deployLoader = (DeployLoader)appDomainData.appDomain.CreateInstanceAndUnwrap(mLoaderAsm, mLoaderClass);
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
                    appDomainData.deployLoader = (DeployLoader)appDomainData.appDomain.CreateInstanceFromAndUnwrap(mLoaderLocation, mLoaderClass);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            // Counters apply per built domain.
            appDomainData.mNumResolves = 0;
            appDomainData.mSizeOfResolves = 0;
        }

        private void UnloadAppDomain(AppDomainData appDomainData)
        {
            appDomainData.deployLoader = null;
            // appDomain is set to null after unloading, so repeated calls from SetAssembliesPath
            // and SetDLCPath do nothing.
            if (appDomainData.appDomain != null) {
                AppDomain.Unload(appDomainData.appDomain);
                appDomainData.appDomain = null;
            }
        }

        private void InitAppDomain(AppDomainData appDomainData)
        {
            if (appDomainData.bInit) {
                return;
            }

            if (appDomainData.bUseProwin32AppConfig)
            {
                //
                // This AppDomain uses the prowin32.exe.config from the DLC bin folder.
                // Without a DLC path it is not set up.
                //
                if (_DLCPath == null)
                    return;

                // For a DLC path D this gives D\bin\prowin32.exe.config on Windows.
                appDomainData.mAppConfigFile = Path.Combine(Path.Combine(_DLCPath, "bin"), PROWIN32_CONFIG);
            }

            // A base already set by SetAssembliesPath is kept.
            if (appDomainData.mAppBase == null)
            {
                appDomainData.mAppBase = (_assembliesPath != null) ? _assembliesPath : Environment.CurrentDirectory;
            }
            appDomainData.mLocalPermissions = System.AppDomain.CurrentDomain.PermissionSet;

            // Save off the assembly name and class name of the DeployLoader
            // in case we are in the GAC.
            //
            mLoaderAsm = typeof(DeployLoader).Assembly.GetName().FullName;
            mLoaderClass = typeof(DeployLoader).FullName;
            if (!typeof(DeployLoader).Assembly.GlobalAssemblyCache)
            {
                // If it's not in the GAC, then we can save off the Location for LoadFrom calls.
                //
                mLoaderLocation = typeof(DeployLoader).Assembly.Location;
            }

            // bUseAppDomain becomes true only if BuildAppDomain succeeds.
            appDomainData.bUseAppDomain = false;
            try
            {
               BuildAppDomain(appDomainData);
               appDomainData.bUseAppDomain = true;
            }
            catch (Exception)
            {
                // If there's a problem, we can't resolve Multi-Versioned Assemblies
                appDomainData.bUseAppDomain = false;
            }
            // Set even on failure, so a failed domain is not retried. Only SetDLCPath clears
            // bInit, and only for the first domain.
            appDomainData.bInit = true;
        }
    }
}
