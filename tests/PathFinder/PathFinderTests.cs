/*
 * Runs PathFinder.exe under mono with MONO_REGISTRY_PATH pointing at a fresh folder that
 * netfx-registry.sh seeds. It then compares the exact standard output for one argument, an
 * upper-case argument, two arguments and an unknown one. Run reads only standard output and
 * ignores the exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace OpenEdge.Tests.PathFinder
{
    // PathFinder prints the csc.exe and xsd.exe folders of the stand-in .NET Framework
    // install that stubs/netfx-registry.sh writes into a private Mono registry.
    public class PathFinderTests
    {
        static string Run(string registry, string args)
        {
            var psi = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PathFinder.exe") + " " + args)
            { UseShellExecute = false, RedirectStandardOutput = true };
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void PrintsTheFoldersOfEachArgument()
        {
            string tmp = Path.Combine(Path.GetTempPath(), "pathfinder-" + Guid.NewGuid().ToString("N"));
            string registry = Path.Combine(tmp, "registry"), fw = Path.Combine(tmp, "fw");
            var seed = new ProcessStartInfo("bash", "\"" + Path.Combine(Root(), "stubs", "netfx-registry.sh") + "\" \"" + fw + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true };
            seed.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            using (var p = Process.Start(seed)) { p.StandardOutput.ReadToEnd(); p.WaitForExit(); Assert.Equal(0, p.ExitCode); }

            // The expected folders join the seeded fw path with backslash-separated parts exactly
            // as the registry holds them, and are compared as is.
            string csc = fw + "/v1.1.4322\\", xsd = fw + "/sdk\\Bin\\";
            Assert.Equal(csc, Run(registry, "/csc"));
            Assert.Equal(xsd, Run(registry, "/XSD"));
            // Two arguments print their folders in argument order, joined by a semicolon, with no
            // trailing newline.
            Assert.Equal(csc + ";" + xsd, Run(registry, "/csc /xsd"));
            Assert.StartsWith("Exception: Unknown argument", Run(registry, "/csc /bogus"));
        }

        static string Root()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends with a slash, so it is trimmed before each step up; without it,
            // GetDirectoryName would return the same folder.
            while (!File.Exists(Path.Combine(dir, "OpenEdge.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }
    }
}
