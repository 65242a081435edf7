/*
 * Holds the installer UI's shared state on top of a WiX Burn bootstrapper. The engine, command and
 * launch action are read through the bootstrapper passed to the constructor, package choices live
 * in a PackageSelection, and manifest data lives in a ContextData built at construction. Result
 * and Message change together through SetResult, which the Canceled setter also calls. Engine
 * string variables back the install, layout and previous-location paths, so reads and writes go
 * straight to the engine. SaveInitPackageSelection must run before ResetPackageSelection for a
 * reset to change anything.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using GardeLix.Resources;
using GardeLix.Model;
using System.Collections.ObjectModel;

namespace GardeLix.Model
{
    /// <summary>
    /// This class is suitable for controlling custom UI that displays a bundle. It provides access to the
    /// package selection and context data for the bundle and the current Action. That makes this class suitable
    /// for tasks like showing the list of packages, or controlling the text
    /// for Install, Uninstall and Cancel.
    /// </summary>
    public class BAModel
    {
        /// <summary>
        /// Names of Burn string variables used through Engine.StringVariables; the PREV_ ones are
        /// only read, by LastInstallDirectory, and VersionNT64 is only tested for presence.
        /// </summary>
        const string BurnBundleInstallDirectoryVariableName = "InstallFolder";
        const string BurnBundleLayoutDirectoryVariableName = "WixBundleLayoutDirectory";
        const string BurnBundleRunningOSVersion64 = "VersionNT64";
        const string BurnBundleODBCLOCVariableName = "PREV_ODBCLOC_DETECT";
        const string BurnBundleADOLOCVariableName = "PREV_ADOLOC_DETECT";
        const string BurnBundleOLEDBLOCVariableName = "PREV_OLEDBLOC_DETECT";
        const string BurnBundleVSQLLOCVariableName = "PREV_VSQLLOC_DETECT";
        const string BurnBundleODBCLOC64VariableName = "PREV_ODBCLOC_DETECT64";
        const string BurnBundleADOLOC64VariableName = "PREV_ADOLOC_DETECT64";
        const string BurnBundleOLEDBLOC64VariableName = "PREV_OLEDBLOC_DETECT64";
        const string BurnBundleVSQLLOC64VariableName = "PREV_VSQLLOC_DETECT64";

        /// <summary>
        /// Filled lazily by the Version getter on first read, or replaced by its setter.
        /// </summary>
        private Version version;
        private ContextData _data;
        /// <summary>
        /// Starts as Ok, so a run that never calls SetResult reports success.
        /// </summary>
        private Result _result = Result.Ok;
        /// <summary>
        /// Snapshot taken once by SaveInitPackageSelection; it stays null until then.
        /// </summary>
        private PackageSelection _initPackageSelection = null;

        private bool _canceled = false;
        private PackageSelection _packageSelection;

        public BAModel(BootstrapperApplication bootstrapper)
        {
            // Bootstrapper must be assigned first because Engine, used just below, reads through
            // it.
            this.Bootstrapper = bootstrapper;
            _packageSelection = new PackageSelection();
            // ContextData's constructor loads and indexes the manifest file beside the assembly,
            // so a missing or malformed file makes this constructor throw.
            _data = new ContextData();

            // Bitness is decided once, by whether the engine defines VersionNT64 at all rather
            // than by its value; later changes to that variable are not seen.
            if (!Engine.StringVariables.Contains(BurnBundleRunningOSVersion64))
            {
                Engine.Log(LogLevel.Standard, "[s]: Running on a 32-bit machine");
                IsOS64Bit = false;
            }
            else
            {
                Engine.Log(LogLevel.Standard, "[s]: Running on a 64-bit machine");
                IsOS64Bit = true;
            }
        }

        public BootstrapperApplication Bootstrapper { get; private set; }

        public Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Command Command { get { return Bootstrapper.Command; } }

        public Display Display { get { return this.Command.Display; } }

        public LaunchAction LaunchInAction { get { return this.Command.Action; } }

        public Engine Engine { get { return Bootstrapper.Engine; } }

        public LaunchAction PlannedAction { get; set; }

        public PackageSelection PackageSelection
        {
            get { return this._packageSelection; }
        }

        /// <summary>
        /// Only the first call copies; later calls keep the earliest snapshot, so
        /// ResetPackageSelection returns to that state.
        /// </summary>
        public void SaveInitPackageSelection()
        {
            if(this._initPackageSelection  == null)
            {
                _initPackageSelection = new PackageSelection(this.PackageSelection);
            }
        }

        public void ResetPackageSelection()
        {
            // Copies the snapshot into the existing selection instead of replacing the object, so
            // anyone holding PackageSelection sees the change; before any save the snapshot is
            // null and CopyPackageSelection returns without changing anything.
            this.PackageSelection.CopyPackageSelection(_initPackageSelection);
        }

        /// <summary>
        /// This is the final Result for the Bootstrapper
        /// </summary>
        public Result Result
        {
            get { return this._result; }
        }

        /// <summary>
        /// Updates the result for the Bootstrapper
        /// </summary>
        /// <param name="result">The value to set this BAModel's Result to</param>
        public void SetResult(Result result)
        {
            SetResult(result, null);
        }

        /// <summary>
        /// With no message, the text follows the result: Error, Cancel and Abort map to their own
        /// strings and every other value, Ok included, maps to the success string. For example,
        /// SetResult(Result.Cancel) sets Message to Strings.UserCancel, while
        /// SetResult(Result.Error, "x") keeps "x".
        /// </summary>
        public void SetResult(Result result, string msg)
        {
            _result = result;

            if (string.IsNullOrEmpty(msg))
            {
                if (Result == Result.Error)
                {
                    Message = Strings.InstallFail;
                }
                else if (Result == Result.Cancel)
                {
                    Message = Strings.UserCancel;
                }
                else if (Result == Result.Abort)
                {
                    Message = Strings.AbortInstallation;
                }
                else
                {
                    Message = Strings.InstallSuccess;
                }
            }
            else
            {
                Message = msg;
            }

        }

        /// <summary>
        /// Gets or sets whether the UI has been closed via C# window.Close() call.
        /// This is used to help determine whether the native Shutdown() callback is because
        /// the user did a manual close or asked for an ordered close.
        /// </summary>
        public bool OrderedClose { get; set; }

        /// <summary>
        /// Setting true also records Result.Cancel with its default message; setting false only
        /// clears the flag and leaves Result and Message unchanged.
        /// </summary>
        public bool Canceled
        {
            get
            {
                return this._canceled;
            }

            set
            {
                _canceled = value;
                if (_canceled)
                {
                    SetResult(Result.Cancel);
                }
            }
        }

        // Strings that track Bootstrapper workflow.
        public string Message { get; set; }

        public string ActionMessage { get; set; }

        
        public ContextData Data
        {
            get
            {
                return _data;
            }
        }

        /// <summary>
        /// On first read, parses the executing assembly's file version; the Version constructor
        /// throws if that string is not a dotted numeric version.
        /// </summary>
        public Version Version
        {
            get
            {
                if (null == version)
                {
                    Assembly a = Assembly.GetExecutingAssembly();
                    FileVersionInfo vi = FileVersionInfo.GetVersionInfo(a.Location);
                    version = new Version(vi.FileVersion);
                }
                return version;
            }
            set
            {
                version = value;
            }
        }

        public bool IsOS64Bit { get; private set; }

        /// <summary>
        /// Reading creates the variable as empty when it is absent, so the engine has it
        /// afterwards. An empty value is returned as is; otherwise Engine.FormatString expands
        /// bracketed variable references, e.g. a value of [ProgramFilesFolder]X comes back with the
        /// folder path substituted.
        /// </summary>
        public string InstallDirectory
        {
            get
            {
                string variableValue;
                if(!Engine.StringVariables.Contains(BurnBundleInstallDirectoryVariableName))
                {
                    Engine.StringVariables[BurnBundleInstallDirectoryVariableName] = String.Empty;
                }
                variableValue = Engine.StringVariables[BurnBundleInstallDirectoryVariableName];
                if(String.IsNullOrEmpty(variableValue))
                {
                    return String.Empty;
                }
                String formatedValue = Engine.FormatString(variableValue);
                return formatedValue;
            }
            set
            {
                Engine.StringVariables[BurnBundleInstallDirectoryVariableName] = value;
            }
        }

        /// <summary>
        /// Returns the first non-empty previous location. The 64-bit variables are checked before
        /// the 32-bit ones, and within each group the order is ODBC, OLEDB, ADO, then VSQL. For
        /// example, with only PREV_ADOLOC_DETECT64 and PREV_ODBCLOC_DETECT set, the 64-bit ADO
        /// value wins. The result is empty when none is set.
        /// </summary>
        public string LastInstallDirectory
        {
            get
            {
                string lastLOC = string.Empty;
                if(Engine.StringVariables.Contains(BurnBundleODBCLOC64VariableName))
                {
                    lastLOC = Engine.StringVariables[BurnBundleODBCLOC64VariableName];
                }
                if (string.IsNullOrEmpty(lastLOC) && Engine.StringVariables.Contains(BurnBundleOLEDBLOC64VariableName))
                {
                    lastLOC = Engine.StringVariables[BurnBundleOLEDBLOC64VariableName];
                }
                if (string.IsNullOrEmpty(lastLOC) && Engine.StringVariables.Contains(BurnBundleADOLOC64VariableName))
                {
                    lastLOC = Engine.StringVariables[BurnBundleADOLOC64VariableName];
                }
                if (string.IsNullOrEmpty(lastLOC) && Engine.StringVariables.Contains(BurnBundleVSQLLOC64VariableName))
                {
                    lastLOC = Engine.StringVariables[BurnBundleVSQLLOC64VariableName];
                }

                if (string.IsNullOrEmpty(lastLOC) && Engine.StringVariables.Contains(BurnBundleODBCLOCVariableName))
                {
                    lastLOC = Engine.StringVariables[BurnBundleODBCLOCVariableName];
                }
                if (string.IsNullOrEmpty(lastLOC) && Engine.StringVariables.Contains(BurnBundleOLEDBLOCVariableName))
                {
                    lastLOC = Engine.StringVariables[BurnBundleOLEDBLOCVariableName];
                }
                if (string.IsNullOrEmpty(lastLOC) && Engine.StringVariables.Contains(BurnBundleADOLOCVariableName))
                {
                    lastLOC = Engine.StringVariables[BurnBundleADOLOCVariableName];
                }
                if (string.IsNullOrEmpty(lastLOC) && Engine.StringVariables.Contains(BurnBundleVSQLLOCVariableName))
                {
                    lastLOC = Engine.StringVariables[BurnBundleVSQLLOCVariableName];
                }
                return lastLOC;
            }
        }

        private bool _canInstallVSPlugin = true;
        public bool canInstallVSPlugin 
        { 
            get
            {
                return _canInstallVSPlugin;
            }
            set
            {
                _canInstallVSPlugin = value;
            }
        }

        /// <summary>
        /// Unlike InstallDirectory, an absent variable yields null and is not created, and the
        /// value is returned without formatting.
        /// </summary>
        public string LayoutDirectory
        {
            get
            {
                if (!Engine.StringVariables.Contains(BurnBundleLayoutDirectoryVariableName))
                {
                    return null;
                }
                return Engine.StringVariables[BurnBundleLayoutDirectoryVariableName];
            }
            set
            {
                Engine.StringVariables[BurnBundleLayoutDirectoryVariableName] = value;
            }
        }

    }

    /// <summary>
    /// Functions as a data structure to map the packages user selected to install.
    /// </summary>
    public class PackageSelection
    {
        private Dictionary<MelnoliaPackageTypes, Boolean> _packages;

        /// <summary>
        /// Every enum member gets an entry that starts false, which lets the indexers below read
        /// any type without a missing-key exception.
        /// </summary>
        public PackageSelection()
        {
            _packages = new Dictionary<MelnoliaPackageTypes, Boolean>();
            EnumHelper.Each<MelnoliaPackageTypes>(i => _packages[i] = false);
        }

        /// <summary>
        /// Copies each flag, so the two selections change independently afterwards; copy must be
        /// non-null, unlike in CopyPackageSelection, which ignores null.
        /// </summary>
        public PackageSelection(PackageSelection copy)
        {
            _packages = new Dictionary<MelnoliaPackageTypes, Boolean>();
            EnumHelper.Each<MelnoliaPackageTypes>(i => _packages[i] = copy._packages[i]);
        }

        public void CopyPackageSelection(PackageSelection from)
        {
            if (from == null) return; 
            EnumHelper.Each<MelnoliaPackageTypes>(i => _packages[i] = from._packages[i]);
        }

        /// <summary>
        /// Builds a new list on each read, in the order Enum.GetValues yields, so a list already
        /// returned does not reflect later selection changes.
        /// </summary>
        public ReadOnlyCollection<MelnoliaPackageTypes> SelectedPackages
        {
            get
            {
                List<MelnoliaPackageTypes> selected = new List<MelnoliaPackageTypes>();
                EnumHelper.Each<MelnoliaPackageTypes>(i =>
                    {
                        if (_packages[i]) selected.Add(i);
                    });
                return new ReadOnlyCollection<MelnoliaPackageTypes>(selected);
            }
        }

        public ReadOnlyCollection<MelnoliaPackageTypes> UnSelectedPackages
        {
            get
            {
                List<MelnoliaPackageTypes> unselected = new List<MelnoliaPackageTypes>();
                EnumHelper.Each<MelnoliaPackageTypes>(i =>
                    {
                        if (!_packages[i]) unselected.Add(i);
                    });
                return new ReadOnlyCollection<MelnoliaPackageTypes>(unselected);
            }
        }

        public void SelectAllPackage()
        {
            EnumHelper.Each<MelnoliaPackageTypes>(i => _packages[i] = true);
        }


        /// <summary>
        /// Overwrites one flag; because the constructor seeded every enum member, a valid type
        /// never adds a new key.
        /// </summary>
        public void SetPackageSelection(MelnoliaPackageTypes t, Boolean value)
        {
            _packages[t] = value;
        }

        public Boolean GetPackageSelection(MelnoliaPackageTypes t)
        {
            return _packages[t];
        }

        /// <summary>
        /// Named shortcuts over the same dictionary as Get/SetPackageSelection, so both routes read
        /// and write the same flags.
        /// </summary>
        public Boolean ODBCSelected
        {
            get { return _packages[MelnoliaPackageTypes.ODBC]; }
            set { _packages[MelnoliaPackageTypes.ODBC] = value; }
        }

        public Boolean OLEDBSelected
        {
            get { return _packages[MelnoliaPackageTypes.OLEDB]; }
            set { _packages[MelnoliaPackageTypes.OLEDB] = value; }
        }

        public Boolean VsqlSelected
        {
            get { return _packages[MelnoliaPackageTypes.VSQL]; }
            set { _packages[MelnoliaPackageTypes.VSQL] = value; }
        }

        public Boolean AdoNetSelected
        {
            get { return _packages[MelnoliaPackageTypes.ADONET]; }
            set { _packages[MelnoliaPackageTypes.ADONET] = value; }
        }

        public Boolean SSxSSelected
        {
            get { return _packages[MelnoliaPackageTypes.SSXS]; }
            set { _packages[MelnoliaPackageTypes.SSXS] = value; }
        }

        public Boolean VSPluginSelected
        {
            get { return _packages[MelnoliaPackageTypes.VSPlugIn]; }
            set { _packages[MelnoliaPackageTypes.VSPlugIn] = value; }
        }
    }

}
