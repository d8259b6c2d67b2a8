using System.Reflection;
using RennoLix.InternalLib;

// RTX64Version is the one source of the assembly's company, copyright, product name and version.
[assembly: AssemblyCompany(RTX64Version._COMPANY_NAME)]
[assembly: AssemblyCopyright(RTX64Version._COPYRIGHT)]
[assembly: AssemblyProduct(RTX64Version._PRODUCT_NAME_FULL)]
[assembly: AssemblyVersion(RTX64Version.Assembly_STR)]
[assembly: AssemblyFileVersion(RTX64Version.Assembly_STR)]
