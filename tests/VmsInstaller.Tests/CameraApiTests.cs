/*
 * Runs the camera API operations against the server that StandInFixture starts for the collection,
 * so the expected values are that fixture's settings and login constants. The monitoring test
 * compares every field with the fixture's fixed device settings. The null test points the static
 * BaseUrl at an unused port and restores it afterwards. The storage tests give the right and a
 * wrong login, and check that a cleanup empties the storage folder, subfolders included.
 */
using System.IO;
using System.Threading.Tasks;
using ApiEngine.Operations;
using Xunit;

namespace VmsInstaller.Tests
{
    [Collection(StandInCollection.Name)]
    public class CameraApiTests
    {
        private readonly StandInFixture _standIn;

        public CameraApiTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public async Task GetMonitoringJson_ReturnsTheDeviceValues()
        {
            var info = await new GetMonitoringJsonOperation().InvokeAsync();

            Assert.Equal("v2.5.13-b117", info.AgentVersion);
            Assert.Equal("4.1", info.FirmwareVersion);
            Assert.Equal("SN42", info.SerialNumber);
            Assert.Equal("vms", info.Vendor);
            Assert.Equal("M1", info.Model);
            Assert.Equal("00:11:22:33:44:55", info.MacAddress);
        }

        [Fact]
        public async Task GetMonitoringJson_ReturnsNullWhenNothingListens()
        {
            // BaseUrl is static and the later tests of the collection read it, so the old value is
            // kept here and put back in finally even when the assertion fails.
            var baseUrl = GetMonitoringJsonOperation.BaseUrl;
            // FreePort gives a port that nothing listens on, so the request can't connect, and the
            // operation is expected to give null instead of throwing.
            GetMonitoringJsonOperation.BaseUrl = $"http://localhost:{StandInFixture.FreePort()}/api/v2";
            try
            {
                Assert.Null(await new GetMonitoringJsonOperation().InvokeAsync());
            }
            finally
            {
                GetMonitoringJsonOperation.BaseUrl = baseUrl;
            }
        }

        [Fact]
        public async Task GetStorageDeviceParams_GivesThePathOnlyToTheRightLogin()
        {
            var right = await new GetStorageDeviceParamsOperation().InvokeAsync(StandInFixture.User, StandInFixture.Password);
            // With the wrong password the server answers 401 Unauthorized, and the test expects
            // that status number in the operation's Error text.
            var wrong = await new GetStorageDeviceParamsOperation().InvokeAsync(StandInFixture.User, "wrong");

            Assert.True(right.IsOk);
            Assert.Equal(_standIn.StoragePath, right.Output);
            Assert.False(wrong.IsOk);
            Assert.Contains("401", wrong.Error);
        }

        [Fact]
        public async Task CardCleanup_DeletesTheStoredFiles()
        {
            // One file sits at the top of the storage folder and one in a channel subfolder, so an
            // empty folder afterwards shows that files in subfolders were removed too.
            Directory.CreateDirectory(Path.Combine(_standIn.StoragePath, "channel1"));
            File.WriteAllText(Path.Combine(_standIn.StoragePath, "a.mp4"), "video");
            File.WriteAllText(Path.Combine(_standIn.StoragePath, "channel1", "b.mp4"), "video");

            var result = await new CardCleanupOperation().InvokeAsync(StandInFixture.User, StandInFixture.Password);

            Assert.True(result.IsOk);
            Assert.Empty(Directory.GetFiles(_standIn.StoragePath, "*", SearchOption.AllDirectories));
        }
    }
}
