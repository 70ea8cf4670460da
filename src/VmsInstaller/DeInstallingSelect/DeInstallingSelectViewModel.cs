/*
 * Holds the user's uninstall choices and routes to the next page when the deinstall command runs.
 * Video removal needs VMS credentials, so that choice leads to the credential page and carries the
 * WSL choice along. Otherwise the command goes straight to the deinstalling page with video
 * removal off and no credentials.
 */
using System.Reactive;
using ReactiveUI;
using Splat;
using VmsInstaller.Credential;
using VmsInstaller.DeInstalling;

namespace VmsInstaller.DeInstallingSelect
{
    public class DeInstallingSelectViewModel : ReactiveObject, IRoutableViewModel
    {
        private bool _removeVideo;
        private bool _deInstallWsl;

        public string UrlPathSegment => "deinstallingselect";
        public IScreen HostScreen { get; }

        public ReactiveCommand<Unit, Unit> DeInstallCommand { get; }

        public DeInstallingSelectViewModel(RoutingState router, IScreen screen = null)
        {
            HostScreen = screen ?? Locator.Current.GetService<IScreen>();

            // The choices are read when the command runs, not when it is created.
            DeInstallCommand = ReactiveCommand.Create(() =>
            {
                if (_removeVideo)
                {
                    router.Navigate.Execute(new CredentialViewModel(router, DeInstallWsl));
                    return;
                }
                
                router.Navigate.Execute(new DeInstallingViewModel(router, false, DeInstallWsl));
            });
        }

        public bool DeInstallWsl
        {
            get => _deInstallWsl;
            set => this.RaiseAndSetIfChanged(ref _deInstallWsl, value);
        }

        public bool RemoveVideo
        {
            get => _removeVideo;
            set => this.RaiseAndSetIfChanged(ref _removeVideo, value);
        }
    }
}
