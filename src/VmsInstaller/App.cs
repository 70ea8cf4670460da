/*
 * Registers at application startup which view ReactiveUI should create for each installer view
 * model, so navigating to a view model shows its matching page.
 */
using Splat;
using VmsInstaller.Credential;
using VmsInstaller.Error;
using VmsInstaller.Installed;
using VmsInstaller.Installing;
using VmsInstaller.Reboot;
using VmsInstaller.Unsupported;
using VmsInstaller.Update;
using VmsInstaller.DeInstallingSelect;
using VmsInstaller.DeInstalling;
using VmsInstaller.DeInstalled;

namespace VmsInstaller
{
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Registrations run before base.OnStartup raises the Startup event, so any startup code
        /// that navigates can already resolve the views.
        /// </summary>
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            RegisterNavigations();
            base.OnStartup(e);
        }

        /// <summary>
        /// Each Register call stores a factory keyed by IViewFor of the view model type, so every
        /// lookup builds a new view instance rather than reusing one; a new view model needs a line
        /// here or its view will not be found through these registrations.
        /// </summary>
        private void RegisterNavigations()
        {
            Locator.CurrentMutable.Register(() => new UnsupportedView(), typeof(ReactiveUI.IViewFor<UnsupportedViewModel>));
            Locator.CurrentMutable.Register(() => new InstallingView(), typeof(ReactiveUI.IViewFor<InstallingViewModel>));
            Locator.CurrentMutable.Register(() => new RebootView(), typeof(ReactiveUI.IViewFor<RebootViewModel>));
            Locator.CurrentMutable.Register(() => new ErrorView(), typeof(ReactiveUI.IViewFor<ErrorViewModel>));
            Locator.CurrentMutable.Register(() => new InstalledView(), typeof(ReactiveUI.IViewFor<InstalledViewModel>));
            Locator.CurrentMutable.Register(() => new UpdateView(), typeof(ReactiveUI.IViewFor<UpdateViewModel>));
            Locator.CurrentMutable.Register(() => new DeInstallingView(), typeof(ReactiveUI.IViewFor<DeInstallingViewModel>));
            Locator.CurrentMutable.Register(() => new DeInstallingSelectView(), typeof(ReactiveUI.IViewFor<DeInstallingSelectViewModel>));
            Locator.CurrentMutable.Register(() => new CredentialView(), typeof(ReactiveUI.IViewFor<CredentialViewModel>));
            Locator.CurrentMutable.Register(() => new DeInstalledView(), typeof(ReactiveUI.IViewFor<DeInstalledViewModel>));
        }
    }
}
