using System;

namespace GardeLix.Model
{
    /// <summary>
    /// The kinds of component packages the bundle carries. BundlePackage derives the type from the
    /// package id prefix; the declaration order is the order of SelectedPackages.
    /// </summary>
    public enum MelnoliaPackageTypes
    {
        ODBC,
        OLEDB,
        ADONET,
        VSQL,
        SSXS,
        VSPlugIn
    }

    /// <summary>
    /// Bitness of a package, taken from the "32" or "64" in its id.
    /// </summary>
    public enum Bitness
    {
        x86,
        x64
    }
}
