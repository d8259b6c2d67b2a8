/*
 * Mirrors a native record that is passed by reference to GetCPUIDInfo, so field order and sizes
 * must match the native layout.
 */
using System.Runtime.InteropServices;

namespace RennoLix.RTX64.Utility
{
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct CPU_ID_INFO
  {
    public uint size;
    /// <summary>
    /// Each flag is marshaled as one byte, not as the default four-byte Win32 BOOL.
    /// </summary>
    [MarshalAs(UnmanagedType.U1)]
    public bool CATResID_L3;
    [MarshalAs(UnmanagedType.U1)]
    public bool CATResID_L2;
    [MarshalAs(UnmanagedType.U1)]
    public bool CATResID_MBA;
    [MarshalAs(UnmanagedType.U1)]
    public bool EnergyPerformanceBias;
  }
}
