/*
 * Connects the uninstall options page. The button runs the view model's deinstall command, and the
 * two check boxes are bound both ways to the video and WSL choices. All of these bindings are
 * released when the view deactivates.
 */
using System.Reactive.Disposables;
using ReactiveUI;

namespace VmsInstaller.DeInstallingSelect
{
    public partial class DeInstallingSelectView : ReactiveUserControl<DeInstallingSelectViewModel>
    {
        public DeInstallingSelectView()
        {
            InitializeComponent();
            
            this.WhenActivated(disposables =>
            {
                this.BindCommand(ViewModel, vm => vm.DeInstallCommand, v => v.DeInstallButton)
                    .DisposeWith(disposables);
                
                this.Bind(ViewModel, vm => vm.RemoveVideo, v => v.RemoveVideoCheckBox.IsChecked)
                    .DisposeWith(disposables);
                
                this.Bind(ViewModel, vm => vm.DeInstallWsl, v => v.DeInstallWslCheckBox.IsChecked)
                    .DisposeWith(disposables);
            });
        }
    }
}
