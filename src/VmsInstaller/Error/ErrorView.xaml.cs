/*
 * Binds the error page while it is active. The text block shows the name of the written log file,
 * and the retry button takes its visibility and command from the view model. The exit button and
 * the file link run the exit and select-file commands.
 */
using System.Reactive.Disposables;
using System.Windows;
using ReactiveUI;

namespace VmsInstaller.Error
{
    public partial class ErrorView : ReactiveUserControl<ErrorViewModel>
    {
        public ErrorView()
        {
            InitializeComponent();

            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, vm => vm.FileName, v => v.ErrorText.Text)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.RetryButtonVisibility, v => v.RetryButton.Visibility)
                    .DisposeWith(disposables);
                
                this.BindCommand(ViewModel, vm => vm.RetryCommand, v => v.RetryButton)
                    .DisposeWith(disposables);
                
                this.BindCommand(ViewModel, vm => vm.ExitCommand, v => v.ButtonExit)
                    .DisposeWith(disposables);
                
                this.BindCommand(ViewModel, vm => vm.SelectFileCommand, v => v.SelectFileLink)
                    .DisposeWith(disposables);
            });
        }
    }
}
