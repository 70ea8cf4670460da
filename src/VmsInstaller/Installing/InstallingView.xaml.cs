/*
 * Connects the installation progress screen to its view model. On each activation it binds the
 * install button to the install command and pushes view-model values one way into four progress
 * bars, two panels, the output text and the scroll viewer. It then starts the view model's
 * initialization. The bindings are added to the activation's disposable set, so they are removed
 * when the view deactivates and created again on the next activation. Because initialization runs
 * only after every binding exists, the values it sets reach the controls.
 */
using ReactiveUI;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using VmsInstaller.Installing;

namespace VmsInstaller.Installing
{
    /// <summary>
    /// Interaction logic for InstallingView.xaml
    /// </summary>
    public partial class InstallingView : ReactiveUserControl<InstallingViewModel>
    {
        public InstallingView()
        {
            // InitializeComponent has to run before the bindings, because they use the named
            // controls that InitializeComponent creates from the XAML.
            InitializeComponent();

            this.WhenActivated(disposables =>
            {
                // ViewModelのプロパティを設定
                // アクティブ化されたときViewのプロパティをViewModelを元に設定
                // そしてアクティブ化されている間、ViewModelでのプロパティの変更を継続的に表示に適用する
                // y = f(t)
                // v.xxx = f(vm.xxx)

                this.BindCommand(ViewModel,
                        vm => vm.InstallCommand,
                        v => v.InstallButton)
                        .DisposeWith(disposables);

                // IsIndeterminate makes a bar animate without showing a known amount; the bars for
                // steps 1, 3 and 4 switch to it while the matching StepNRun value is true.
                this.OneWayBind(ViewModel,
                    vm => vm.Step1Run,
                    v => v.ProgressBarStep1.IsIndeterminate)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                    vm => vm.Step3Run,
                    v => v.ProgressBarStep3.IsIndeterminate)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                    vm => vm.Step4Run,
                    v => v.ProgressBarStep4.IsIndeterminate)
                    .DisposeWith(disposables);

                // The Value bindings set how full each step bar is; step 2 has no Run binding, so
                // this code never switches its bar to indeterminate.
                this.OneWayBind(ViewModel,
                    vm => vm.Step1Value,
                    v => v.ProgressBarStep1.Value)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                    vm => vm.Step2Value,
                    v => v.ProgressBarStep2.Value)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                    vm => vm.Step3Value,
                    v => v.ProgressBarStep3.Value)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                    vm => vm.Step4Value,
                    v => v.ProgressBarStep4.Value)
                    .DisposeWith(disposables);

                // The same InstallingPanelVisibility controls all four bars and, further down,
                // InstallingPanel itself, so they show and hide together.
                this.OneWayBind(ViewModel,
                    vm => vm.InstallingPanelVisibility,
                    v => v.ProgressBarStep1.Visibility)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                    vm => vm.InstallingPanelVisibility,
                    v => v.ProgressBarStep2.Visibility)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                    vm => vm.InstallingPanelVisibility,
                    v => v.ProgressBarStep3.Visibility)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                    vm => vm.InstallingPanelVisibility,
                    v => v.ProgressBarStep4.Visibility)
                    .DisposeWith(disposables);

                // NoInstallingPanelVisibility is the counterpart; it controls the install button
                // here and NoInstallingPanel below.
                this.OneWayBind(ViewModel,
                    vm => vm.NoInstallingPanelVisibility,
                    v => v.InstallButton.Visibility)
                    .DisposeWith(disposables);


                this.OneWayBind(ViewModel,
                    vm => vm.OutputText,
                    v => v.OutputText.Text)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                    vm => vm.InstallingPanelVisibility,
                    v => v.InstallingPanel.Visibility)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel,
                    vm => vm.NoInstallingPanelVisibility,
                    v => v.NoInstallingPanel.Visibility)
                    .DisposeWith(disposables);

                // ScrollViewer has its own visibility source, separate from the two panel values.
                this.OneWayBind(ViewModel,
                    vm => vm.ScrollViewerVisibility,
                    v => v.ScrollViewer.Visibility)
                    .DisposeWith(disposables);

                // Viewが表示された後にViewModelの初期処理させる
                ViewModel.InitializeCommand.Invoke();
            });
        }
    }
}
