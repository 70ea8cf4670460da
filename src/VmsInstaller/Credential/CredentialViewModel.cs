/*
 * A routed page that asks for the VMS user and password before uninstalling. DeInstallCommand
 * awaits GetStorageDeviceParamsOperation with the entered values. On success it navigates to
 * DeInstallingViewModel with the second argument true and the credentials passed along; on failure
 * it only sets HasError. SkipCommand navigates there without credentials and with that argument
 * false. Both commands pass the deInstallWsl choice through unchanged.
 */
using VmsInstaller.DeInstalling;
using ApiEngine.Operations;
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Splat;

namespace VmsInstaller.Credential
{
    public class CredentialViewModel : ReactiveObject, IRoutableViewModel
    {
        #region Private Member Variables

        private string _vmsUser;
        private string _vmsPassword;
        private bool _hasError;
        #endregion

        /// <summary>
        /// The Screen that this ViewModel lives on.
        /// </summary>
        public IScreen HostScreen { get; }

        /// <summary>
        /// The Unique identifier for this page.
        /// </summary>
        public string UrlPathSegment => "credential";

        public System.Windows.Input.ICommand DeInstallCommand { get; }

        public System.Windows.Input.ICommand SkipCommand { get; }

        public CredentialViewModel( RoutingState router, bool deInstallWsl, IScreen screen = null)
        {
            // Falls back to the IScreen registered with the Splat locator when no screen is passed
            // in.
            this.HostScreen = screen ?? Locator.Current.GetService<IScreen>();

            this.DeInstallCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                var operation = new GetStorageDeviceParamsOperation();
                // The fields are read when the command runs, so the values last set through
                // VmsUser and VmsPassword are used.
                var getResult = await operation.InvokeAsync(_vmsUser, _vmsPassword);
                if (getResult.IsOk)
                {
                    // The second argument is true here, while the skip path below passes false.
                    router.Navigate.Execute(new DeInstallingViewModel(router, true, deInstallWsl, this.VmsUser, this.VmsPassword));
                }
                else
                {
                    // No code here ever sets HasError back to false.
                    this.HasError = true;
                }
               
            });

            // Skipping goes on to the uninstall without removing video, so no login is needed there.
            this.SkipCommand = ReactiveCommand.Create(() =>
            {
                router.Navigate.Execute(new DeInstallingViewModel(router, false, deInstallWsl));
            });
        }


        public string VmsUser
        {
            get { return _vmsUser; }
            set { this.RaiseAndSetIfChanged(ref _vmsUser, value); }
        }

        public string VmsPassword
        {
            get { return _vmsPassword; }
            set { this.RaiseAndSetIfChanged(ref _vmsPassword, value); }
        }

        public bool HasError
        {
            get { return _hasError; }
            set { this.RaiseAndSetIfChanged(ref _hasError, value); }
        }
    }
}
