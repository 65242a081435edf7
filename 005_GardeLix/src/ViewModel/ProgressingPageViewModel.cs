/*
 * Holds the processing page's texts and counters in plain backing fields. Every setter stores the
 * value and then raises a change under the property's own name. That is how the updates
 * MainViewModel pushes from the engine callbacks reach the view.
 */
using System;

namespace GardeLix.ViewModel
{
    /// <summary>
    /// Progress page. MainViewModel writes the engine's progress here from the engine callbacks;
    /// each change is raised for the view.
    /// </summary>
    public class ProgressingPageViewModel : ViewModelBase
    {
        /// <summary>
        /// These start as empty strings rather than null, so the text bindings have something to
        /// show before the first engine callback sets them.
        /// </summary>
        private string _curActionMessage = string.Empty;
        private string _curProcessingPkgName = string.Empty;
        private int _curComponentProgressPercentage;
        private int _overallProgressPercentage;
        private int _cacheProgress;
        private int _executeProgress;
        private int _progress;

        public ProgressingPageViewModel()
            : base("Processing", PageType.Processing)
        {
        }

        public string CurActionMessage
        {
            get { return _curActionMessage; }
            // The event is raised on every set, even when the value is unchanged. The name passed
            // must match the property name exactly, or the binding will not refresh.
            set { _curActionMessage = value; RaisePropertyChangedEvent("CurActionMessage"); }
        }

        public string CurProcessingPkgName
        {
            get { return _curProcessingPkgName; }
            set { _curProcessingPkgName = value; RaisePropertyChangedEvent("CurProcessingPkgName"); }
        }

        public int CurComponentProgressPercentage
        {
            get { return _curComponentProgressPercentage; }
            set { _curComponentProgressPercentage = value; RaisePropertyChangedEvent("CurComponentProgressPercentage"); }
        }

        public int OverallProgressPercentage
        {
            get { return _overallProgressPercentage; }
            set { _overallProgressPercentage = value; RaisePropertyChangedEvent("OverallProgressPercentage"); }
        }

        public int CacheProgress
        {
            get { return _cacheProgress; }
            set { _cacheProgress = value; RaisePropertyChangedEvent("CacheProgress"); }
        }

        public int ExecuteProgress
        {
            get { return _executeProgress; }
            set { _executeProgress = value; RaisePropertyChangedEvent("ExecuteProgress"); }
        }

        public int Progress
        {
            get { return _progress; }
            set { _progress = value; RaisePropertyChangedEvent("Progress"); }
        }
    }
}
