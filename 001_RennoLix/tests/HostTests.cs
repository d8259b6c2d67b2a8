/*
 * Checks the Utility members that read the registry, environment variables, files and the
 * assembly's own attributes. Each test writes the input it needs (registry keys, environment
 * variables or files), calls one member, asserts the result and then deletes the keys it created.
 * Registry keys under HKLM are written through TestHosts.LocalMachine, while the browser test
 * writes the real current-user hive.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace RennoLix.RTX64.Utility.Tests
{
  /// <summary>
  /// The calls that read the registry, the environment, files and the assembly's own attributes.
  /// </summary>
  public class HostTests
  {
    /// <summary>
    /// If the private field is renamed, GetField returns null and SetValue throws
    /// NullReferenceException, so this helper has to follow the field's name.
    /// </summary>
    static string HelpUrl()
    {
      // Rtx64HelpUrl keeps the first URL it finds; each read here starts without it.
      typeof(Utility).GetField("_rtx64HelpUrl", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
      return Utility.Rtx64HelpUrl;
    }

    [Fact]
    public void Rtx64HelpUrl_NewestSdkWithHelpUrl_ElseRootKey()
    {
      var machine = TestHosts.LocalMachine;
      try
      {
        using (var root = machine.CreateSubKey(@"SOFTWARE\RennoLix\RTX64"))
          root.SetValue("HelpUrl", "http://help/root");
        // With only the root key present, its HelpUrl value is returned.
        Assert.Equal("http://help/root", HelpUrl());

        using (var sdks = machine.CreateSubKey(@"SOFTWARE\RennoLix\RTX64SDKs"))
        {
          sdks.CreateSubKey("4.0").SetValue("HelpUrl", "http://help/4.0");
          sdks.CreateSubKey("4.1").SetValue("HelpUrl", "http://help/4.1");
          sdks.CreateSubKey("4.2").Close();
        }
        // SDK 4.2 is the newest but has no HelpUrl, so 4.1 wins over both 4.2 and the root key.
        // This shows that the newest SDK holding a value is chosen, not simply the newest SDK.
        Assert.Equal("http://help/4.1", HelpUrl());

        machine.DeleteSubKeyTree(@"SOFTWARE\RennoLix\RTX64");
        machine.DeleteSubKeyTree(@"SOFTWARE\RennoLix\RTX64SDKs\4.0");
        machine.DeleteSubKeyTree(@"SOFTWARE\RennoLix\RTX64SDKs\4.1");
        // Only the empty 4.2 key is left, so no source has a URL and the result is null.
        Assert.Null(HelpUrl());
      }
      finally
      {
        // Passing false means this cleanup does not throw if an assertion failed before the keys
        // were created.
        machine.DeleteSubKeyTree(@"SOFTWARE\RennoLix", false);
      }
    }

    [Fact]
    public void LaunchBrowser_StartsUserChoiceBrowser()
    {
      const string userChoice = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
      string log = Path.Combine(TestHosts.TempFolder(), "browser.log");
      string path = Environment.GetEnvironmentVariable("PATH");
      Environment.SetEnvironmentVariable("STANDIN_BROWSER_LOG", log);
      // Putting the stubs/browser folder first on PATH makes its program resolve ahead of any
      // installed one. That program is expected to write each URL it receives to the file named by
      // STANDIN_BROWSER_LOG.
      Environment.SetEnvironmentVariable("PATH", Path.Combine(TestHosts.Stubs(), "browser") + Path.PathSeparator + path);
      try
      {
        using (var key = Registry.CurrentUser.CreateSubKey(userChoice))
          key.SetValue("Progid", "ChromeHTML");
        Utility.LaunchBrowser("http://help/topic?id=4001000");
        // The browser runs in another process, so the test polls up to 100 times at 100 ms
        // intervals, about ten seconds, for the log to appear.
        for (int i = 0; i < 100 && !File.Exists(log); i++)
          Thread.Sleep(100);
        // Exactly one line is expected, holding the URL with its query string intact.
        Assert.Equal(new[] { "http://help/topic?id=4001000" }, File.ReadAllLines(log));
      }
      finally
      {
        Registry.CurrentUser.DeleteSubKeyTree(userChoice, false);
        Environment.SetEnvironmentVariable("PATH", path);
      }
    }

    [Fact]
    public void MaxConcurrencyHistory_LargestValue_ZeroWithoutKey()
    {
      var machine = TestHosts.LocalMachine;
      const string concurrency = @"Software\RennoLix\RTX64\RTTCPIP\Concurrency";
      // With no Concurrency key the result is 0.
      Assert.Equal(0u, Utility.MaxConcurrencyHistory);
      try
      {
        using (var key = machine.CreateSubKey(concurrency))
        {
          key.SetValue("a", 3, RegistryValueKind.DWord);
          key.SetValue("b", 9, RegistryValueKind.DWord);
          key.SetValue("c", 5, RegistryValueKind.DWord);
        }
        // The values 3, 9 and 5 give 9, so the largest DWORD is taken whatever the value names
        // are.
        Assert.Equal(9u, Utility.MaxConcurrencyHistory);
      }
      finally
      {
        machine.DeleteSubKeyTree(@"Software\RennoLix", false);
      }
    }

    [Fact]
    public void CheckEdition_EvalWhenEditionIniPresent()
    {
      // The trailing slash lets plain concatenation build the paths below, as in dir +
      // "bin/Edition.ini".
      string dir = TestHosts.TempFolder() + "/";
      Environment.SetEnvironmentVariable("RTX64DIR", dir);
      Environment.SetEnvironmentVariable("RTX64SDKDIR4", dir);
      // With no bin/Edition.ini under the folder, the result is RETAIL.
      Assert.Equal(Utility.RTX64_Edition.RETAIL, Utility.CheckEdition("RTX64", 4));

      Directory.CreateDirectory(dir + "bin");
      // The file is empty, so only its presence is what turns RTX64 and SDK64 into EVAL. TCPIP
      // stays RETAIL even with the file present.
      File.WriteAllText(dir + "bin/Edition.ini", "");
      Assert.Equal(Utility.RTX64_Edition.EVAL, Utility.CheckEdition("RTX64", 4));
      Assert.Equal(Utility.RTX64_Edition.EVAL, Utility.CheckEdition("SDK64", 4));
      Assert.Equal(Utility.RTX64_Edition.RETAIL, Utility.CheckEdition("TCPIP", 4));
    }

    [Fact]
    public void IsRTX64BootConfiguration_NeedsPositiveNumproc()
    {
      var machine = TestHosts.LocalMachine;
      // Writes SystemStartOptions under Control and then asks again, so each assertion sees only
      // its own options string.
      Func<string, bool> bootWith = options =>
      {
        using (var control = machine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control"))
          control.SetValue("SystemStartOptions", options);
        return Utility.IsRTX64BootConfiguration();
      };
      try
      {
        Assert.False(Utility.IsRTX64BootConfiguration());
        // Lowercase numproc=2 counts, so the option name is matched without regard to case.
        Assert.True(bootWith(" NOEXECUTE=OPTIN numproc=2"));
        Assert.False(bootWith(" NOEXECUTE=OPTIN"));
        // A NUMPROC of zero, or one with no value, is rejected. The processor count must be
        // positive.
        Assert.False(bootWith(" NUMPROC=0"));
        Assert.False(bootWith(" NOEXECUTE=OPTIN NUMPROC="));
      }
      finally
      {
        machine.DeleteSubKeyTree("SYSTEM", false);
      }
    }

    [Fact]
    public void Assembly_CarriesRTX64Version()
    {
      var assembly = typeof(Utility).Assembly;
      var version = assembly.GetType("RennoLix.InternalLib.RTX64Version");
      // GetType returns null if the type is missing, and then every lookup here throws
      // NullReferenceException.
      Func<string, object> constant = name => version.GetField(name).GetValue(null);
      Assert.Equal(constant("_COMPANY_NAME"), assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company);
      Assert.Equal(constant("_COPYRIGHT"), assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright);
      Assert.Equal(constant("_PRODUCT_NAME_FULL"), assembly.GetCustomAttribute<AssemblyProductAttribute>().Product);
      // Assembly_STR must equal Version.ToString() exactly, which is the four-part dotted form.
      Assert.Equal(constant("Assembly_STR"), assembly.GetName().Version.ToString());
    }
  }
}
