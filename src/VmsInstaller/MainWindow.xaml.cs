using System.ComponentModel;
using System.Reactive.Disposables;
using ReactiveUI;

namespace VmsInstaller
{
    public partial class MainWindow : ReactiveWindow<MainViewModel>
    {
        public MainWindow()
        {
            InitializeComponent();
            ViewModel = new MainViewModel();
            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, vm => vm.Router, v => v.RoutedViewHost.Router).DisposeWith(disposables);
            });
        }

        /// <summary>
        /// Initialization starts only once the window handle exists, so the first navigation has a
        /// view host to show it.
        /// </summary>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            ViewModel.InitializeCommand.Invoke();
        }

        /// <summary>
        /// The await returns only after the handler has already finished, so the window may close
        /// before e.Cancel is set.
        /// </summary>
        private async void OnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = await ViewModel.IsInProgress();
        }
    }
}
