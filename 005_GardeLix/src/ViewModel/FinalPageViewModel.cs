/*
 * Final wizard page: the result message is read straight from the shared VBA model on each get,
 * and raising its change on entry makes the view show the latest text.
 */
using System;

namespace GardeLix.ViewModel
{
    /// <summary>
    /// Last page: shows the model's result message.
    /// </summary>
    public class FinalPageViewModel : ViewModelBase
    {
        public FinalPageViewModel()
            : base("Final", PageType.Final)
        {
        }

        public string Message
        {
            get { return VBA.Model.Message; }
        }

        public override void OnEnteringPage()
        {
            RaisePropertyChangedEvent("Message");
        }
    }
}
