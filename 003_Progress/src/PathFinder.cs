using System;
using Microsoft.Win32;
using System.IO;

namespace Progress
{
    //***********************************************************************
    //This may sound weird, but originally this class was written to find 
    //instalations of XML Schema Definition Tool (Xsd.exe).  It has since
    //grownup to be able to find the latest installation of the CSharp comipler
    //(CSC.exe) as well.  The original name stuck.
    //***********************************************************************
    class PathFinder
    {
        public const string ARG_CSC = "/csc"; // Argument to gets path to csc.exe
        public const string ARG_XSD = "/xsd"; // Argument to gets path to xsd.exe

        public static string m_latestSupportedVersion = null;
        /// <summary>
        /// Policy subkey name at which both searches stop, so versions enumerated after it are
        /// ignored. Main sets it to "v1.1" before any lookup; if it were null, no search would stop
        /// early.
        /// </summary>
        public static string LatestSupportedVersion {
            get { return m_latestSupportedVersion; }
            set { m_latestSupportedVersion = value; }
        }

        //***********************************************************************
        //Main
        //***********************************************************************
        [STAThread]
        static void Main(string[] args)
        {
            string path;
            path = "";

            try
            {
                /* Set the LatestSupportedVersion above which we starts looking
                 * for another SDK as these are older Betas or pre-release
                 * bits.
                 */
                LatestSupportedVersion = "v1.1";

                for (int i = 0; i < args.Length; i++)
                {
                    // Lowercasing makes the switches case-insensitive, so "/CSC" matches ARG_CSC.
                    switch (args[i].ToLower())
                    {
                        case ARG_CSC:
                            {
                                // The separator goes only before later arguments, so "/csc /xsd"
                                // prints "<csc dir>;<xsd dir>" in argument order.
                                if (i > 0)
                                    path = path + ";";
                                path = path + GetCSCDir();
                                break;
                            }
                        case ARG_XSD:
                            {
                                if (i > 0)
                                    path = path + ";";
                                path = path + GetXSDDir();
                                break;
                            }
                        default:
                            {
                                // One unknown argument discards every directory already found,
                                // because the catch below returns before the path is written.
                                throw (new ArgumentException("Unknown argument", args[i]));
                            }
                    }
                }
            }
            catch (ArgumentException e)
            {
                // Only the error message is printed here, never a partial path.
                Console.WriteLine("Exception: {0}", e.Message);
                return;
            }

            //***********************************************************************
            //Write the path to the console
            //***********************************************************************
            Console.Write(path);
        }


        //***********************************************************************
        //Method for finding the location of Csharp compiler (CSC)
        //***********************************************************************
        static string GetCSCDir()
        {
            // Open up the registry subkey for the .NET Framework

            string installDir = ""; //return value
            // The .NETFramework key and its InstallRoot value must exist, since neither result is
            // checked before use.
            RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\.NETFramework");

            // Read the InstallRoot value.  This gives us the directory where the .Net Framework is installed
            // Installroot should look like "C:\WINDOWS\Microsoft.NET\Framework\"
            String installRoot = key.GetValue("InstallRoot").ToString();

            // Get the CLI tool version from the Policy sub-key.  There can be multiple CLI versions
            // HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\.NETFramework\Policy\v1.0\3705
            String[] subKeys = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\.NETFramework\\Policy").GetSubKeyNames();
            // installDir is overwritten by every later policy version that has csc.exe, so the
            // result is the last such version up to and including LatestSupportedVersion.
            foreach (String curSubKey in subKeys)
            {
                // CLI Policy version begins at a 'v', skip if not
                if (curSubKey[0] != 'v')
                    continue;

                // The name of the value is the cli tool version
                String[] valueNames = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\.NETFramework\\Policy\\" + curSubKey).GetValueNames();

                // Now check that target exists
                if (File.Exists(installRoot + curSubKey + "." + valueNames[0] + "\\" + "csc" + ".exe"))
                    installDir = installRoot + curSubKey + "." + valueNames[0];

                // Break the loop if we find a matching version to the
                // LatestSupportedVersion
                if (curSubKey.Equals(LatestSupportedVersion))
                    break;

            }

            // Make sure that we have a trailing backslash
            if (installDir != null && installDir.EndsWith("\\") == false)
                installDir = installDir + "\\";

            // Return a path with no reference to csc
            return installDir;
        }



        //***********************************************************************
        //Method for finding the location of XML Schema Definition Tool (XSD)
        //***********************************************************************
        static string GetXSDDir()
        {
            // Open up the registry subkey for the .NET Framework
            string xsdDir = ""; //return value
            String xsdSubDir = "";
            RegistryKey netFw = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\.NETFramework");

            // Get the SDK version
            String sdkRoot = null;
            // GetValue returns null when the value is absent, which the null check below relies
            // on.
            Object sdkInstallRoot = netFw.GetValue("sdkInstallRoot");
            
            // Make sure sdkInstallRoot isn't null
            if (sdkInstallRoot != null)
                sdkRoot = sdkInstallRoot.ToString();

            // Get the CLI tool version from the Policy sub-key.  There can be multiple CLI versions
            // HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\.NETFramework\Policy\v1.0\3705
            String[] subKeys = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\.NETFramework\\Policy").GetSubKeyNames();
            string fwVersion = null;
            // Unlike GetCSCDir, this loop does not check for files on disk. It keeps the last 'v'
            // subkey seen, up to LatestSupportedVersion.
            foreach (String curSubKey in subKeys)
            {
                // CLI Policy version begins at a 'v', skip if not
                if (curSubKey[0] != 'v' )
                    continue;

                fwVersion = curSubKey;
                    
                // Break the loop if we find a matching version to the
                // LatestSupportedVersion
                if (curSubKey.Equals(LatestSupportedVersion))
                    break;

            }

            // Now that we know the fwVersion, Check whether sdkInstallRootv1.1 exists
            // If it does, replace sdkRoot with this value
            if (fwVersion != null && fwVersion.Length > 0) {
                // The version-specific name, e.g. "sdkInstallRoot" + "v1.1" =
                // "sdkInstallRootv1.1", overrides the generic sdkInstallRoot when present.
                sdkInstallRoot = netFw.GetValue("sdkInstallRoot" + fwVersion);
                if (sdkInstallRoot != null)
                    sdkRoot = sdkInstallRoot.ToString();
            }


            // Only test for xsd.exe if there was no error in reading the registry
            // and the sdkInstallRoot entry exists
            if (sdkRoot != null && sdkRoot.Length > 0)
            {
                // Check for a trailing backslash
                if (sdkRoot.EndsWith("\\"))
                    xsdSubDir = "Bin\\";
                else
                    xsdSubDir = "\\Bin\\";

                // Now check that target exists
                if (File.Exists(sdkRoot + xsdSubDir + "xsd.exe"))
                    xsdDir = sdkRoot + xsdSubDir;
            }

            // Return a path with no reference to xsd
            return xsdDir;
        }
    }
}
