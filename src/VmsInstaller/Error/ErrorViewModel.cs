/*
 * Writes the error text to a log file as soon as it is constructed, then offers retry, exit and
 * show-file commands. Retry rebuilds the installing page at the failed step with the VMS state and
 * app info it was given.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using ReactiveUI;
using Splat;
using VmsInstaller.Installing;

namespace VmsInstaller.Error
{
    public class ErrorViewModel : ReactiveObject, IRoutableViewModel
    {
        public string FileName { get; }
        public string UrlPathSegment => "error";

        public IScreen HostScreen { get; }
        public Visibility RetryButtonVisibility { get; }
        
        public ErrorViewModel(RoutingState router, string error,  
            Step currentStep = Step.None,
            VmsState vmsState = VmsState.Exists,
            AppInfo cloudAppInfo = null, IScreen screen = null)
        {
            var nowDateTime = DateTime.Now;
            // Name parts are not zero-padded. The relative path places the file in the current
            // directory, and two errors in the same second overwrite one file.
            var fileName = $"log-{nowDateTime.Year}-{nowDateTime.Month}-{nowDateTime.Day}-{nowDateTime.Hour}-{nowDateTime.Minute}-{nowDateTime.Second}.txt";
            File.WriteAllText(fileName, error);
            FileName = fileName;

            // Callers that pass no step get no retry button.
            RetryButtonVisibility = currentStep == Step.DownloadUbuntu || currentStep == Step.SetupVMS
                ? Visibility.Visible
                : Visibility.Collapsed;
            
            HostScreen = screen ?? Locator.Current.GetService<IScreen>();
            RetryCommand = ReactiveCommand.Create(() =>
            {
                router.Navigate.Execute(new InstallingViewModel(router, vmsState, cloudAppInfo, currentStep));
            });
            
            ExitCommand = ReactiveCommand.Create(Helpers.Exit);
            
            SelectFileCommand = ReactiveCommand.Create(() => Helpers.SelectFileInFolder(fileName));
        }

        public ICommand RetryCommand { get; }
        public ICommand ExitCommand { get; }
        public ICommand SelectFileCommand { get; }
    }
}
