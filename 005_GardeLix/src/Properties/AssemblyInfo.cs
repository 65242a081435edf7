using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using GardeLix;

// Tells the Burn host which class is the bootstrapper application.
[assembly: BootstrapperApplication(typeof(VBA))]
