/*
 * Routable view model for the completion screen. The constructor turns the VmsState it is given
 * into a fixed message, then builds commands that start uninstalling through the shared router,
 * exit, or open one of three links whose addresses come from the application settings.
 */
using System;
using System.Configuration;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using Splat;
using VmsInstaller.DeInstallingSelect;

namespace VmsInstaller.Installed
{
    public class InstalledViewModel : ReactiveObject, IRoutableViewModel, IEnableLogger
    {
        public string UrlPathSegment => "installed";
        public IScreen HostScreen { get; }

        public string Message { get; }



        public InstalledViewModel(RoutingState router, VmsState vmsState, IScreen screen = null)
        {
            // Only Installed, Exists and Updated are accepted; any other state throws before any
            // command is created, so the view model never exists without a message.
            switch (vmsState)
            {
                case VmsState.Installed:
                    Message = "Установка успешно завершена.";
                    break;
                case VmsState.Exists:
                    Message = "VMS последней версии уже установлен.";
                    break;
                case VmsState.Updated: 
                    Message = "VMS успешно обновлён.";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("vmsState", vmsState, null);
            }
            HostScreen = screen ?? Locator.Current.GetService<IScreen>();
            DeInstallCommand = ReactiveCommand.Create(
                () =>
                {
                    // The selection view model receives the same router instance, so its own
                    // navigation goes through the same routing state.
                    router.Navigate.Execute(new DeInstallingSelectViewModel(router));
                });
            
            ExitCommand = ReactiveCommand.Create(Helpers.Exit);

            // The settings are read inside each lambda, so the address is looked up each time a
            // link is clicked rather than once at construction.
            NavigateVmsCommand = ReactiveCommand.Create(() => Helpers.Navigate(ConfigurationManager.AppSettings["LocalVmsUrl"]));
            NavigateYoutubeCommand = ReactiveCommand.Create(() => Helpers.Navigate(ConfigurationManager.AppSettings["VideoInstructionUrl"]));
            NavigateHelpCommand = ReactiveCommand.Create(() => Helpers.Navigate(ConfigurationManager.AppSettings["HelpInstructionUrl"]));
        }

        public ICommand DeInstallCommand { get; }
        
        public ICommand ExitCommand { get; }

        public ICommand NavigateVmsCommand { get; }
        public ICommand NavigateYoutubeCommand { get; }
        public ICommand NavigateHelpCommand { get; }
    }
}
