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
        /// IsInProgress completes at once (the router and the commands replay their latest value),
        /// so e.Cancel is set before the handler returns.
        /// </summary>
        private async void OnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = await ViewModel.IsInProgress();
        }
    }
}
