/*
 * Holds version, build and naming strings as compile-time constants; nothing here is computed at
 * run time.
 */
namespace RennoLix.InternalLib
{
  internal static class RTX64Version
  {
    public const string _COPYRIGHT = "Copyright © 2010-2021 RennoLix, Inc.";
    public const string _COMPANY_NAME = "RennoLix, Inc.";
    public const string _RTNAL_PRODUCT_NAME_FULL = "RTX64 4.1 Network Abstraction Layer";
    public const string _PRODUCT_NAME_FULL = "RTX64 4.1";
    public const string _VERSION_AS_STR = "4.1.0.";
    public const int RTX64_BUILD = 5668;
    public const string RTX64_BUILD_STR = "5668";
    /// <summary>
    /// Equals _VERSION_AS_STR followed by RTX64_BUILD_STR, so a build change must update all three
    /// together.
    /// </summary>
    public const string Assembly_STR = "4.1.0.5668";
    public const string MAJOR = "4";
    public const string MINOR = "1";
  }
}
