using System;

namespace GardeLix.ViewModel
{
    /// <summary>
    /// First page. Its buttons come from MainViewModel; the page shows whether the components are
    /// already installed, read from the main view model's State.
    /// </summary>
    public class WelcomePageViewModel : ViewModelBase
    {
        public WelcomePageViewModel(MainViewModel main)
            : base("Welcome", PageType.Welcome)
        {
            Main = main;
        }

        public MainViewModel Main
        {
            get;
            private set;
        }
    }
}
