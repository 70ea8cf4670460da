/*
 * A routable page whose only action, RebootCommand, calls Helpers.Reboot when invoked.
 */
using System.Windows.Input;
using ReactiveUI;
using Splat;

namespace VmsInstaller.Reboot
{
    public class RebootViewModel : ReactiveObject, IRoutableViewModel
    {
        public string UrlPathSegment => "reboot";
        public IScreen HostScreen { get; }

        public RebootViewModel(IScreen screen = null)
        {
            // Without a given screen, the host comes from Splat's locator, which returns null if
            // none is registered.
            HostScreen = screen ?? Locator.Current.GetService<IScreen>();
            RebootCommand = ReactiveCommand.Create(Helpers.Reboot);
        }

        public ICommand RebootCommand { get; }
    }
}
