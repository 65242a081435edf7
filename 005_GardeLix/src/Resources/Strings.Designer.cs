using System;
using System.Resources;

namespace GardeLix.Resources
{
    /// <summary>
    /// Strongly typed access to the texts in Strings.resx.
    /// </summary>
    public static class Strings
    {
        private static ResourceManager _resourceManager;

        private static ResourceManager ResourceManager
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
        /// The installation was aborted.
        /// </summary>
        public static string AbortInstallation
        {
            get { return ResourceManager.GetString("AbortInstallation"); }
        }

        /// <summary>
        /// Cancel
        /// </summary>
        public static string Button_Cancel
        {
            get { return ResourceManager.GetString("Button_Cancel"); }
        }

        /// <summary>
        /// Close
        /// </summary>
        public static string Button_Close
        {
            get { return ResourceManager.GetString("Button_Close"); }
        }

        /// <summary>
        /// Install
        /// </summary>
        public static string Button_Install
        {
            get { return ResourceManager.GetString("Button_Install"); }
        }

        /// <summary>
        /// Modify
        /// </summary>
        public static string Button_Modify
        {
            get { return ResourceManager.GetString("Button_Modify"); }
        }

        /// <summary>
        /// Next
        /// </summary>
        public static string Button_MoveNext
        {
            get { return ResourceManager.GetString("Button_MoveNext"); }
        }

        /// <summary>
        /// Back
        /// </summary>
        public static string Button_MovePrevious
        {
            get { return ResourceManager.GetString("Button_MovePrevious"); }
        }

        /// <summary>
        /// Proceed
        /// </summary>
        public static string Button_Proceed
        {
            get { return ResourceManager.GetString("Button_Proceed"); }
        }

        /// <summary>
        /// Remove
        /// </summary>
        public static string Button_Remove
        {
            get { return ResourceManager.GetString("Button_Remove"); }
        }

        /// <summary>
        /// Repair
        /// </summary>
        public static string Button_Repair
        {
            get { return ResourceManager.GetString("Button_Repair"); }
        }

        /// <summary>
        /// Do you want to cancel setup?
        /// </summary>
        public static string CancelConfirmation
        {
            get { return ResourceManager.GetString("CancelConfirmation"); }
        }

        /// <summary>
        /// Internal error: unknown {0} '{1}'.
        /// </summary>
        public static string CodingError
        {
            get { return ResourceManager.GetString("CodingError"); }
        }

        /// <summary>
        /// Setup could not finish checking this computer. Please run setup again.
        /// </summary>
        public static string DetectionFailedHelpMsg
        {
            get { return ResourceManager.GetString("DetectionFailedHelpMsg"); }
        }

        /// <summary>
        /// The installation failed.
        /// </summary>
        public static string InstallFail
        {
            get { return ResourceManager.GetString("InstallFail"); }
        }

        /// <summary>
        /// {0} failed with status {1}.
        /// </summary>
        public static string InstallStepFailed
        {
            get { return ResourceManager.GetString("InstallStepFailed"); }
        }

        /// <summary>
        /// Setup completed successfully.
        /// </summary>
        public static string InstallSuccess
        {
            get { return ResourceManager.GetString("InstallSuccess"); }
        }

        /// <summary>
        /// Setup ran into an error and cannot continue.
        /// </summary>
        public static string InstallationErrorDefaultMsg
        {
            get { return ResourceManager.GetString("InstallationErrorDefaultMsg"); }
        }

        /// <summary>
        /// Setup
        /// </summary>
        public static string MessageBoxTitle
        {
            get { return ResourceManager.GetString("MessageBoxTitle"); }
        }

        /// <summary>
        /// Setup needs .NET Framework 3.5 SP1 or later. Please install it and run setup again.
        /// </summary>
        public static string NETFrameworkRequired
        {
            get { return ResourceManager.GetString("NETFrameworkRequired"); }
        }

        /// <summary>
        /// A newer version is already installed. Setup will close.
        /// </summary>
        public static string NewVersionFound
        {
            get { return ResourceManager.GetString("NewVersionFound"); }
        }

        /// <summary>
        /// Do you want to remove all installed components?
        /// </summary>
        public static string UninstallConfirmation
        {
            get { return ResourceManager.GetString("UninstallConfirmation"); }
        }

        /// <summary>
        /// This setup action is not supported.
        /// </summary>
        public static string UnsurportedAction
        {
            get { return ResourceManager.GetString("UnsurportedAction"); }
        }

        /// <summary>
        /// Setup was cancelled by the user.
        /// </summary>
        public static string UserCancel
        {
            get { return ResourceManager.GetString("UserCancel"); }
        }

        /// <summary>
        /// The Visual Studio plug-in needs it and will not be installed. Do you want to continue?
        /// </summary>
        public static string VisualStudioSDKMissing
        {
            get { return ResourceManager.GetString("VisualStudioSDKMissing"); }
        }
    }
}
