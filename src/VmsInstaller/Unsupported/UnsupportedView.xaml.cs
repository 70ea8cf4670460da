/*
 * Shows the unsupported-system page and, while active, binds its exit button to ExitCommand,
 * disposing the binding on deactivation.
 */
using System.Reactive.Disposables;
using ReactiveUI;

namespace VmsInstaller.Unsupported
{
    public partial class UnsupportedView : ReactiveUserControl<UnsupportedViewModel>
    {
        public UnsupportedView()
        {
            InitializeComponent();
            this.WhenActivated(disposables =>
            {
                this.BindCommand(ViewModel, vm => vm.ExitCommand, v => v.ButtonExit).DisposeWith(disposables);
            });
        }
    }
}
