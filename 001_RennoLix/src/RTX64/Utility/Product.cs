/*
 * Wraps native installation and licence queries. Each public method allocates unmanaged buffers,
 * passes their pointers to a native export, and reads the results back into managed values. The
 * buffers are freed in a finally block. Success comes back as a bool and the name through an out
 * parameter, which stays empty on every failure path.
 */
using System;
using System.Runtime.InteropServices;

namespace RennoLix.RTX64.Utility
{
  public static class Product
  {
    [DllImport(Utility.RTUTILITY_DLL_NAME, SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    [return: MarshalAs(UnmanagedType.I1)]
    static extern bool IsThisFeatureInstalled(string featureName, uint majorVersion);
 
 
    [DllImport(Utility.RTUTILITY_DLL_NAME, SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    [return: MarshalAs(UnmanagedType.I1)]
    static extern bool IsComponentInstalledEx(string productCode, uint majorVersion, uint minorVersion, bool ignoreMinorVersion, IntPtr isInstalled, IntPtr friendlyName, IntPtr friendlyNameLength);
 
    [DllImport(Utility.RTUTILITY_DLL_NAME, SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.I1)]
    static extern bool GetNameFromLicenseOption(string productCode, string[] options, int numOptions, IntPtr friendlyName, IntPtr friendlyNameSize);

    /// <summary>
    /// The unchecked cast turns a negative majorVersion into a large unsigned value.
    /// </summary>
    [Obsolete]
    public static bool IsFeatureInstalled(string featureName, int majorVersion)
    {
      return IsThisFeatureInstalled(featureName, (uint)majorVersion);
    }
 
    public static bool IsFeatureInstalledEx(string productCode, int majorVersion, out string featureName)
    {
      featureName = "";
 
      // Reserves the native out-values: the installed flag, the name length, and a 260-char name
      // buffer (520 bytes).
      IntPtr pIsInstalled = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(bool)));
      IntPtr pFriendlyNameLength = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)));
      IntPtr pFriendlyName = Marshal.AllocHGlobal(260 * sizeof(char));
      try
      {
        Marshal.WriteInt32(pFriendlyNameLength, 260); // pFriendlyNameLength must be set to the size (in chars) of pFriendlyName
 
        // A false native return and a zero installed flag both give false. Only the first byte of
        // the flag buffer is read.
        if (!IsComponentInstalledEx(productCode, (uint)majorVersion, 0, true, pIsInstalled, pFriendlyName, pFriendlyNameLength))
          return false;
        else if (!Convert.ToBoolean(Marshal.ReadByte(pIsInstalled)))
          return false;
 
        else
        {
          int friendlyNameLength = Marshal.ReadInt32(pFriendlyNameLength);
          // The name is read as ANSI, which matches the Ansi import. It is read only for major
          // versions above 3 and a nonzero returned length. Otherwise featureName stays empty even
          // though true is returned.
          if (majorVersion > 3 && friendlyNameLength != 0) featureName = Marshal.PtrToStringAnsi(pFriendlyName);
        }
 
        return true;
      }
      finally
      {
        Marshal.FreeHGlobal(pIsInstalled);
        Marshal.FreeHGlobal(pFriendlyNameLength);
        Marshal.FreeHGlobal(pFriendlyName);
      }
    }
 
    /// <summary>
    /// options must not be null, because its Length is passed as the count. On a false native
    /// return, friendlyName stays empty.
    /// </summary>
    public static bool GetFriendlyNameFromLicenseOptions(string productCode, string[] options, out string friendlyName)
    {
      friendlyName = "";
 
      IntPtr pFriendlyNameSize = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)));
      IntPtr pFriendlyName = Marshal.AllocHGlobal(260 * sizeof(char));
      try
      {
        Marshal.WriteInt32(pFriendlyNameSize, 260); // pFriendlyNameSize must be set to the size (in chars) of pFriendlyName
 
        if (!GetNameFromLicenseOption(productCode, options, options.Length, pFriendlyName, pFriendlyNameSize))
          return false;
 
        // Read as UTF-16, matching the Unicode import of GetNameFromLicenseOption.
        friendlyName = Marshal.PtrToStringUni(pFriendlyName);
 
        return true;
      }
      finally
      {
        Marshal.FreeHGlobal(pFriendlyNameSize);
        Marshal.FreeHGlobal(pFriendlyName);
      }
    }
 
  }
}
