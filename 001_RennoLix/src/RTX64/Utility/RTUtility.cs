/*
 * Gives managed access to a native utility library, plus registry and environment lookups. Message
 * carries commands to the control panel as JSON or XML. FormatCplCommand builds one, and
 * Message(string) parses either form back by checking for a leading '<'. A few wrappers turn a
 * native false return into an exception carrying the last Win32 error. Most lookups fall back to a
 * default such as 0, null, an empty string, RETAIL or false when a value is missing. Rtx64HelpUrl
 * is the only member that keeps state, caching the first help URL it finds.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Security;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Reflection;
using System.Security.Principal;
using System.Runtime.Serialization;
using System.Linq;

namespace RennoLix.RTX64.Utility
{
	/// <summary>
	/// Holds static helpers and the nested Message type; Utility instances carry no state of their
	/// own.
	/// </summary>
	public class Utility
	{
    // https://docs.microsoft.com/en-us/dotnet/api/system.runtime.serialization.datacontractattribute?view=netframework-4.8

    ///  A class that encapsulate messages between RTX64 Managed API and RTX64 Control Panel
    [Serializable]
    [DataContract]
    public class Message
    {
      /// <summary>
      /// Written with every message. FromXML skips any Message element that lacks it.
      /// </summary>
      [DataMember]
      public string Version = "2.0.0";
      [DataMember]
      public string Sender = "";
      [DataMember]
      public string Target = "";
      [DataMember]
      public string Command = "";
      [DataMember]
      public string Parameter = "";
      /// <summary>
      /// Filled from the running process when the object is constructed. UserId is the current
      /// account's SID string on Windows NT platforms and null elsewhere.
      /// </summary>
      [DataMember]
      public int SessionId = Process.GetCurrentProcess().SessionId;
      [DataMember]
      public string UserId = Environment.OSVersion.Platform == PlatformID.Win32NT ? WindowsIdentity.GetCurrent().User?.ToString() : null;
      public Message() { }
      /// <summary>
      /// Chooses XML when the trimmed text starts with "&lt;", JSON otherwise; null, empty or blank
      /// input keeps the defaults.
      /// </summary>
      public Message(string message)
      {
        string str = message?.Trim();
        if (string.IsNullOrEmpty(str)) return;
        if(str.StartsWith("<"))
        {
          // FromXML returns null when it finds no complete Message element, and reading
          // result.Version then throws a NullReferenceException.
          var result = FromXML(str);
          Version = result.Version;
          Sender = result.Sender;
          Target = result.Target;
          Command = result.Command;
          Parameter = result.Parameter;
          UserId = result.UserId;
          SessionId = result.SessionId;
        }
        else
        {
          // FromJson throws on malformed JSON. Members absent from the JSON come back as null or
          // 0, not as the field defaults.
          var result = FromJson(str);
          Version = result.Version;
          Sender = result.Sender;
          Target = result.Target;
          Command = result.Command;
          Parameter = result.Parameter;
          UserId = result.UserId;
          SessionId = result.SessionId;
        }
      }
      /// <summary>
      /// Writes every field as a child element in a fixed order. A null field such as Target
      /// becomes an empty element, so it reads back through FromXML as an empty string.
      /// </summary>
      public string ToXML()
      {
        XDocument xmlDoc = new XDocument(
          new XElement("Message",
            new XElement("Version", Version),
            new XElement("Sender", Sender),
            new XElement("Target", Target),
            new XElement("Command", Command),
            new XElement("Parameter", Parameter),
            new XElement("SessionId", SessionId),
            new XElement("UserId", UserId)
          )
        );

        // SaveOptions.None keeps the indentation, so the XML spans several lines. Message(string)
        // trims the text before its '<' check.
        return xmlDoc.ToString(SaveOptions.None);
      }
      public string ToJason()
      {
        using (MemoryStream stream = new MemoryStream())
        {
          var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(this.GetType());
          ser.WriteObject(stream, this);
          // WriteObject leaves the stream at its end, so it is rewound first; without this,
          // ReadToEnd would return an empty string.
          stream.Seek(0, SeekOrigin.Begin);
          using (var sr = new StreamReader(stream))
          {
            return sr.ReadToEnd();
          }
        }
      }
      /// <summary>
      /// Encodes the text as UTF-8 bytes for the serializer. DataContractJsonSerializer runs no
      /// constructors or field initializers, so a missing SessionId yields 0 and a missing Version
      /// yields null. The 'as' cast gives null if the result is not a Message.
      /// </summary>
      public static Message FromJson(string jsonstring)
      {
        using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonstring)))
        {
          var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Message));
          return ser.ReadObject(ms) as Message;
        }
      }
      /// <summary>
      /// Examines Message elements in document order. One without Version is skipped. The first one
      /// with Version but no Command, SessionId or UserId ends the search and returns null. Sender,
      /// Target and Parameter are optional and keep their empty-string defaults when absent.
      /// </summary>
      public static Message FromXML(string xmlstring)
      {
        XDocument doc = XDocument.Parse(xmlstring);
        foreach (var element in doc.Descendants("Message"))
        {
          XElement version = element.Element("Version");
          if (version == null) continue;
          XElement sender = element.Element("Sender");
          XElement target = element.Element("Target");
          XElement command = element.Element("Command");
          XElement parameter = element.Element("Parameter");
          XElement sessionid = element.Element("SessionId");
          XElement userid = element.Element("UserId");
          if (command == null) break;
          if (sessionid == null) break;
          if (userid == null) break;
          var result = new Message
          {
            Version = version.Value,
            Command = command.Value,
            UserId = userid.Value,
          };
          if (parameter != null)
            result.Parameter = parameter.Value;
          if (sender != null)
            result.Sender = sender.Value;
          if (target != null)
            result.Target = target.Value;
          // TryParse writes 0 on failure, so a SessionId of "abc" gives 0 rather than the current
          // session.
          int.TryParse(sessionid.Value, out result.SessionId);
          return result;
        }
        return null;
      }
      /// <summary>
      /// Returns the JSON form, not XML.
      /// </summary>
      public override string ToString()
      {
        return this.ToJason();
      }
    };

    /// <summary>
    /// Set only once a HelpUrl value is found. A failed lookup leaves it null, so the registry is
    /// searched again on the next read.
    /// </summary>
    private static string _rtx64HelpUrl;
    public enum RTX64_Edition
    {
      RETAIL = 0,
      EVAL = 1
    }
    /// <summary>
    /// Shared by the imports here and in Product, which refers to it as Utility.RTUTILITY_DLL_NAME.
    /// </summary>
    internal const string RTUTILITY_DLL_NAME = "RtUtility4.0.dll";

    [DllImport(RTUTILITY_DLL_NAME, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool ErrorCodeToStringW(uint errorCode, StringBuilder pMessage, UIntPtr messageCharCount);
    [DllImport(RTUTILITY_DLL_NAME, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool GetCPUIDInfo(ref CPU_ID_INFO cpuIdInfo);
    [DllImport(RTUTILITY_DLL_NAME, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    // https://docs.microsoft.com/en-us/windows/win32/api/processthreadsapi/nf-processthreadsapi-openprocess
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool GetProcessRTX64GroupMembership(IntPtr processHandle, ref bool isRtx64Administrator, ref bool isRtx64User);

    [DllImport(RTUTILITY_DLL_NAME, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool GetNumberOfLogicalCores(out UInt32 numCores);
    /// <summary>
    /// Returns a pointer-sized unsigned value, which is 64 bits in a 64-bit process.
    /// </summary>
    [DllImport(RTUTILITY_DLL_NAME, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.SysUInt)]
    public static extern UIntPtr LocalMemoryUsableRAM();
    [DllImport(RTUTILITY_DLL_NAME, SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool IsHyperThreadingOn([MarshalAs(UnmanagedType.U1)] out bool isHyperThreadingOn, out UInt32 physicalCores, out UInt32 logicalCores);
    /// <summary>
    /// EntryPoint names the wide-character exports, so the managed names drop the W suffix.
    /// </summary>
    [DllImport(RTUTILITY_DLL_NAME, EntryPoint = "OpenHelpTopicW", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool OpenHelpTopic([MarshalAs(UnmanagedType.LPWStr)] string topicId);
    [DllImport(RTUTILITY_DLL_NAME, EntryPoint = "OpenRuntimeHelpTopicW", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool OpenRuntimeHelpTopic([MarshalAs(UnmanagedType.LPWStr)] string topicId);
    [DllImport(RTUTILITY_DLL_NAME, EntryPoint = "OpenSDKHelpTopicW", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool OpenSDKHelpTopic([MarshalAs(UnmanagedType.LPWStr)] string topicId);
    /// <summary>
    /// bufferSize is passed by reference, so the native side can write a value back into it.
    /// </summary>
    [DllImport(RTUTILITY_DLL_NAME, EntryPoint = "GetRtx64DirW", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool GetRtx64Dir(StringBuilder pRtx64Dir, ref int bufferSize);

    /// <summary>
    /// Yields the largest value under the Concurrency key; for example, values 3, 7 and 2 give 7.
    /// Because maxValue starts at 0, negative values are ignored. A missing key, a key with no
    /// values, or any error gives 0.
    /// </summary>
    public static uint MaxConcurrencyHistory
    {
      get
      {
        try
        {
          using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\RennoLix\RTX64\RTTCPIP\Concurrency"))
          {
            if (key == null)
              return 0;

            int maxValue = 0;
            string[] valueNames = key.GetValueNames();

            foreach (string valueName in valueNames)
            {
              // The cast throws for a value that is not a DWORD. The catch below then returns 0
              // for the whole property, even when the other values are valid.
              int value = (int)key.GetValue(valueName);
              maxValue = Math.Max(maxValue, value);
            }
            return (uint)maxValue;
          }
        }
        catch { return 0; }

      }
    }

    /// <summary>
    /// Fills cpuIdInfo in place through the native call. Throws with the last Win32 error code when
    /// the call returns false.
    /// </summary>
    public static void GetCpuIdInfo(ref CPU_ID_INFO cpuIdInfo)
    {
      bool retVal = GetCPUIDInfo(ref cpuIdInfo);
      if (!retVal)
      {
        int lastError = Marshal.GetLastWin32Error();
        throw new Exception(String.Format("Native API GetCPUIDInfo failed: error = {0}!", lastError));
      }
    }

    /// <summary>
    /// Returns the value of the first GuidAttribute on the assembly, or null if none is declared.
    /// </summary>
    static string GetAssemblyGuid(ICustomAttributeProvider assembly)
    {
      object[] attributes = assembly.GetCustomAttributes(typeof(GuidAttribute), false);
      return (attributes.Length >= 1) ? ((GuidAttribute)attributes.GetValue(0)).Value : null;
    }

    /// <summary>
    /// message format when sending a request to RTControl Panel
    /// </summary>
    /// <param name="command"></param>
    /// <param name="parameter"></param>
    /// <param name="sender"></param>
    /// <param name="target"></param>
    /// <param name="json">if true (default), output in json, otherwise xml</param>
    /// <returns>json or xml</returns>
    public static string FormatCplCommand(string command, string parameter, string sender, string target = null, bool json = true)
    {
      // With no sender given, the GUID of the assembly that called this method is used. That GUID
      // is null when the assembly declares no GuidAttribute.
      if (string.IsNullOrEmpty(sender))
        sender = GetAssemblyGuid(Assembly.GetCallingAssembly());

      // A null target is written as a JSON null, or as an empty element in XML.
      var message = new Message
      {
        Command = command,
        Parameter = parameter,
        Sender = sender,
        Target = target
      };
      if(!json) return message.ToXML();
      return message.ToJason();
    }
    /// <summary>
    /// Leaves Sender and Target at their empty-string defaults.
    /// </summary>
    public static string FormatCplCommand(string command, string parameter , bool json = true)
    {
      var message = new Message
      {
        Command = command,
        Parameter = parameter
      };
      if (!json) return message.ToXML();
      return message.ToJason();
    }

    /// <summary>
    /// Gets the null-terminated Unicode message that corresponds to the specified <paramref name="errorCode"/>.
    /// </summary>
    /// <param name="errorCode">The error code number</param>
    /// <returns>The null-terminated Unicode string for the given error</returns>
    public static string ErrorCodeToString(UInt32 errorCode)
    {
      // The capacity of 4096 characters is passed as the size of the buffer the native call writes
      // into.
      StringBuilder sb = new StringBuilder(4096);
      UIntPtr nCharCount = (UIntPtr)sb.Capacity;
      if(!ErrorCodeToStringW(errorCode, sb, nCharCount))
      {
        // If the function fails
        // call required to get extended error information
        int lastError = Marshal.GetLastWin32Error();
        // The native error code goes only into the message text; callers get a plain Exception.
        throw new Exception(String.Format("Native API ErrorCodeToStringW failed: error = {0}!", lastError));
      }
      return sb.ToString();
    }
    /// <summary>
    /// Picks a browser executable from the per-user http association. The ProgId is lowercased and
    /// matched by substring against four names, each mapped to an exe name. An unmatched or missing
    /// ProgId falls back to iexplore.exe. That fallback is swapped for a help viewer when the
    /// iexplore.exe file is not found.
    /// </summary>
    private static string GetStandardBrowserPath()
    {
      const string BROWSER_EXE = "iexplore.exe";
      string Browser = BROWSER_EXE; // <- Internet Explorer fallback for unknown Browsers

      using (RegistryKey userChoiceKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
      {
        var ProgId = userChoiceKey?.GetValue("Progid");
        if (ProgId != null)
        {
          string browser = ProgId.ToString().ToLower();
          if (browser.Contains("chrome")) { Browser = @"chrome.exe"; }
          else if (browser.Contains("firefox")) { Browser = @"firefox.exe"; }
          else if (browser.Contains("safari")) { Browser = @"safari.exe"; }
          else if (browser.Contains("opera")) { Browser = @"opera.exe"; }
        }
      }

      // Check if IE is not the default browser because the user do not have IE installed.
      if (string.Compare(Browser, BROWSER_EXE, StringComparison.CurrentCultureIgnoreCase) != 0)
      {
        return Browser;
      }

      if (!InternetExplorerIsInstalled())
      {
        // The variable's value is joined without a separator, so it must end in a backslash. If
        // the variable is unset, only the relative path bin\RTX64HelpViewer.exe remains.
        Browser = System.Environment.GetEnvironmentVariable("RTX64Common") + @"bin\RTX64HelpViewer.exe";
      }
      return Browser;
    }
    private static bool InternetExplorerIsInstalled()
    {
      // ProgramFiles resolves for the current process's bitness, so a 32-bit process looks under
      // the x86 folder.
      string progFiles = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) ?? "";
      return File.Exists(progFiles + @"\Internet Explorer\iexplore.exe");
    }

    public static void LaunchBrowser(string url)
    {
      // Passes url as the command-line argument. The returned Process is disposed at once, so
      // nothing waits on the browser.
      var processInfo = new ProcessStartInfo(GetStandardBrowserPath(), url);
      using (var process = Process.Start(processInfo)) { }
    }

    public static string OpenHelpTopicFailureMessage
    {
      get
      {
        return "Unable to open RTX64 Help system. Help may not have been installed locally, or you may not be connected to the internet.";
      }
    }

    /// <summary>
    /// Returns the base RTX64 help URL.
    /// </summary>
    /// <returns>The RTX64 help URL if found in the registry, null otherwise.</returns>
    public static string Rtx64HelpUrl
    {
      get
      {
        // Returns the cached URL once one has been found; an empty string counts as not cached.
        if (!string.IsNullOrEmpty(_rtx64HelpUrl)) return _rtx64HelpUrl;
        try
        {
          // Opens the 64-bit registry view explicitly, so a 32-bit process reads the same keys as
          // a 64-bit one.
          using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
          {
            // Look for new help URL under /SDKs subkey, enumerate subkeys to get most-current (highest version-number) SDK
            try
            {
              using (RegistryKey key = baseKey.OpenSubKey(@"SOFTWARE\RennoLix\RTX64SDKs"))
              {
                if (key != null)
                {
                  try
                  {
                    string[] subkeyNames = key.GetSubKeyNames();
                    // Sorted by version number, so "10" comes after "9" (names that are no version
                    // come first); the loop walks from the end to try the highest version first.
                    subkeyNames = subkeyNames.OrderBy(n => Version.TryParse(n.Contains(".") ? n : n + ".0", out Version v) ? v : null).ThenBy(n => n).ToArray();
                    for (int i = subkeyNames.Length - 1; i >= 0; i--)
                    {
                      using (RegistryKey sdkSubkey = key.OpenSubKey(subkeyNames[i]))
                      {
                        // A subkey that lacks HelpUrl or cannot be opened is passed over for the
                        // next lower version.
                        var value = sdkSubkey?.GetValue("HelpUrl");
                        if(value == null)
                            continue;
                        _rtx64HelpUrl = value.ToString();
                        return _rtx64HelpUrl;
                      }
                    }
                  }
                  catch (Exception)
                  {
                    // ignore any error
                  }
                }
              }
            }
            catch (Exception)
            {
              // ignore any registry error
            }

            // Failing that, check root RTX64 key for the HelpUrl
            try
            {
              using (var key = baseKey.OpenSubKey(@"SOFTWARE\RennoLix\RTX64", false))
              {
                var value = key?.GetValue("HelpUrl");
                // Reached only when no SDK subkey had a HelpUrl. A missing root key or value
                // returns null without caching.
                if (value == null) return null;
                _rtx64HelpUrl = value.ToString();
                return _rtx64HelpUrl;
              }
            }
            catch (Exception)
            {
              // ignore
            }
          }
        }
        catch (Exception)
        {
          // ignore any error
        }
        return null;
      }
    }

    /// <summary>
    /// Reports EVAL when bin\Edition.ini exists under the product's install directory, and RETAIL
    /// otherwise. The directory comes from RTX64DIR, or for the SDK from RTX64SDKDIR plus the
    /// version; for example, version 4 reads RTX64SDKDIR4. Product codes compare case-sensitively,
    /// and any other code gives RETAIL.
    /// </summary>
    public static RTX64_Edition CheckEdition(string productCode, int version)
    {
      const string RTX64_EVAL_INDICATOR = @"bin\Edition.ini";

      string installationDir = "";

      const string RTX64_PRODUCT_CODE = "RTX64";
      const string SDK64_PRODUCT_CODE = "SDK64";
      string editionFilePath;

      if (productCode.Equals(RTX64_PRODUCT_CODE))
      {
        installationDir = System.Environment.GetEnvironmentVariable("RTX64DIR");
      }
      else if (productCode.Equals(SDK64_PRODUCT_CODE))
      {
        installationDir = System.Environment.GetEnvironmentVariable("RTX64SDKDIR" + version.ToString());
      }
      else
        return RTX64_Edition.RETAIL;

      // Joined without a separator, so the directory must end in a backslash. An unset variable
      // leaves a path relative to the current directory.
      editionFilePath = installationDir + RTX64_EVAL_INDICATOR;
      if (File.Exists(editionFilePath))
        return RTX64_Edition.EVAL;
      else
        return RTX64_Edition.RETAIL;
    }

    /// <summary>
    /// True only when the boot options contain a NUMPROC setting with a positive integer. Tokens
    /// are split on spaces, uppercased and split on '=', and only the first NUMPROC token is read.
    /// "NUMPROC=4" gives true, while "NUMPROC=0" or "NUMPROC=x" gives false, since TryParse stores
    /// 0 on failure.
    /// </summary>
    public static bool IsRTX64BootConfiguration()
    {
      string bootLine = GetCurrentBootLine();

      if (string.IsNullOrEmpty(bootLine)) return false;

      int numProcs = -1;

      foreach (var valuepair in bootLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
        .Where(option => option.Contains("="))
        .Select(option => option.ToUpper().Split(new[] { '=' }, StringSplitOptions.None))
        .Where(valuepair => valuepair[0] == "NUMPROC"))
      {
        int.TryParse(valuepair[1], out numProcs);
        break;
      }
      return numProcs > 0;
    }

    /// <summary>
    /// Reads SystemStartOptions from the machine control key. A missing key or value, a non-string
    /// value, or any read error gives an empty string.
    /// </summary>
    internal static string GetCurrentBootLine()
    {
      string bootLine = string.Empty;
      try
      {
        var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\", false);
        if (key != null)
          bootLine = (string)key.GetValue("SystemStartOptions", string.Empty);
        key?.Close();

      }
      catch (Exception)
      {
        // if we fail to read the registry key, return an empty string as the default
        return "";
      }
      return bootLine;
    }
  } // class Utility

} // RTX64
