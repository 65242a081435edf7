/*
 * Builds the summary text anew on each read from the shared VBA model. Raising the change on entry
 * is enough to reflect the choices made on earlier pages.
 */
using System;
using System.Text;
using GardeLix.Model;

namespace GardeLix.ViewModel
{
    /// <summary>
    /// Shows what Proceed will do: the planned action, the selected components and the folder.
    /// </summary>
    public class SummaryPageViewModel : ViewModelBase
    {
        public SummaryPageViewModel()
            : base("Summary", PageType.Summary)
        {
        }

        public string Summary
        {
            get
            {
                StringBuilder text = new StringBuilder();
                text.AppendLine("Action: " + VBA.Model.PlannedAction);
                // Packages are joined with ", "; with none selected, the line ends right after the
                // label.
                text.AppendLine("Components: " + string.Join(", ", VBA.Model.PackageSelection.SelectedPackages));
                text.AppendLine("Folder: " + VBA.Model.InstallDirectory);
                return text.ToString();
            }
        }

        public override void OnEnteringPage()
        {
            RaisePropertyChangedEvent("Summary");
        }
    }
}
