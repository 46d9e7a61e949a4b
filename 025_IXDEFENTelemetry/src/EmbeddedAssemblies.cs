using System.IO;
using Costura;
using Microsoft.AppCenter;

namespace IXDEFEN.Telemetry
{
    /// <summary>
    /// Hooks up loading of the assemblies embedded via Costura and extracts
    /// the embedded native libraries.
    /// </summary>
    internal static class EmbeddedAssemblies
    {
        public static void Extract()
        {
            // AssemblyResolve events.
            AssemblyLoader.Attach();

            ExtractNativeLibraries();
        }

        private static void ExtractNativeLibraries()
        {
            // AppCenter looks for its sqlite3 library beside its own assembly,
            // so extract it there.
            var assemblyDir = Path.GetDirectoryName(typeof(AppCenter).Assembly.Location);

            //   runtimes/win-x64/native/e_sqlite3.dll
            var resourcePath = Path.Combine(assemblyDir,
                "runtimes", "win-x64", "native", "e_sqlite3.dll");

            // An existing file is never overwritten, even if it differs from the embedded copy.
            if (File.Exists(resourcePath))
                return;

            // Creates the runtimes/win-x64/native folder beside the AppCenter assembly when it is
            // missing.
            Directory.CreateDirectory(Path.GetDirectoryName(resourcePath));

            var resourceName = typeof(EmbeddedAssemblies).Namespace + ".Resources.e_sqlite3.x64.e_sqlite3.dll";

            // Only the x64 library is extracted, into the win-x64 folder.
            using (var resourceStream = typeof(EmbeddedAssemblies).Assembly.GetManifestResourceStream(resourceName))
            using (var fileStream = File.OpenWrite(resourcePath))
                resourceStream.CopyTo(fileStream);
        }
    }
}
