using System;

namespace GardeLix.ViewModel
{
    /// <summary>
    /// The wizard pages, in the order MainViewModel moves through them.
    /// </summary>
    public enum PageType
    {
        Welcome,
        Options,
        Summary,
        Processing,
        Final
    }

    /// <summary>
    /// Where the bundle stands: set from detection, then while applying, then from the apply
    /// result.
    /// </summary>
    public enum InstallationState
    {
        Initializing,
        DetectedAbsent,
        DetectedPresent,
        Applying,
        Applied,
        Failed
    }
}
