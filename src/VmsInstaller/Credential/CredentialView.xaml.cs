/*
 * Collects VMS credentials for the installer's uninstall step. The password is pushed to the view
 * model from the PasswordChanged event. Once the view is active, it becomes the DataContext, the
 * uninstall and skip buttons are tied to commands, HasError drives the error text's visibility,
 * and the user name is bound both ways.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;

namespace VmsInstaller.Credential
{
    public partial class CredentialView : ReactiveUserControl<CredentialViewModel>
    {
        public CredentialView()
        {      
            InitializeComponent();

            // PasswordBox.Password is no dependency property, so each change is handed on here.
            VmsPasswordBox.PasswordChanged += (sender, args) => ViewModel.VmsPassword = VmsPasswordBox.Password;

            // Each binding joins the activation's disposables, so all are released together when
            // the view deactivates.
            this.WhenActivated( disposables =>
            {
                //Bind VM
                this.WhenAnyValue(v => v.ViewModel)
                    .BindTo(this, v => v.DataContext)
                    .DisposeWith(disposables);

                //Bind Commands
                this.BindCommand(ViewModel, vm => vm.DeInstallCommand, v => v.DeInstallButton)
                    .DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.SkipCommand, v => v.SkipButton)
                    .DisposeWith(disposables);

                //Bind Properties
                this.OneWayBind(ViewModel, vm => vm.HasError, v => v.ErrorTextBlock.Visibility)
                    .DisposeWith(disposables);
                // Bind is two-way: typing updates VmsUser, and changes to VmsUser update the text
                // box.
                this.Bind(ViewModel, vm => vm.VmsUser, v => v.VmsUserTextBox.Text)
                    .DisposeWith(disposables);
            });
        }
    }
}
