// Stands in for Rhino.Licensing (not served by the package registry here): its LicenseType enum, the one type the apps read.
namespace Rhino.Licensing
{
    /// <summary>
    /// The kind of licence the host runs under.
    /// </summary>
    public enum LicenseType
    {
        None,
        Hosting
    }
}
