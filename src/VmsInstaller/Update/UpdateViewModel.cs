/*
 * Offers three choices on the update screen. Update goes to the installing screen in updated mode,
 * starting at the VMS setup step. Uninstall goes to the uninstall selection screen, and exit is
 * the third choice. The same router is passed on to the next view model so that it can keep
 * navigating.
 */
using ReactiveUI;
using Splat;
using System.Reactive;
using static VmsInstaller.Step;

namespace VmsInstaller.Update
{
    public class UpdateViewModel : ReactiveObject, IRoutableViewModel, IEnableLogger
    {
        public string ConfirmMessage { get; }

        // 自分の識別するためのキーとして使用される、pathにマッピングされたセグメント名を取得します。
        public string UrlPathSegment => "update";

        // 現在のViewModelを含むホスト画面を取得します
        public IScreen HostScreen { get; }

        // コンストラクタ
        public UpdateViewModel(RoutingState router, string confirmMessage, AppInfo cloudAppInfo, IScreen screen = null)
        {
            ConfirmMessage = confirmMessage;
            // When no screen is passed in, the host is looked up from the Splat service locator.
            HostScreen = screen ?? Locator.Current.GetService<IScreen>();

            UpdateCommand = ReactiveCommand.Create(() =>
            {
                // The constructor's cloudAppInfo is captured here and passed on unchanged.
                router.Navigate.Execute(new Installing.InstallingViewModel(router, VmsState.Updated, cloudAppInfo, Step.SetupVMS));
            });

            DeInstallCommand = ReactiveCommand.Create(() =>
            {
                router.Navigate.Execute(new DeInstallingSelect.DeInstallingSelectViewModel(router));
            });

            ExitCommand = ReactiveCommand.Create(Helpers.Exit);
        }

        public System.Windows.Input.ICommand UpdateCommand { get; }
        public System.Windows.Input.ICommand DeInstallCommand { get; }
        public System.Windows.Input.ICommand ExitCommand { get; }
    }

}
