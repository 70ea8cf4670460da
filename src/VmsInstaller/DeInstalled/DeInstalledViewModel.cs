/*
 * Routable view model registered under the "deinstalled" segment. Its only action is an exit
 * command wrapping Helpers.Exit, and when no screen is passed it resolves the host screen from the
 * Splat service locator.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using Splat;

namespace VmsInstaller.DeInstalled
{
    public class DeInstalledViewModel : ReactiveObject, IRoutableViewModel, IEnableLogger
    {
        public string UrlPathSegment => "deinstalled";
        public IScreen HostScreen { get; }

        

        public DeInstalledViewModel(IScreen screen = null)
        {
            HostScreen = screen ?? Locator.Current.GetService<IScreen>();
            ExitCommand = ReactiveCommand.Create(Helpers.Exit);
        }
        public ICommand ExitCommand { get; }
    }
}
