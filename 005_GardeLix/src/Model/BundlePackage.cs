/*
 * Turns one WixPackageProperties manifest element into a package record. Attributes are copied as
 * strings, and the package id is parsed into a package type and bitness, which ContextData uses to
 * index the package under both its id and its type. The engine-facing states (current, desired and
 * related operation) are left for callers to set after detection.
 */
using System;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using GardeLix.Resources;

namespace GardeLix.Model
{
    /// <summary>
    /// Helper class to represent the WixPackageProperties element from the manifest.
    /// </summary>
    public class BundlePackage
    {
        private const string ODBC_PKG_PREFIX = "melnolia_odbc";
        private const string OLEDB_PKG_PREFIX = "melnolia_oledb";
        private const string ADONET_PKG_PREFIX = "melnolia_ado";
        private const string VSQL_PKG_PREFIX = "melnolia_vsql";
        private const string SSXS_PKG_PREFIX = "melnolia_ssxs";
        private const string VSPLUGIN_PKG_PREFIX = "melnolia_vsplugin";
        private const string X64 = "64";
        private const string X86 = "32";

        /// <summary>
        /// Each absent attribute becomes null, but PackageId must be present, since
        /// ParsePackageType calls IndexOf on it and throws on null.
        /// </summary>
        public BundlePackage(XElement e)
        {
            // Look for AttributeValue then assign it to PackageId since not every element has an attribute of 'Package'
            PackageId = e.Attribute("Package") == null ? null : e.Attribute("Package").Value;
            DisplayName = e.Attribute("DisplayName") == null ? null : e.Attribute("DisplayName").Value;
            ProductCode = e.Attribute("ProductCode") == null ? null : e.Attribute("ProductCode").Value;
            UpgradeCode = e.Attribute("UpgradeCode") == null ? null : e.Attribute("UpgradeCode").Value;
            Version = e.Attribute("Version") == null ? null : e.Attribute("Version").Value;

            ParsePackageType(PackageId);
        }

        public string PackageId { get; private set; }
        internal string DisplayName { get; private set; }
        internal string ProductCode { get; private set; }
        internal string UpgradeCode { get; private set; }
        internal string Version { get; private set; }

        /// <summary>
        /// Type and Bitness are set only by ParsePackageType during construction, so they cannot
        /// change afterwards.
        /// </summary>
        public MelnoliaPackageTypes Type { get; private set; }
        public Bitness Bitness { get; private set; }

        /// <summary>
        /// True only for PackageState.Present; any other current state counts as not present.
        /// </summary>
        public bool IsPresent { get { return CurrentState == PackageState.Present; } }
        public PackageState CurrentState { get; set; }
        public RequestState DesiredState { get; set; }
        public RelatedOperation Opreation { get; set; }

        private RelatedOperation _relatedPkgOperation;
        public RelatedOperation RelatedPkgOperation
        { 
            get{ return _relatedPkgOperation; } 
            set { _relatedPkgOperation = value; }
        }

        /// <summary>
        /// Prefixes are matched as substrings anywhere in the id, and the first match wins. Bitness
        /// then comes from the digits "64" or "32" anywhere in the id, with "64" checked first. So
        /// "melnolia_odbc64" gives ODBC x64 and "melnolia_ado32" gives ADONET x86.
        /// </summary>
        private void ParsePackageType(string PackageId)
        {
            // IndexOf(string) is case-sensitive, so an id such as "Melnolia_ODBC64" matches no
            // prefix and reaches the throw below.
            if(PackageId.IndexOf(ODBC_PKG_PREFIX)>-1)
            {
                Type = MelnoliaPackageTypes.ODBC;
            }
            else if(PackageId.IndexOf(OLEDB_PKG_PREFIX)>-1)
            {
                Type = MelnoliaPackageTypes.OLEDB;
            }
            else if(PackageId.IndexOf(ADONET_PKG_PREFIX)>-1)
            {
                Type = MelnoliaPackageTypes.ADONET;
            }
            else if(PackageId.IndexOf(VSQL_PKG_PREFIX)>-1)
            {
                Type = MelnoliaPackageTypes.VSQL;
            }
            else if(PackageId.IndexOf(SSXS_PKG_PREFIX)>-1)
            {
                Type = MelnoliaPackageTypes.SSXS;
            }
            else if(PackageId.IndexOf(VSPLUGIN_PKG_PREFIX)>-1)
            {
                Type = MelnoliaPackageTypes.VSPlugIn;
            }
            else
            {
                // An id matching no prefix aborts construction, and with it the manifest load in
                // ContextData.
                throw new Exception(string.Format(Strings.CodingError, "package", PackageId));
            }

            // An id with neither digit pair is rejected below, e.g. "melnolia_vsplugin" alone
            // throws even though its type matched.
            if (PackageId.IndexOf(X64) > -1)
            {
                Bitness = Bitness.x64;
                return;
            }
            if (PackageId.IndexOf(X86) > -1)
            {
                Bitness = Bitness.x86;
                return;
            }

            throw new Exception(string.Format(Strings.CodingError, "package bitness", ""));
        }
    }
}
