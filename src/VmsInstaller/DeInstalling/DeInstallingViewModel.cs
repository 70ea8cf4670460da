/*
 * Runs an uninstall as a chain of up to three steps: the video-removal operations, VMS removal
 * inside WSL through a downloaded shell script, and removal of the Ubuntu app package through
 * PowerShell. The command enters DeInstallAsync, which acts on the current step. On success,
 * NextStepAsync advances the step, refreshes the progress properties through SetProgress and calls
 * DeInstallAsync again. Any failure goes to the error page and stops the chain. Finishing or
 * skipping the last step goes to the finished page.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using ApiEngine.Operations;
using ReactiveUI;
using Splat;
using VmsInstaller.Credential;
using VmsInstaller.DeInstalled;
using VmsInstaller.Error;
using VmsInstaller.Installing;

namespace VmsInstaller.DeInstalling
{
    public class DeInstallingViewModel : ReactiveObject, IRoutableViewModel
    {
        private readonly RoutingState _router;
        private readonly bool _removeVideo;
        private readonly bool _deInstallWsl;
        private readonly string _vmsUser;
        private readonly string _vmsPassword;
        /// <summary>
        /// These flags and values are written only by SetProgress; each value is either 0 or 100.
        /// </summary>
        private bool _step1Run;
        private bool _step2Run;
        private bool _step3Run;
        private double _step1Value;
        private double _step2Value;
        private double _step3Value;
        private static readonly string ScriptUrl = $"{InstallingViewModel.BaseUrl}/{ScriptFileName}";
        private const string ScriptFileName = "deinstall.sh";
        /// <summary>
        /// Holds the step to run. After a failure it stays on that step, so a later invocation of
        /// the command resumes there instead of starting over.
        /// </summary>
        private DeInstallStep _currentStep;
        public string UrlPathSegment => "deinstalling";
        public IScreen HostScreen { get; }

        public ReactiveCommand<Unit, Unit> DeInstallCommand { get; }

        /// <summary>
        /// The credentials are used only by the video-removal step. The select page passes none
        /// when video removal is off.
        /// </summary>
        public DeInstallingViewModel(RoutingState router, bool removeVideo, bool deInstallWsl, string vmsUser = null,
            string vmsPassword = null, IScreen screen = null)
        {
            _router = router;
            _removeVideo = removeVideo;
            _deInstallWsl = deInstallWsl;
            _vmsUser = vmsUser;
            _vmsPassword = vmsPassword;
            HostScreen = screen ?? Locator.Current.GetService<IScreen>();

            DeInstallCommand = ReactiveCommand.CreateFromTask(DeInstallAsync);
        }

        public bool Step1Run
        {
            get => _step1Run;
            set => this.RaiseAndSetIfChanged(ref _step1Run, value);
        }
        
        public bool Step2Run
        {
            get => _step2Run;
            set => this.RaiseAndSetIfChanged(ref _step2Run, value);
        }
        
        public bool Step3Run
        {
            get => _step3Run;
            set => this.RaiseAndSetIfChanged(ref _step3Run, value);
        }

        public double Step1Value
        {
            get => _step1Value;
            set => this.RaiseAndSetIfChanged(ref _step1Value, value);
        }
        
        public double Step2Value
        {
            get => _step2Value;
            set => this.RaiseAndSetIfChanged(ref _step2Value, value);
        }
        
        public double Step3Value
        {
            get => _step3Value;
            set => this.RaiseAndSetIfChanged(ref _step3Value, value);
        }

        private async Task DeInstallAsync()
        {
            // This is true only on the first call; recursive calls arrive with a step already set.
            if (_currentStep == DeInstallStep.None)
            {
                _currentStep = DeInstallStep.RemoveVideo;
                SetProgress();
            }
            
            switch (_currentStep)
            {
                case DeInstallStep.RemoveVideo:
                    // A skipped step still goes through NextStepAsync so the chain moves on.
                    // Step1Value stays 0 because SetProgress requires _removeVideo before it shows
                    // 100.
                    if (!_removeVideo)
                    {
                        await NextStepAsync();
                        break;
                    }

                    var removeVideoResult =
                        await new GetStorageDeviceParamsOperation().InvokeAsync(_vmsUser, _vmsPassword);

                    if (!removeVideoResult.IsOk)
                    {
                        LogError(removeVideoResult.Error);
                        return;
                    }

                    // Empty output from the parameters query skips the cleanup and counts as
                    // success.
                    if (!string.IsNullOrEmpty(removeVideoResult.Output))
                    {
                        removeVideoResult =
                            await new CardCleanupOperation().InvokeAsync(_vmsUser, _vmsPassword);

                        if (!removeVideoResult.IsOk)
                        {
                            LogError(removeVideoResult.Error);
                            return;
                        }
                    }
                
                    await NextStepAsync();
                    break;
                case DeInstallStep.DeInstallVms:
                    // Downloads the script, makes it executable and runs it with sudo, passing the
                    // WSL user name. The commands are joined with && so a failed step stops the
                    // ones after it.
                    var removeVmsResult = await Helpers.RunWsl(
                        $"curl {ScriptUrl} > ./{ScriptFileName}" +
                        $"&& chmod +x ./{ScriptFileName} && sudo ./{ScriptFileName} $USER",
                        AppDomain.CurrentDomain.BaseDirectory);

                    // A null result also counts as failure: !null is null and ?? true turns it
                    // into true. In that case the error text falls back to a fixed message.
                    if (!removeVmsResult?.IsOk ?? true)
                    {
                        LogError(removeVmsResult?.Error ?? "Неизвестная ошибка удаления VMS");
                        return;
                    }
                    
                    await NextStepAsync();
                    break;
                case DeInstallStep.DeInstallWsl:
                    // Without WSL removal the chain ends here. Step3Run stays true because
                    // SetProgress is not called again.
                    if (!_deInstallWsl)
                    {
                        _router.Navigate.Execute(new DeInstalledViewModel(null));
                        break;
                    }

                    var result = await Helpers.RunPowershell($"(Get-AppxPackage -Name {InstallingViewModel.UbuntuPackageName}).PackageFullName");

                    if (!result.IsOk)
                    {
                        LogError(result.Error);
                        return;
                    }

                    // Trailing CR/LF is stripped so the package name can be placed into the next
                    // command.
                    var packageFullName = result.Output.TrimEnd('\r', '\n');
                    result = await Helpers.RunPowershell($"Remove-AppxPackage -Package {packageFullName}");
                    
                    if (!result.IsOk)
                    {
                        LogError(result.Error);
                        return;
                    }
                    
                    _router.Navigate.Execute(new DeInstalledViewModel(null));
                    break;
            }
        }

        /// <summary>
        /// Every failure path ends here. No step is passed, so the error page hides its retry
        /// button.
        /// </summary>
        private void LogError(string error)
        {
            _router.Navigate.Execute(
                new ErrorViewModel(_router, error));
        }

        /// <summary>
        /// Each step awaits the next one, so the command completes only when the whole chain ends
        /// or fails.
        /// </summary>
        private async Task NextStepAsync()
        {
            _currentStep++;
            SetProgress();
            await DeInstallAsync();
        }

        private void SetProgress()
        {
            Step1Run = _currentStep == DeInstallStep.RemoveVideo;
            Step2Run = _currentStep == DeInstallStep.DeInstallVms;
            Step3Run = _currentStep == DeInstallStep.DeInstallWsl;

            // Example: with _removeVideo true and _deInstallWsl false at DeInstallWsl, Step1Value
            // and Step2Value are 100 and Step3Value is 0.
            Step1Value = _removeVideo && _currentStep > DeInstallStep.RemoveVideo ? 100 : 0;
            Step2Value = _currentStep > DeInstallStep.DeInstallVms ? 100 : 0;
            Step3Value = _deInstallWsl && _currentStep > DeInstallStep.DeInstallWsl ? 100 : 0;
        }
    }
}
