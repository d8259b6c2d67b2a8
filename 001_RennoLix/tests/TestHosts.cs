using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Xunit;

// FormatCplCommand names the calling assembly by its Guid.
[assembly: Guid("5b0c6a53-1f0e-4d2b-9b7e-3f4f1c2a7d10")]
// The tests set process-wide state (environment variables, the registry), so none runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RennoLix.RTX64.Utility.Tests
{
  /// <summary>
  /// The hosts the tests run the library against: HKLM in a temporary folder (Mono's
  /// MONO_REGISTRY_PATH, set before the first registry access), never the machine's own, and
  /// temporary files.
  /// </summary>
  static class TestHosts
  {
    static TestHosts()
    {
      Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", TempFolder());
    }

    public static RegistryKey LocalMachine
    {
      get { return Registry.LocalMachine; }
    }

    public static string TempFolder()
    {
      string folder = Path.Combine(Path.GetTempPath(), "rennolix-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      return folder;
    }

    /// <summary>
    /// The folder of the project's stand-ins, found above the test assembly.
    /// </summary>
    public static string Stubs()
    {
      string dir = AppDomain.CurrentDomain.BaseDirectory;
      while (!Directory.Exists(Path.Combine(dir, "stubs")))
        dir = Path.GetDirectoryName(dir.TrimEnd('/'));
      return Path.Combine(dir, "stubs");
    }
  }
}
