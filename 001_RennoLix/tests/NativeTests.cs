/*
 * Checks the Utility and Product calls that go through RtUtility4.0.dll: error text, CPU and
 * memory queries, group membership, directory lookup, help topics and installed-component lookup.
 * The component tests write a list file and point RTX64_COMPONENTS at it, so each test sees only
 * the products it lists.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace RennoLix.RTX64.Utility.Tests
{
  /// <summary>
  /// The calls that go through RtUtility4.0.dll, run here against its stand-in in stubs/RtUtility.
  /// </summary>
  public class NativeTests
  {
    /// <summary>
    /// This is the POSIX errno value for an invalid argument, and it is expected in the exception
    /// text for an unknown code.
    /// </summary>
    const int EINVAL = 22;

    [Fact]
    public void ErrorCodeToString_KnownCodeText_UnknownCodeThrows()
    {
      Assert.Equal("No such file or directory", Utility.ErrorCodeToString(2));
      var error = Assert.Throws<Exception>(() => Utility.ErrorCodeToString(99999));
      Assert.Contains("error = " + EINVAL, error.Message);
    }

    [Fact]
    public void GetCpuIdInfo_NeedsSize()
    {
      var info = new CPU_ID_INFO { size = 8 };
      Utility.GetCpuIdInfo(ref info);
      var unsized = new CPU_ID_INFO();
      // A default struct has size 0, and the call rejects it by throwing.
      Assert.Throws<Exception>(() => Utility.GetCpuIdInfo(ref unsized));
    }

    [Fact]
    public void CoresMemoryAndHyperThreading()
    {
      Assert.True(Utility.GetNumberOfLogicalCores(out uint cores));
      Assert.True(Utility.IsHyperThreadingOn(out bool hyperThreading, out uint physical, out uint logical));
      Assert.Equal(cores, logical);
      Assert.InRange(physical, 1u, logical);
      // Hyper-threading is reported exactly when logical cores exceed physical ones. For example,
      // 8 logical cores and 4 physical cores give true.
      Assert.Equal(logical > physical, hyperThreading);
      Assert.True(Utility.LocalMemoryUsableRAM().ToUInt64() > 0);
    }

    [Fact]
    public void GetProcessRTX64GroupMembership_AdminIsUser_NullHandleFails()
    {
      bool admin = false, user = false;
      Assert.True(Utility.GetProcessRTX64GroupMembership(Process.GetCurrentProcess().Handle, ref admin, ref user));
      // Admin membership implies user membership.
      Assert.True(!admin || user);
      // A null process handle makes the call return false rather than throw.
      Assert.False(Utility.GetProcessRTX64GroupMembership(IntPtr.Zero, ref admin, ref user));
    }

    [Fact]
    public void GetRtx64Dir_ReadsRTX64DIR_SmallBufferTellsSize()
    {
      Environment.SetEnvironmentVariable("RTX64DIR", "/opt/rtx64/");
      var dir = new StringBuilder(260);
      int size = dir.Capacity;
      Assert.True(Utility.GetRtx64Dir(dir, ref size));
      Assert.Equal("/opt/rtx64/", dir.ToString());

      size = 4;
      Assert.False(Utility.GetRtx64Dir(new StringBuilder(4), ref size));
      // "/opt/rtx64/" is 11 characters, so the reported size of 12 includes room for a terminating
      // null.
      Assert.Equal(12, size);
    }

    [Fact]
    public void OpenHelpTopics_DecimalTopic_EmptyFails()
    {
      // The topic is passed as the decimal string of the enum value. An empty string fails.
      string topic = ((int)HelpTopic.control_panel_home).ToString();
      Assert.True(Utility.OpenHelpTopic(topic));
      Assert.True(Utility.OpenRuntimeHelpTopic(topic));
      Assert.True(Utility.OpenSDKHelpTopic(topic));
      Assert.False(Utility.OpenHelpTopic(""));
    }

    /// <summary>
    /// Each line is a product code, a version and then the friendly name, which takes the rest of
    /// the line.
    /// </summary>
    static void ListComponents(params string[] lines)
    {
      string list = Path.Combine(TestHosts.TempFolder(), "components.txt");
      File.WriteAllLines(list, lines);
      Environment.SetEnvironmentVariable("RTX64_COMPONENTS", list);
    }

    [Fact]
    public void IsFeatureInstalledEx_ListedProductOfThatMajor()
    {
      ListComponents("RTX64 4.1 RTX64 4.1 Runtime", "SDK64 3.7 RTX64 3.7 SDK");
      Assert.True(Product.IsFeatureInstalledEx("RTX64", 4, out string name));
      Assert.Equal("RTX64 4.1 Runtime", name);
      Assert.False(Product.IsFeatureInstalledEx("TCPIP", 4, out name));
      // SDK64 is listed only at 3.7, so asking for major version 4 fails. Matching is on the major
      // version.
      Assert.False(Product.IsFeatureInstalledEx("SDK64", 4, out name));
#pragma warning disable 612
      Assert.True(Product.IsFeatureInstalled("SDK64", 3));
#pragma warning restore 612
    }

    [Fact]
    public void GetFriendlyNameFromLicenseOptions_NamesOptions_UnlistedFails()
    {
      ListComponents("RTX64 4.1 RTX64 4.1 Runtime");
      Assert.True(Product.GetFriendlyNameFromLicenseOptions("RTX64", new[] { "TCPIP", "NAL" }, out string name));
      // The options are joined with ", " inside parentheses after the listed friendly name.
      Assert.Equal("RTX64 4.1 Runtime (TCPIP, NAL)", name);
      Assert.False(Product.GetFriendlyNameFromLicenseOptions("SDK64", new[] { "TCPIP" }, out name));
      // An unlisted product returns false and sets the name to an empty string, not null.
      Assert.Equal("", name);
    }

    [Fact]
    public void GetFriendlyNameFromLicenseOptions_LongNameWhole()
    {
      string longName = new string('R', 190);
      ListComponents("RTX64 4.1 " + longName);
      Assert.True(Product.GetFriendlyNameFromLicenseOptions("RTX64", new[] { "TCPIP" }, out string name));
      // A 190-character name comes back whole, followed by its options suffix.
      Assert.Equal(longName + " (TCPIP)", name);
    }
  }
}
