using System;
using GardeLix.Model;

namespace GardeLix.ViewModel
{
    /// <summary>
    /// Component choice page: the view binds the check boxes to the model's PackageSelection and
    /// the folder box to the install directory.
    /// </summary>
    public class OptionPageViewModel : ViewModelBase
    {
        public OptionPageViewModel()
            : base("Options", PageType.Options)
        {
        }

        public PackageSelection PackageSelection
        {
            get { return VBA.Model.PackageSelection; }
        }

        public string InstallDirectory
        {
            get { return VBA.Model.InstallDirectory; }
            set { VBA.Model.InstallDirectory = value; }
        }

        /// <summary>
        /// False when a Visual Studio SDK was found missing, so the plug-in is not offered.
        /// </summary>
        public bool CanInstallVSPlugin
        {
            get { return VBA.Model.canInstallVSPlugin; }
        }

        /// <summary>
        /// Makes the view read the package selection again after it was reset in the model.
        /// </summary>
        public void InitWithPackageSelection()
        {
            RaisePropertyChangedEvent("PackageSelection");
        }

        public override void OnEnteringPage()
        {
            InitWithPackageSelection();
            RaisePropertyChangedEvent("InstallDirectory");
        }
    }
}
