/*
 * Code-behind that, on activation, shows the view model's Message in a text block and wires the
 * buttons and links to the uninstall, exit and three navigation commands. Every binding is added
 * to the activation's disposable set, so all of them are torn down together when the control
 * deactivates and are rebuilt if it activates again.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;

namespace VmsInstaller.Installed
{
    public partial class InstalledView : ReactiveUserControl<InstalledViewModel>
    {
        public InstalledView()
        {
            this.InitializeComponent();
            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, vm => vm.Message, v => v.MessageTextBlock.Text)
                    .DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.DeInstallCommand, v => v.DeInstallButton)
                    .DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.ExitCommand, v => v.ButtonExit)
                    .DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.NavigateVmsCommand, v => v.NavigateVmsLink)
                    .DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.NavigateHelpCommand, v => v.NavigateHelpLink)
                    .DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.NavigateYoutubeCommand, v => v.NavigateYoutubeLink)
                    .DisposeWith(disposables);
            });
        }
    }
}
