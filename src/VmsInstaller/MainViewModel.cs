/*
 * Picks the installer's first page and reports whether an install or uninstall is still running.
 * InitializeAsync runs through InitializeCommand. It checks the Windows version, then the latest
 * cloud version, then the local version: first from the monitoring operation, then from dpkg
 * inside WSL. It then navigates Router to the matching page. IsInProgress inspects whichever page
 * Router currently shows.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using VmsInstaller.DeInstalling;
using VmsInstaller.Error;
using VmsInstaller.Installed;
using VmsInstaller.Installing;
using VmsInstaller.Unsupported;
using VmsInstaller.Update;

namespace VmsInstaller
{
    public class MainViewModel : ReactiveObject, IScreen
    {
        public MainViewModel()
        {
            Router = new RoutingState();
            InitializeCommand = ReactiveCommand.CreateFromTask(InitializeAsync);
        }

        public RoutingState Router { get; }
        public System.Windows.Input.ICommand InitializeCommand { get; }

        private async Task InitializeAsync()
        {
            if (Helpers.WindowsVersionCheckFailed())
            {
                await Router.Navigate.Execute(new UnsupportedViewModel());
            }
            else
            {
                var cloudAppInfo = await Helpers.GetCloudAppInfoAsync();
                // Without a latest version there is nothing to compare against, so only the error
                // page is shown.
                if (cloudAppInfo?.Version == null)
                {
                    await Router.Navigate.Execute(new ErrorViewModel(Router, "Отсутствует информация о последней доступной версии", Step.None, VmsState.Exists));
                }
                else
                {
                    // When the monitoring result is non-null, its AgentVersion is used directly.
                    // Only a null result falls back to the dpkg query through WSL.
                    var monitoring = await new ApiEngine.Operations.GetMonitoringJsonOperation().InvokeAsync();
                    if (monitoring != null)
                    {
                        VersionDependentNavigation(monitoring.AgentVersion, cloudAppInfo);
                    }
                    else
                    {
                        var dpkgResult = await Helpers.RunWsl("dpkg -l agent-green | grep 'agent-green'", AppDomain.CurrentDomain.BaseDirectory);
                        // A null result, or one that is neither IsOk nor exit code 1, leads to the
                        // installing page with Step.None. Exit code 1 is grep's status when no
                        // line matched.
                        if (dpkgResult != null && (dpkgResult.IsOk || dpkgResult.ExitCode == 1))
                        {
                            // Only successful, nonempty output is parsed. A no-match result or an
                            // unparseable version falls through to Step.SetupVMS.
                            if (dpkgResult.IsOk && !string.IsNullOrEmpty(dpkgResult.Output))
                            {
                                var version = VmsVersionHelpers.GetVmsVersionFromDpkgFormat(dpkgResult.Output);
                                if (version != null)
                                {
                                    VersionDependentNavigation(version, cloudAppInfo);
                                    return;
                                }
                            }
                            await Router.Navigate.Execute(new InstallingViewModel(Router, VmsState.Installed, cloudAppInfo, Step.SetupVMS));
                        }
                        else
                        {
                            await Router.Navigate.Execute(new InstallingViewModel(Router, VmsState.Installed, cloudAppInfo, Step.None));
                        }
                    }
                }
            }
        }

        private void VersionDependentNavigation(string version, AppInfo cloudAppInfo)
        {
            if (VmsVersionHelpers.IsNewVmsExists(version, cloudAppInfo.Version))
            {
                // Execute returns a cold observable, so Subscribe is what triggers navigation.
                // Nothing here waits for it to finish.
                Router.Navigate.Execute(new UpdateViewModel(Router, $"В системе установлен VMS версии {version}; последняя версия - {cloudAppInfo.Version}.", cloudAppInfo)).Subscribe();
            }
            else
            {
                Router.Navigate.Execute(new InstalledViewModel(Router, VmsState.Exists)).Subscribe();
            }
        }

        public async Task<bool> IsInProgress()
        {
            // Select maps the current page to a Task<bool> and FirstOrDefaultAsync takes the first
            // emitted one. The outer await yields that task and the final await its answer.
            var nestedTask = await Router.CurrentViewModel.Select(async x =>
            {
                // Only an installing or uninstalling page whose command is executing counts. Any
                // other page, or a null page, gives false.
                if (x is InstallingViewModel installing)
                {
                    var isInstallProgress = await installing.InstallCommand.IsExecuting.FirstOrDefaultAsync();
                    if (isInstallProgress)
                    {
                        return true;
                    }
                }
                if (x is DeInstallingViewModel deinstalling)
                {
                    var isDeInstallProgress = await deinstalling.DeInstallCommand.IsExecuting.FirstOrDefaultAsync();
                    if (isDeInstallProgress)
                    {
                        return true;
                    }
                }
                return false;
            }).FirstOrDefaultAsync();
            return await nestedTask;
        }
    }
}
