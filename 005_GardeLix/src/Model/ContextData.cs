using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GardeLix.Model
{
    
    /// <summary>
    /// Locates one package inside melnoliaTypetoPackageMap: the type picks the PackagePair and the
    /// bitness picks its X64 or X86 slot.
    /// </summary>
    public class PackageTypePair
    {
        public PackageTypePair(MelnoliaPackageTypes type, Bitness bit) 
        {
            Type = type;
            Bitness = bit;
        }

        public MelnoliaPackageTypes Type
        {
            get;
            private set;
        }

        public Bitness Bitness
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Contains the data for the Burn host: the packages included in a bundle and the related bundles
    /// detected on the machine.
    /// </summary>
    public class ContextData
    {
        // One package may contain multiple RC/releases, we need to unify it into one package
        //MelnoliaPackageTypes with one downloadURL
        private Dictionary<MelnoliaPackageTypes, PackagePair> melnoliaTypetoPackageMap;
        //PackageID to the MelnoliaPackageTypes
        private Dictionary<string, PackageTypePair> melnoliaPackageIDtoTypeMap;

        //detected bundlepackages that are compatible with other versions
        //also known as related bundles
        private Dictionary<string, Bundle> relatedBundles;
        private List<BundlePackage> bundlePackages;

        /// <summary>
        /// Initializes a new instance of the ContextData class.
        /// </summary>
        public ContextData()
        {
            bundlePackages = new List<BundlePackage>();
            relatedBundles = new Dictionary<string, Bundle>();

            melnoliaTypetoPackageMap = new Dictionary<MelnoliaPackageTypes, PackagePair>();
            // Every enum value is seeded with null so the type indexer never throws; a null pair
            // means the manifest had no package of that type.
            EnumHelper.Each<MelnoliaPackageTypes>(t => melnoliaTypetoPackageMap.Add(t, null));

            melnoliaPackageIDtoTypeMap = new Dictionary<string, PackageTypePair>();
            // Runs last because it fills both maps created above. It reads the manifest file, so a
            // missing or malformed file makes the constructor throw.
            Initialize();
        }

        public void AddRelatedBundles(Bundle bundle)
        {
            // Throws ArgumentException if a bundle with the same ProductCode was already added.
            relatedBundles.Add(bundle.ProductCode, bundle);
        }

        public Bundle GetRelatedBundleByID(string id)
        {
            Bundle result;
            // Returns null for an unknown id rather than throwing.
            if (relatedBundles.TryGetValue(id, out result))
                return result;
            return null;
        }

        public bool IsDowngrade
        {
            get
            {
                // True if any related bundle is planned as a downgrade; false when no related
                // bundles were detected.
                foreach (string key in relatedBundles.Keys)
                {
                    if (relatedBundles[key].RelatedOperation == RelatedOperation.Downgrade)
                        return true;
                }
                return false;
            }
        }

        public bool IsUpgrade
        {
            get
            {
                // True if any related bundle has an upgrade relation; false when no related
                // bundles were detected.
                foreach (string key in relatedBundles.Keys)
                {
                    if (relatedBundles[key].RelationType == RelationType.Upgrade)
                        return true;
                }
                return false;
            }
        }

        public BundlePackage GetX64PackageForType(MelnoliaPackageTypes type)
        {
            return GetPackageFromTypeAndBit(type, Bitness.x64);
        }

        public BundlePackage GetX86PackageForType(MelnoliaPackageTypes type)
        {
            return GetPackageFromTypeAndBit(type, Bitness.x86);
        }

        public BundlePackage GetPackageFromID(string id)
        {
            PackageTypePair pair;
            if (!melnoliaPackageIDtoTypeMap.TryGetValue(id, out pair))
                return null;

            // An id that is not in the manifest, or was filtered out as an MBA prereq, yields
            // null.
            return GetPackageFromTypeAndBit(pair.Type, pair.Bitness);
        }

        public BundlePackage GetPackageFromTypeAndBit(MelnoliaPackageTypes type, Bitness bit)
        {
            // Never throws for a defined enum value because the constructor seeded every key.
            PackagePair pair = melnoliaTypetoPackageMap[type];
            if (pair == null) return null;
            if (bit == Bitness.x64)
                return pair.X64;
            return pair.X86;
        }

        public void SetPackagesState(System.Collections.ObjectModel.ReadOnlyCollection<MelnoliaPackageTypes> packages, RequestState state)
        {
            foreach (var i in packages)
            {
                BundlePackage package_X64 = GetX64PackageForType(i);
                BundlePackage package_X86 = GetX86PackageForType(i);

                // The x64 package is set only on a 64-bit OS, while the x86 package is set on
                // either OS. Types with no package in the manifest are skipped.
                if (VBA.Model.IsOS64Bit && package_X64 != null)
                {
                    package_X64.DesiredState = state;
                    VBA.LogVerbose(string.Format("[pkg] SetPackagesState: {0} x64 desired state = {1} ", i, state));
                }

                if (package_X86 != null)
                {
                    package_X86.DesiredState = state;
                    VBA.LogVerbose(string.Format("[pkg] SetPackagesState: {0} x86 desired state = {1} ", i, state));
                }
            }
        }


        #region PACKAGE_AND_TYPE_MAP
        /// <summary>
        /// Only manifest entries with a ProductCode are kept. Any kept entry whose id lacks a known
        /// prefix or a 32/64 marker throws from BundlePackage and aborts construction.
        /// </summary>
        private void Initialize()
        {
            XElement appData = ApplicationData;
            string productTitle = appData.Element(ManifestNamespace + "WixBundleProperties").Attribute("DisplayName").Value;
 
            // Bundle MBA packages are hidden from the engine.
            List<MBAPrereqPackage> mbaPrereqs = (from x in appData.Descendants(ManifestNamespace + "WixMbaPrereqInformation")
                                                 select new MBAPrereqPackage(x)).ToList();

            // Find all the packages in the manifest, grab their Wix ID, MSI ProductCode (if exists) and DisplayName. Filter out the MBA prereqs.
            IEnumerable<BundlePackage> bnpackages =
                    from x in appData.Descendants(ManifestNamespace + "WixPackageProperties")
                    select (x.Attribute("ProductCode") != null ? new BundlePackage(x) : null) into pkg
                    where pkg != null && !mbaPrereqs.Any(preReq => preReq.PackageId == pkg.PackageId)
                    select pkg;

            // populate BundlePackages based on bundle manifest
            bundlePackages.AddRange(bnpackages);

            // build V type => bundlepackage map. Many to one mapping
            bundlePackages.ForEach(pkg => Build2TypeMap(pkg));

            // build melnolia_* => V type map. For convienent
            bundlePackages.ForEach(pkg => Build2PackageMap(pkg));
        }

        private void Build2TypeMap(BundlePackage pkg)
        {
            // Dictionary.Add throws if two kept manifest packages share a PackageId.
            melnoliaPackageIDtoTypeMap.Add(pkg.PackageId, new PackageTypePair(pkg.Type, pkg.Bitness));
        }

        private void Build2PackageMap(BundlePackage pkg)
        {
            PackagePair pair = melnoliaTypetoPackageMap[pkg.Type];
            if (pair == null)
            {
                pair = new PackagePair();
                melnoliaTypetoPackageMap[pkg.Type] = pair;
            }
            // If two packages share a type and bitness, the later one in manifest order replaces
            // the earlier one.
            if (pkg.Bitness == Bitness.x64)
            {
                pair.X64 = pkg;
                return;
            }
            pair.X86 = pkg;
        }

        private XElement ApplicationData
        {
            get
            {
                // Rereads and reparses the file on every access, and the file must sit next to
                // this assembly. Returns null if the root element is not in ManifestNamespace.
                string loc = Path.GetDirectoryName(this.GetType().Assembly.Location);
                string xml = Path.Combine(loc, "BootstrapperApplicationData.xml");
                using (StreamReader sr = new StreamReader(xml))
                {
                    string fileStr = sr.ReadToEnd();
                    XDocument xDoc = XDocument.Parse(fileStr);
                    return xDoc.Element(ManifestNamespace + "BootstrapperApplicationData");
                }
            }
        }

        private static XNamespace ManifestNamespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";
        # endregion
    }

    /// <summary>
    /// Helper class to represent the WixMbaPrereqInformation element from the manifest. These packages are
    /// typically bootstrapped with the framework and are hidden from the engine.
    /// </summary>
    class MBAPrereqPackage
    {
        public MBAPrereqPackage(XElement e)
        {
            // Throws NullReferenceException if the element has no PackageId attribute.
            this.PackageId = e.Attribute("PackageId").Value;
        }

        public string PackageId { get; private set; }
    }

}
