/*
 * Shows the reboot page and, while active, binds its button to RebootCommand, releasing the
 * binding on deactivation.
 */
using System.Reactive.Disposables;
using ReactiveUI;

namespace VmsInstaller.Reboot
{
    public partial class RebootView : ReactiveUserControl<RebootViewModel>
    {
        public RebootView()
        {
            InitializeComponent();
            this.WhenActivated(disposables =>
            {
                this.BindCommand(ViewModel, vm => vm.RebootCommand, v => v.ButtonReboot).DisposeWith(disposables);
            });
        }
    }
}
