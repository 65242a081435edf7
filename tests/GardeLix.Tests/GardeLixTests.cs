/*
 * Checks GardeLix's package manifest parsing, related bundle handling, planning and result
 * reporting against a manifest file and the FakeEngine. Each test first writes the manifest and
 * builds a TestBA, because ContextData reads that file and VBA.Model is static. A test then raises
 * detect callbacks, changes the selection and calls VBA.Plan. Finally it raises the plan callbacks
 * to read the request state chosen for each package. Assertions cover the plans recorded by the
 * fake engine, the view model state, and the model's result and message.
 */
using System;
using System.IO;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using GardeLix;
using GardeLix.Model;
using GardeLix.Resources;
using GardeLix.ViewModel;
using Xunit;

// VBA.Model is static and the manifest is one file beside the assembly.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GardeLix.Tests
{
    public class GardeLixTests
    {
        /// <summary>
        /// The tests show that ContextData derives package type and bitness from these ids.
        /// </summary>
        const string Odbc32 = "melnolia_odbc32", Odbc64 = "melnolia_odbc64", Ado64 = "melnolia_ado_64", Plugin32 = "melnolia_vsplugin_32";
        /// <summary>
        /// Includes NetFx, which the manifest lists without a ProductCode, to check how planning
        /// treats a package outside the selection.
        /// </summary>
        static readonly string[] All = { Odbc32, Odbc64, Ado64, Plugin32, "NetFx" };

        /// <summary>Writes BootstrapperApplicationData.xml beside GardeLix.dll, where ContextData reads it.</summary>
        static void WriteManifest(params string[] extraPackages)
        {
            string pkgs = "";
            // Each known package gets a display name and a fresh ProductCode. The format "{{{1}}}"
            // escapes to a literal brace on each side, giving "{guid}".
            foreach (string id in new[] { Odbc32, Odbc64, Ado64, Plugin32, "melnolia_oledb_prereq32" })
                pkgs += string.Format("<WixPackageProperties Package='{0}' DisplayName='{0} name' ProductCode='{{{1}}}' />", id, Guid.NewGuid());
            // Extra ids carry only a ProductCode, which is enough for ContextData to try to
            // classify them.
            foreach (string id in extraPackages)
                pkgs += string.Format("<WixPackageProperties Package='{0}' ProductCode='{{{1}}}' />", id, Guid.NewGuid());
            // NetFx has no ProductCode, and the prerequisite entry marks melnolia_oledb_prereq32
            // as an MBA prerequisite; the first test shows both are left out.
            string xml = "<BootstrapperApplicationData xmlns='http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData'>"
                + "<WixBundleProperties DisplayName='Test bundle' Id='{00000000-0000-0000-0000-000000000001}' />"
                + pkgs
                + "<WixPackageProperties Package='NetFx' DisplayName='.NET Framework' />"
                + "<WixMbaPrereqInformation PackageId='melnolia_oledb_prereq32' LicenseUrl='x' />"
                + "</BootstrapperApplicationData>";
            // The file is overwritten by every test, so its contents depend on the latest
            // WriteManifest call.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(typeof(ContextData).Assembly.Location), "BootstrapperApplicationData.xml"), xml);
        }

        [Fact]
        public void ContextData_MapsManifestPackagesByTypeAndBitness()
        {
            WriteManifest();
            ContextData data = new ContextData();

            BundlePackage odbc64 = data.GetPackageFromID(Odbc64);
            Assert.Equal(MelnoliaPackageTypes.ODBC, odbc64.Type);
            Assert.Equal(Bitness.x64, odbc64.Bitness);
            // The same instance is returned through the id lookup and the type-and-bitness lookup.
            Assert.Same(odbc64, data.GetX64PackageForType(MelnoliaPackageTypes.ODBC));
            Assert.Equal(Odbc32, data.GetX86PackageForType(MelnoliaPackageTypes.ODBC).PackageId);
            Assert.Equal(MelnoliaPackageTypes.ADONET, data.GetPackageFromID(Ado64).Type);
            Assert.Equal(MelnoliaPackageTypes.VSPlugIn, data.GetPackageFromID(Plugin32).Type);
            // Only an x64 ADO.NET package exists, so the x86 lookup for that type is null.
            Assert.Null(data.GetX86PackageForType(MelnoliaPackageTypes.ADONET));
            Assert.Null(data.GetX64PackageForType(MelnoliaPackageTypes.SSXS));
            // Packages without a ProductCode and the MBA prerequisites are left out.
            Assert.Null(data.GetPackageFromID("NetFx"));
            Assert.Null(data.GetPackageFromID("melnolia_oledb_prereq32"));
            // The only OLEDB package is the excluded prerequisite, so no OLEDB package is found.
            Assert.Null(data.GetX86PackageForType(MelnoliaPackageTypes.OLEDB));
        }

        [Theory]
        [InlineData("other_odbc32", "package")]
        [InlineData("melnolia_ssxs", "package bitness")]
        public void ContextData_RefusesPackageItCannotClassify(string id, string what)
        {
            WriteManifest(id);
            Exception e = Assert.Throws<Exception>(() => new ContextData());
            Assert.Equal(string.Format(Strings.CodingError, what, what == "package" ? id : ""), e.Message);
        }

        [Fact]
        public void ContextData_RelatedBundlesDecideUpgradeAndDowngrade()
        {
            WriteManifest();
            ContextData data = new ContextData();
            // A MajorUpgrade relation marks the bundle as an upgrade but not a downgrade.
            data.AddRelatedBundles(new Bundle("{A}", new Version(1, 0), RelationType.Upgrade, RelatedOperation.MajorUpgrade));
            Assert.True(data.IsUpgrade);
            Assert.False(data.IsDowngrade);
            data.AddRelatedBundles(new Bundle("{B}", new Version(9, 0), RelationType.Detect, RelatedOperation.Downgrade));
            Assert.True(data.IsDowngrade);
            Assert.Equal(new Version(9, 0), data.GetRelatedBundleByID("{B}").Version);
            // Adding an id that is already present throws instead of replacing the earlier bundle.
            Assert.Throws<ArgumentException>(() => data.AddRelatedBundles(new Bundle("{A}", null, RelationType.None, RelatedOperation.None)));
        }

        [Fact]
        public void Install_RequestsSelectedTypesForBothBitnessesAndRemovesTheRest()
        {
            WriteManifest();
            TestBA ba = new TestBA(LaunchAction.Install, Display.Full).Setup();
            // Names NetFx as the .NET package, which planning then leaves at None.
            ba.Native.Strings["MbaNetfxPackageId"] = "NetFx";
            ba.Detect(false);
            // A package that a major upgrade replaces starts selected.
            ((IBootstrapperApplication)ba).OnDetectRelatedMsiPackage(Ado64, "{C}", true, 0, RelatedOperation.MajorUpgrade);
            // With ADO.NET already selected by the upgrade and ODBC selected here, only the
            // plug-in type is unselected.
            VBA.Model.PackageSelection.ODBCSelected = true;

            VBA.Plan(LaunchAction.Install);

            // Detection reported nothing installed, so the view model shows DetectedAbsent.
            Assert.Equal(InstallationState.DetectedAbsent, ba.ViewModel.State);
            Assert.Equal(LaunchAction.Install, Assert.Single(ba.Native.Plans));
            var states = ba.Plan(All);
            // A selected type requests both its x86 and x64 packages; the unselected plug-in is
            // requested Absent.
            Assert.Equal(RequestState.Present, states[Odbc32]);
            Assert.Equal(RequestState.Present, states[Odbc64]);
            Assert.Equal(RequestState.Present, states[Ado64]);
            Assert.Equal(RequestState.Absent, states[Plugin32]);
            Assert.Equal(RequestState.None, states["NetFx"]);
        }

        [Fact]
        public void Modify_On32BitOs_LeavesX64PackagesAlone()
        {
            WriteManifest();
            // Without VersionNT64 the model treats the OS as 32-bit.
            TestBA ba = new TestBA(LaunchAction.Modify, Display.Full, os64: false).Setup();
            ba.Detect(true, Odbc32);

            // Detection preselected the installed package.
            Assert.Equal(MelnoliaPackageTypes.ODBC, Assert.Single(VBA.Model.PackageSelection.SelectedPackages));
            VBA.Plan(LaunchAction.Modify);
            var states = ba.Plan(Odbc32, Odbc64, Ado64, Plugin32);
            Assert.Equal(RequestState.Present, states[Odbc32]);
            Assert.Equal(RequestState.Absent, states[Plugin32]);
            // On a 32-bit OS, x64 packages are left at None even when their type is selected.
            Assert.Equal(RequestState.None, states[Odbc64]);
            Assert.Equal(RequestState.None, states[Ado64]);
        }

        [Theory]
        [InlineData(LaunchAction.Uninstall, RequestState.Absent)]
        [InlineData(LaunchAction.Repair, RequestState.Repair)]
        public void UninstallAndRepair_TouchOnlySelectedPackages(LaunchAction action, RequestState selected)
        {
            WriteManifest();
            // Display.None runs the flow without UI.
            TestBA ba = new TestBA(action, Display.None).Setup();
            ba.Detect(true, Ado64);

            VBA.Plan(action);

            Assert.Equal(action, Assert.Single(ba.Native.Plans));
            var states = ba.Plan(Odbc32, Ado64);
            Assert.Equal(selected, states[Ado64]);
            // Unlike Install and Modify, an unselected package here stays None rather than Absent.
            Assert.Equal(RequestState.None, states[Odbc32]);
        }

        [Fact]
        public void Repair_WithNothingSelected_PlansInstallOfAll()
        {
            WriteManifest();
            TestBA ba = new TestBA(LaunchAction.Repair, Display.None).Setup();
            ba.Detect(true);

            VBA.Plan(LaunchAction.Repair);

            // With nothing detected as selected, a Repair becomes an Install plan, and packages
            // are requested Present.
            Assert.Equal(LaunchAction.Install, Assert.Single(ba.Native.Plans));
            Assert.Equal(RequestState.Present, ba.Plan(Plugin32)[Plugin32]);
        }

        [Fact]
        public void PackageSelection_ResetRestoresTheSelectionSavedAtDetection()
        {
            WriteManifest();
            TestBA ba = new TestBA(LaunchAction.Install, Display.Full).Setup();
            ba.Detect(true, Odbc64);

            // The first save captures ODBC, the type detected from Odbc64. After everything is
            // selected, a second save does not replace it, so Reset returns to ODBC alone.
            VBA.Model.SaveInitPackageSelection();
            VBA.Model.PackageSelection.SelectAllPackage();
            VBA.Model.SaveInitPackageSelection();
            VBA.Model.ResetPackageSelection();

            Assert.Equal(MelnoliaPackageTypes.ODBC, Assert.Single(VBA.Model.PackageSelection.SelectedPackages));
        }

        [Fact]
        public void Results_CarryTheirMessages()
        {
            WriteManifest();
            TestBA ba = new TestBA(LaunchAction.Install, Display.None).Setup();
            IBootstrapperApplication burn = ba;

            // A failed plan result sets the Failed state, an Error result and a message naming the
            // step and the code.
            burn.OnPlanComplete(unchecked((int)0x80004005));
            Assert.Equal(InstallationState.Failed, ba.ViewModel.State);
            Assert.Equal(Result.Error, VBA.Model.Result);
            Assert.Equal(string.Format(Strings.InstallStepFailed, "Plan action", unchecked((int)0x80004005)), VBA.Model.Message);

            // Canceled overrides the earlier error, changing both Result and Message.
            VBA.Model.Canceled = true;
            Assert.Equal(Result.Cancel, VBA.Model.Result);
            Assert.Equal("Setup was cancelled by the user.", VBA.Model.Message);
        }
    }
}
