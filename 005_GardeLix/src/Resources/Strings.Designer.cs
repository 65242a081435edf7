using System;
using System.Globalization;
using System.Resources;

namespace GardeLix.Resources
{
    /// <summary>
    /// Strongly typed access to the texts in Strings.resx.
    /// </summary>
    public class Strings
    {
        private static ResourceManager _resourceManager;

        internal Strings()
        {
        }

        public static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager("GardeLix.Resources.Strings", typeof(Strings).Assembly);
                }
                return _resourceManager;
            }
        }

        /// <summary>
        /// Culture used for the lookups; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// The installation was aborted.
        /// </summary>
        public static string AbortInstallation
        {
            get { return ResourceManager.GetString("AbortInstallation", Culture); }
        }

        /// <summary>
        /// Cancel
        /// </summary>
        public static string Button_Cancel
        {
            get { return ResourceManager.GetString("Button_Cancel", Culture); }
        }

        /// <summary>
        /// Close
        /// </summary>
        public static string Button_Close
        {
            get { return ResourceManager.GetString("Button_Close", Culture); }
        }

        /// <summary>
        /// Install
        /// </summary>
        public static string Button_Install
        {
            get { return ResourceManager.GetString("Button_Install", Culture); }
        }

        /// <summary>
        /// Modify
        /// </summary>
        public static string Button_Modify
        {
            get { return ResourceManager.GetString("Button_Modify", Culture); }
        }

        /// <summary>
        /// Next
        /// </summary>
        public static string Button_MoveNext
        {
            get { return ResourceManager.GetString("Button_MoveNext", Culture); }
        }

        /// <summary>
        /// Back
        /// </summary>
        public static string Button_MovePrevious
        {
            get { return ResourceManager.GetString("Button_MovePrevious", Culture); }
        }

        /// <summary>
        /// Proceed
        /// </summary>
        public static string Button_Proceed
        {
            get { return ResourceManager.GetString("Button_Proceed", Culture); }
        }

        /// <summary>
        /// Remove
        /// </summary>
        public static string Button_Remove
        {
            get { return ResourceManager.GetString("Button_Remove", Culture); }
        }

        /// <summary>
        /// Repair
        /// </summary>
        public static string Button_Repair
        {
            get { return ResourceManager.GetString("Button_Repair", Culture); }
        }

        /// <summary>
        /// Do you want to cancel setup?
        /// </summary>
        public static string CancelConfirmation
        {
            get { return ResourceManager.GetString("CancelConfirmation", Culture); }
        }

        /// <summary>
        /// Internal error: unknown {0} '{1}'.
        /// </summary>
        public static string CodingError
        {
            get { return ResourceManager.GetString("CodingError", Culture); }
        }

        /// <summary>
        /// Setup could not finish checking this computer. Please run setup again.
        /// </summary>
        public static string DetectionFailedHelpMsg
        {
            get { return ResourceManager.GetString("DetectionFailedHelpMsg", Culture); }
        }

        /// <summary>
        /// The installation failed.
        /// </summary>
        public static string InstallFail
        {
            get { return ResourceManager.GetString("InstallFail", Culture); }
        }

        /// <summary>
        /// {0} failed with status {1}.
        /// </summary>
        public static string InstallStepFailed
        {
            get { return ResourceManager.GetString("InstallStepFailed", Culture); }
        }

        /// <summary>
        /// Setup completed successfully.
        /// </summary>
        public static string InstallSuccess
        {
            get { return ResourceManager.GetString("InstallSuccess", Culture); }
        }

        /// <summary>
        /// Setup ran into an error and cannot continue.
        /// </summary>
        public static string InstallationErrorDefaultMsg
        {
            get { return ResourceManager.GetString("InstallationErrorDefaultMsg", Culture); }
        }

        /// <summary>
        /// Setup
        /// </summary>
        public static string MessageBoxTitle
        {
            get { return ResourceManager.GetString("MessageBoxTitle", Culture); }
        }

        /// <summary>
        /// Setup needs .NET Framework 3.5 SP1 or later. Please install it and run setup again.
        /// </summary>
        public static string NETFrameworkRequired
        {
            get { return ResourceManager.GetString("NETFrameworkRequired", Culture); }
        }

        /// <summary>
        /// A newer version is already installed. Setup will close.
        /// </summary>
        public static string NewVersionFound
        {
            get { return ResourceManager.GetString("NewVersionFound", Culture); }
        }

        /// <summary>
        /// Do you want to remove all installed components?
        /// </summary>
        public static string UninstallConfirmation
        {
            get { return ResourceManager.GetString("UninstallConfirmation", Culture); }
        }

        /// <summary>
        /// This setup action is not supported.
        /// </summary>
        public static string UnsurportedAction
        {
            get { return ResourceManager.GetString("UnsurportedAction", Culture); }
        }

        /// <summary>
        /// Setup was cancelled by the user.
        /// </summary>
        public static string UserCancel
        {
            get { return ResourceManager.GetString("UserCancel", Culture); }
        }

        /// <summary>
        /// The Visual Studio plug-in needs it and will not be installed. Do you want to continue?
        /// </summary>
        public static string VisualStudioSDKMissing
        {
            get { return ResourceManager.GetString("VisualStudioSDKMissing", Culture); }
        }
    }
}
