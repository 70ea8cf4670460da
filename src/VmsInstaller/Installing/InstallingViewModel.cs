/*
 * Runs a four-stage installation as one ReactiveCommand and exposes step flags, progress values
 * and console output for the view: enable the WSL component, download an Ubuntu package, install
 * it, then run the VMS setup script inside WSL. Initialize picks the starting step from the
 * command line. InstallAsync executes the current step and, through NextStepAsync, recurses into
 * the next one, so the whole chain runs inside a single command execution. A failing step
 * navigates to an error view that carries the current step. Enabling WSL may instead register an
 * autorun entry and go to a reboot view, and the next launch then resumes at the download step.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ApiEngine.Operations;
using Microsoft.Win32;
using ReactiveUI;
using Splat;
using VmsInstaller.Error;
using VmsInstaller.Installed;
using VmsInstaller.Reboot;

namespace VmsInstaller.Installing
{
    public class InstallingViewModel : ReactiveObject, IRoutableViewModel, IEnableLogger
    {
        
        /// <summary>
        /// Read from the application settings once, when the type is first used; the script and
        /// version URLs below are built from it.
        /// </summary>
        public static readonly string BaseUrl = ConfigurationManager.AppSettings["BaseUrl"];
        
        private static readonly string ScriptUrl = $"{BaseUrl}/install.sh";
        
        public static readonly string VersionInfoUrl = $"{BaseUrl}/version.json";

        
        private readonly ReactiveUI.RoutingState _router;
        
        private readonly VmsState _vmsState;
        
        private readonly AppInfo _cloudAppInfo;

        /// <summary>
        /// Download target for the Ubuntu package in the user's temp folder; the download step
        /// writes it, the install step requires it to exist, and a failed download deletes it.
        /// </summary>
        private readonly string _ubuntuLocalPath = Path.Combine(Path.GetTempPath(), UbuntuLocalFileName);
        
        private const string UbuntuLocalFileName = "ubuntu-1804.appx";
        
        public const string UbuntuPackageName = "CanonicalGroupLimited.Ubuntu18.04onWindows";
        
        /// <summary>
        /// Exit code of the WSL step that is not treated as an error but leads to the
        /// autorun-and-reboot path in InstallAsync.
        /// </summary>
        private const int WslInstalledMagic = 46789798;
        
        private const string InstallWslComponentScriptFileName = "install_wsl.ps1";
        
        private const string ScriptFileName = "install.sh";
        
        /// <summary>
        /// Per-user Run key; the WSL step writes the VMSInstaller value here and Initialize deletes
        /// it on the next start.
        /// </summary>
        private const string AutoRunRegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        
        private const string RegistryInstallerName = "VMSInstaller";

        private bool _step1Run;
        
        private bool _step3Run;
        
        private bool _step4Run;
        
        private double _step1Value;
        
        private double _step2Value;  
        
        private double _step3Value;
        
        private double _step4Value;

        /// <summary>
        /// Guards Initialize so that InitializeCommand executions after the first do nothing.
        /// </summary>
        private bool _initialized;


        private string _outputText;

        private Visibility _installingPanelVisibility;
        private Visibility _noInstallingPanelVisibility;
        private Visibility _scrollViewerVisibility;
        
        private Step _currentStep;

        public string UrlPathSegment => "installing";
        
        public IScreen HostScreen { get; }
        
        public ReactiveCommand<Unit, Unit> InstallCommand { get; }
        
        public ICommand InitializeCommand { get; }
    
        

        public InstallingViewModel(RoutingState router, VmsState vmsState, AppInfo cloudAppInfo, Step currentStep = Step.None, IScreen screen = null)
        {
            _currentStep = currentStep;
            _router = router;
            _vmsState = vmsState;
            _cloudAppInfo = cloudAppInfo;
            HostScreen = screen ?? Locator.Current.GetService<IScreen>();
            InstallCommand = ReactiveCommand.CreateFromTask(InstallAsync);
            InitializeCommand = ReactiveCommand.Create(Initialize);
            // IsExecuting stays true across the recursive steps of one InstallAsync call, so the
            // installing panel stays visible and its counterpart hidden until the whole chain
            // returns or stops on an error.
            this.InstallCommand.IsExecuting.Subscribe(
                b =>
                {
                    InstallingPanelVisibility = b ? Visibility.Visible : Visibility.Collapsed;
                    NoInstallingPanelVisibility = !b ? Visibility.Visible : Visibility.Collapsed;
                }
            );
        }

        private void Initialize()
        {
            if (_initialized) return;
            // Duplicates collapse and lookup ignores case; each argument is lowered and compared
            // with the step parameters, and if several step arguments are given, the one
            // enumerated last sets the step.
            var args = new HashSet<string>(Environment.GetCommandLineArgs(), StringComparer.OrdinalIgnoreCase);
            try
            {
                // Removes the autorun value left by the WSL step so the installer is not started
                // again at each login; a missing key or value, or any failure here, is ignored and
                // start-up continues.
                using (var key = Registry.CurrentUser.OpenSubKey(AutoRunRegistryKey, true))
                    key?.DeleteValue(RegistryInstallerName, false);
            }
            catch
            {
                
            }
            foreach (var arg in args)
            {
                switch (arg.ToLower())
                {
                    case AppCommandLineParams.STEP1:
                        _currentStep = Step.TurnOnWSLComponent;
                        break;
                    case AppCommandLineParams.STEP2:
                        _currentStep = Step.DownloadUbuntu;
                        break;
                    case AppCommandLineParams.STEP3:
                        _currentStep = Step.InstallUbuntu;
                        break;
                    case AppCommandLineParams.STEP4:
                        _currentStep = Step.SetupVMS;
                        break;
                }
            }
            // Progress is shown for the chosen step even if nothing runs; installation starts
            // automatically only when an argument selected a step, otherwise it waits for
            // InstallCommand.
            SetProgress();
            if (_currentStep != Step.None)
            {
                InstallCommand.Invoke();
            }
            _initialized = true;
        }
        
        
        public bool Step1Run
        {
            get => _step1Run;
            set => this.RaiseAndSetIfChanged(ref _step1Run, value);
        }
        
        public bool Step3Run
        {
            get => _step3Run;
            set => this.RaiseAndSetIfChanged(ref _step3Run, value);
        }
        
        public bool Step4Run
        {
            get => _step4Run;
            set => this.RaiseAndSetIfChanged(ref _step4Run, value);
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
        
        public double Step4Value
        {
            get => _step4Value;
            set => this.RaiseAndSetIfChanged(ref _step4Value, value);
        }

        public string OutputText
        {
            get => _outputText;
            set => this.RaiseAndSetIfChanged(ref _outputText, value);
        }
        
        public Visibility InstallingPanelVisibility
        {
            get => _installingPanelVisibility;
            set => this.RaiseAndSetIfChanged(ref _installingPanelVisibility, value);
        }
        
        public Visibility NoInstallingPanelVisibility
        {
            get => _noInstallingPanelVisibility;
            set => this.RaiseAndSetIfChanged(ref _noInstallingPanelVisibility, value);
        }
        
        public Visibility ScrollViewerVisibility
        {
            get => _scrollViewerVisibility;
            set => this.RaiseAndSetIfChanged(ref _scrollViewerVisibility, value);
        }

        private async Task InstallAsync()
        {
            // A manual start with no chosen step begins at enabling WSL.
            if (_currentStep == Step.None)
            {
                _currentStep = Step.TurnOnWSLComponent;
                SetProgress();
            }
            
            // Captured before the first await so the download and WSL output callbacks update
            // bound properties through the dispatcher of the thread that started the step.
            var dispatcher = Dispatcher.CurrentDispatcher;
            switch (_currentStep)
            {
                case Step.TurnOnWSLComponent:
                {
                    string scriptFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, InstallWslComponentScriptFileName);

                    // The outer PowerShell starts a second, elevated and hidden PowerShell that
                    // runs install_wsl.ps1 from the application folder, waits for it, writes out
                    // its streams and exits with its exit code, which becomes result.ExitCode.
                    string scriptPowershellCommand =
                        "$process = (Start-Process \\\"powershell.exe\\\" -verb runas -Wait -PassThru " +
                        $"-WindowStyle Hidden -ArgumentList '-NoProfile -WindowStyle Hidden -ExecutionPolicy Bypass –File \\\"{scriptFileName}\\\"');" +
                        "Write-Output $process.StandardOutput.ReadToEnd();" +
                        "Write-Output $process.StandardError.ReadToEnd();" +
                        "exit $process.ExitCode;";

                    ProcessResult result = await Helpers.RunPowershell(scriptPowershellCommand);
                    // A failing result counts as an error only when its exit code differs from
                    // WslInstalledMagic; that code goes to the reboot path below.
                    if (!result.IsOk && result.ExitCode != WslInstalledMagic)
                    {
                        this.LogError(result.Error);
                        return;
                    }
                
                    if (result.ExitCode == WslInstalledMagic)
                    {
                        // Quoted executable path followed by the step-two argument, so after the
                        // restart Initialize resumes at DownloadUbuntu and removes this value
                        // again.
                        string startUpPath = $@"""{Assembly.GetExecutingAssembly().Location}"" {AppCommandLineParams.STEP2}";
                        using (var key = Registry.CurrentUser.OpenSubKey(AutoRunRegistryKey, true))
                            key?.SetValue(RegistryInstallerName, startUpPath);
                        _router.Navigate.Execute(new RebootViewModel());
                    }
                    else
                    {
                        // Any other successful exit continues straight to the download in this
                        // same run.
                        await NextStepAsync();
                    }

                    break;
                }
                case Step.DownloadUbuntu:
                {
                    try
                    {
                        var ubuntuUrl = ConfigurationManager.AppSettings["UbuntuUrl"];
                        // Download progress p is written into Step2Value through the dispatcher as
                        // it arrives.
                        await Helpers.DownloadAsync(ubuntuUrl,
                            _ubuntuLocalPath, 
                            p => dispatcher.Invoke(() => Step2Value = p));
                        await NextStepAsync();
                    }
                    catch (Exception e)
                    {
                        this.LogError(e.ToString());
                        // The partial file is removed so InstallUbuntu's existence check cannot
                        // pass on an incomplete download.
                        if (File.Exists(_ubuntuLocalPath)) File.Delete(_ubuntuLocalPath);
                    }

                    break;
                }
                case Step.InstallUbuntu:
                {
                    if (!File.Exists(_ubuntuLocalPath))
                    {
                        this.LogError($"File {_ubuntuLocalPath} not found.");
                        return;
                    }
                    
                    ProcessResult result = await Helpers.RunPowershell($"Add-AppxPackage \\\"{_ubuntuLocalPath}\\\"");
                    if (!result.IsOk)
                    {
                        this.LogError(result.Error);
                        return;
                    }
                    
                    // The second call asks for the install folder of the package just added;
                    // trailing CR/LF are trimmed from its output before the executable name is
                    // appended.
                    result = await Helpers.RunPowershell($"(Get-AppxPackage -Name {UbuntuPackageName}).InstallLocation");
                    if (!result.IsOk)
                    {
                        this.LogError(result.Error);
                        return;
                    }

                    string ubuntuFullPath = Path.Combine(result.Output.TrimEnd('\r', '\n'), "ubuntu1804.exe");
                    if (!File.Exists(ubuntuFullPath))
                    {
                        this.LogError($"File {ubuntuFullPath} not found.");
                        return;
                    }

                    await Helpers.RunUbuntu(ubuntuFullPath);
                    await NextStepAsync();
                    break;
                }
                case Step.SetupVMS:
                {
                    try
                    {
                        // Three positional arguments for the script; an empty or null name becomes
                        // a literal "" so later positions keep their place, e.g. main "a", config
                        // null, web "w" gives a "" w.
                        string scriptParams = string.Join(" ", new[]
                        {
                            string.IsNullOrEmpty(_cloudAppInfo.MainFileName) ? "\"\"" : _cloudAppInfo.MainFileName,
                            string.IsNullOrEmpty(_cloudAppInfo.ConfigFileName) ? "\"\"" : _cloudAppInfo.ConfigFileName,
                            string.IsNullOrEmpty(_cloudAppInfo.WebFileName) ? "\"\"" : _cloudAppInfo.WebFileName
                        });
                        // Fetches install.sh from BaseUrl into the current directory, makes it
                        // executable and runs it with sudo, passing $USER and the three arguments;
                        // each output line, error or not, is appended to OutputText through the
                        // dispatcher.
                        var result = await Helpers.RunWsl(
                            $"curl {ScriptUrl} > ./{ScriptFileName}" +
                            $"&& chmod +x ./{ScriptFileName} &&" +
                            $" sudo ./{ScriptFileName} $USER {scriptParams}",
                            AppDomain.CurrentDomain.BaseDirectory,
                            (text, isError) =>
                            {
                                dispatcher.Invoke(() =>
                                {
                                    OutputText += Environment.NewLine + " " + text;
                                });
                            });

                        if (!result)
                        {
                            LogError(OutputText);
                            break;
                        }
                        
                        // Success is confirmed only if the monitoring query returns data whose
                        // AgentVersion matches the expected cloud version, ignoring case; both no
                        // data and another version show the error view with the collected output.
                        var deviceInfo = await new GetMonitoringJsonOperation().InvokeAsync();
                        if (deviceInfo == null)
                        {
                            LogError("Ошибка установки VMS" + Environment.NewLine + " " + OutputText);
                        }
                        else if (deviceInfo.AgentVersion.Equals(_cloudAppInfo.Version,
                            StringComparison.OrdinalIgnoreCase))
                        {
                            // The completion screen receives the state this run was created with.
                            _router.Navigate.Execute(new InstalledViewModel(_router, _vmsState));
                        }
                        else
                        {
                            LogError("Ошибка установки VMS" + Environment.NewLine + " " + OutputText);
                        }
                    }
                    catch (Exception e)
                    {
                        this.LogError(e.ToString());
                    }

                    break;
                }
            }
        }

        private void LogError(string error)
        {
            // Navigating away ends the flow; the error view gets the router, message, current
            // step, state and app info, so the failing step and its context travel with the
            // message.
            _router.Navigate.Execute(new ErrorViewModel(_router, error, _currentStep, _vmsState, _cloudAppInfo));
        }

        private async Task NextStepAsync()
        {
            // Relies on Step values being declared in execution order; SetupVMS never calls this,
            // so the step does not advance past it.
            _currentStep++;
            SetProgress();
            // Recursion keeps all remaining steps inside the same awaited task that InstallCommand
            // started.
            await InstallAsync();
        }

        private void SetProgress()
        {
            // Example for InstallUbuntu: Step3Run is true and the others false, the scroll viewer
            // is collapsed, Step1Value is 100, Step2Value is 1, and Step3Value and Step4Value are
            // 0.
            Step1Run = _currentStep == Step.TurnOnWSLComponent;
            Step3Run = _currentStep == Step.InstallUbuntu;
            Step4Run = _currentStep == Step.SetupVMS;
            ScrollViewerVisibility = Step4Run ? Visibility.Visible : Visibility.Collapsed;

            Step1Value = _currentStep > Step.TurnOnWSLComponent ? 100 : 0;
            // Step2Value is set here only once past the download, so while downloading it keeps
            // the value the progress callback wrote.
            if (_currentStep > Step.DownloadUbuntu) Step2Value = 1;
            Step3Value = _currentStep > Step.InstallUbuntu ? 100 : 0;
            Step4Value = _currentStep > Step.SetupVMS ? 100 : 0;
        }
    }

}
