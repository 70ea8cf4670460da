/*
 * Shows the three uninstall steps as progress bars. While the view is active, each step's running
 * flag makes its bar animate without a fixed value, and each step's value sets how full the bar
 * is. Every activation starts the view model's deinstall command.
 */
using System.Reactive.Disposables;
using ReactiveUI;

namespace VmsInstaller.DeInstalling
{
    public partial class DeInstallingView : ReactiveUserControl<DeInstallingViewModel>
    {
        public DeInstallingView()
        {
            InitializeComponent();

            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, vm => vm.Step1Run, v => v.ProgressBarStep1.IsIndeterminate)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.Step2Run, v => v.ProgressBarStep2.IsIndeterminate)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.Step3Run, v => v.ProgressBarStep3.IsIndeterminate)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.Step1Value, v => v.ProgressBarStep1.Value)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.Step2Value, v => v.ProgressBarStep2.Value)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.Step3Value, v => v.ProgressBarStep3.Value)
                    .DisposeWith(disposables);
                
                // This runs only after all six bindings exist, so the progress set by the first
                // step already reaches the bars.
                ViewModel.DeInstallCommand.Invoke(null);
            });
        }
    }
}
