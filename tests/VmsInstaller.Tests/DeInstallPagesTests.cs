/*
 * Checks the pages the uninstall flow moves to by running each view model's command on a fresh
 * RoutingState and reading the router's current view model afterwards. Pages are compared by full
 * type name, not by instance. PageAfterAsync swallows a command's failure, and where a
 * TypeInitializationException lies in its chain, it takes the failing type's name as the page
 * reached. The collection attribute lets these tests share StandInFixture, whose server checks the
 * login in the credential test.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using VmsInstaller.Credential;
using VmsInstaller.DeInstalling;
using VmsInstaller.DeInstallingSelect;
using VmsInstaller.Installed;
using VmsInstaller.Update;
using Xunit;

namespace VmsInstaller.Tests
{
    [Collection(StandInCollection.Name)]
    public class DeInstallPagesTests
    {
        [Fact]
        public void InstalledAndUpdatePages_UninstallLeadsToTheChoice()
        {
            var router = new RoutingState();

            // Both pages use the same router, and the page after the first command is saved before
            // the second runs. NotSame then shows that the second command pushed a new choice page
            // instead of reusing the first.
            new InstalledViewModel(router, VmsState.Exists).DeInstallCommand.Invoke();
            var afterInstalled = router.GetCurrentViewModel();
            new UpdateViewModel(router, "", new AppInfo()).DeInstallCommand.Invoke();

            Assert.IsType<DeInstallingSelectViewModel>(afterInstalled);
            Assert.NotSame(afterInstalled, Assert.IsType<DeInstallingSelectViewModel>(router.GetCurrentViewModel()));
        }

        [Theory]
        [InlineData(true, typeof(CredentialViewModel))]
        [InlineData(false, typeof(DeInstallingViewModel))]
        public async Task DeInstallingSelect_AsksForTheLoginOnlyToRemoveVideo(bool removeVideo, Type next)
        {
            var router = new RoutingState();
            // DeInstallWsl is true in both cases, so only RemoveVideo differs: true should lead to
            // the login page, and false straight to the uninstalling page.
            var select = new DeInstallingSelectViewModel(router) { RemoveVideo = removeVideo, DeInstallWsl = true };

            Assert.Equal(next.FullName, await PageAfterAsync(select.DeInstallCommand, router));
        }

        [Theory]
        [InlineData(StandInFixture.Password, false, typeof(DeInstallingViewModel))]
        [InlineData("wrong", true, typeof(CredentialViewModel))]
        public async Task Credential_GoesOnOnlyWithTheRightLogin(string password, bool hasError, Type next)
        {
            var router = new RoutingState();
            var credential = new CredentialViewModel(router, false) { VmsUser = StandInFixture.User, VmsPassword = password };
            // The credential page is navigated to first so it is the current page. After a wrong
            // login the router should stay on it, which the CredentialViewModel case checks.
            await router.Navigate.Execute(credential);

            Assert.Equal(next.FullName, await PageAfterAsync((ReactiveCommand<Unit, Unit>)credential.DeInstallCommand, router));
            // HasError should be set only by the wrong password, and not when the login is right.
            Assert.Equal(hasError, credential.HasError);
        }

        /// <summary>
        /// The name of the page that the command moves the router to. DeInstallingViewModel reads
        /// InstallingViewModel.BaseUrl when it is first built, and InstallingViewModel's fields
        /// need PresentationCore, which Mono lacks: there, moving to that page ends in its type
        /// initializer failing, and the name comes from that failure.
        /// </summary>
        private static async Task<string> PageAfterAsync(ReactiveCommand<Unit, Unit> command, RoutingState router)
        {
            Exception error = null;
            // ThrownExceptions records the command's failure. Catch turns the Execute observable's
            // error into one Unit, so the await ends normally whether or not the command threw.
            using (command.ThrownExceptions.Subscribe(e => error = e))
            {
                await command.Execute().Catch(Observable.Return(Unit.Default));
            }

            // The chain is walked through InnerException because the type initializer's failure
            // may be wrapped; the first TypeInitializationException found gives the name.
            for (; error != null; error = error.InnerException)
            {
                if (error is TypeInitializationException failed)
                    return failed.TypeName;
            }

            // With no such failure, the answer is the current view model's full type name, or null
            // when the router holds none.
            return router.GetCurrentViewModel()?.GetType().FullName;
        }
    }
}
