/*
 * Binds the update confirmation screen to UpdateViewModel while the screen is active. The
 * confirmation message flows one way into a text element, and the update, uninstall and exit
 * buttons run the matching view-model commands. Each binding is added to the activation's
 * disposable set, so it is released when the view deactivates.
 */
using ReactiveUI;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using VmsInstaller.Installing;
using VmsInstaller.Update;

namespace VmsInstaller.Update
{
    /// <summary>
    /// Interaction logic for UpdateView.xaml
    /// </summary>
    public partial class UpdateView : ReactiveUserControl<UpdateViewModel>
    {
        public UpdateView()
        {
            InitializeComponent();

            this.WhenActivated(disposables =>
            {
                // UpdateViewModel (VM) のプロパティ ConfirmMessage を
                // UpdateView (V) のプロパティ ConfirmMessage.Text に、OneWayBind (ViewModel->View) バインド
                this.OneWayBind(ViewModel,
                    vm => vm.ConfirmMessage,
                    v => v.ConfirmMessage.Text)
                    .DisposeWith(disposables);

                // BindCommand sets each button's Command to the view-model command, so the
                // button's enabled state follows that command's CanExecute.
                this.BindCommand(ViewModel,
                    vm => vm.UpdateCommand,
                    v => v.UpdateButton)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel,
                    vm => vm.DeInstallCommand,
                    v => v.DeInstallButton)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel,
                    vm => vm.ExitCommand,
                    v => v.ButtonExit)
                    .DisposeWith(disposables);
            });
        }
    }
}
