/*
 * A routable page under the "unsupported" segment that offers one action: ExitCommand, which calls
 * Helpers.Exit.
 */
using System.Windows.Input;
using ReactiveUI;
using Splat;

namespace VmsInstaller.Unsupported
{
    public class UnsupportedViewModel : ReactiveObject, IRoutableViewModel
    {
        public string UrlPathSegment => "unsupported";
        public IScreen HostScreen { get; }

        public UnsupportedViewModel(IScreen screen = null)
        {
            // Falls back to the locator-registered IScreen when no screen is passed.
            HostScreen = screen ?? Locator.Current.GetService<IScreen>();
            ExitCommand = ReactiveCommand.Create(Helpers.Exit);
        }

        public ICommand ExitCommand { get; }
    }
}
