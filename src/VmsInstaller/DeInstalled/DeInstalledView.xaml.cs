/*
 * Code-behind that, while the control is active, binds its exit button to the ExitCommand of its
 * DeInstalledViewModel. WhenActivated disposes the binding on deactivation, so it does not outlive
 * the visible control.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;

namespace VmsInstaller.DeInstalled
{
    public partial class DeInstalledView : ReactiveUserControl<DeInstalledViewModel>
    {
        public DeInstalledView()
        {
            this.InitializeComponent();
            this.WhenActivated(disposables =>
            {
                this.BindCommand(ViewModel, vm => vm.ExitCommand, v => v.ButtonExit)
                    .DisposeWith(disposables);
            });
        }
    }
}
