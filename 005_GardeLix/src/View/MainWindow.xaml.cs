using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using GardeLix.ViewModel;

namespace GardeLix
{
    /// <summary>
    /// The wizard window: shows the main view model's current page and its buttons. Closing it ends
    /// the dispatcher loop that VBA.Run waits in.
    /// </summary>
    public partial class MainWindow : Window
    {
        private MainViewModel _viewModel;

        public MainWindow(MainViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();

            // The engine parents its prompts to this window during Apply.
            SourceInitialized += (sender, e) => _viewModel.ViewWindowHandle = new WindowInteropHelper(this).Handle;
            Closing += OnClosing;
            Closed += (sender, e) => Dispatcher.InvokeShutdown();
        }

        /// <summary>
        /// A close from the title bar (not through VBA.Close) counts as the user cancelling. While
        /// the engine applies, it only asks to cancel and the window stays until the apply stops.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (VBA.Model.OrderedClose)
            {
                return;
            }

            if (_viewModel.State == InstallationState.Applying)
            {
                _viewModel.ConfirmCancel();
                e.Cancel = true;
            }
            else if (_viewModel.State != InstallationState.Applied && _viewModel.State != InstallationState.Failed)
            {
                VBA.Model.Canceled = true;
            }
        }
    }
}
