/*
 * Tests Helpers.DownloadAsync against three answers: a file from the fixture's dist folder, a
 * chunked body with no length from a local HttpListener, and a 404 for a missing file. Every local
 * file goes under the fixture's temporary Root, which the fixture deletes when the collection
 * ends. The 50000-byte bodies make the download span more than one progress report, which the
 * first test requires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace VmsInstaller.Tests
{
    [Collection(StandInCollection.Name)]
    public class DownloadTests
    {
        private readonly StandInFixture _standIn;

        public DownloadTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public async Task DownloadAsync_WritesTheWholeFileWithProgressEndingAtOne()
        {
            // The byte cast keeps i modulo 256, so for example i = 300 gives 44. The bytes repeat
            // 0 to 255, and a dropped or shifted chunk breaks the comparison.
            var content = Enumerable.Range(0, 50000).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(Path.Combine(_standIn.DistPath, "ubuntu.appx"), content);
            var localPath = Path.Combine(_standIn.Root, "downloaded.appx");
            var progress = new List<double>();

            await Helpers.DownloadAsync(_standIn.Url + "dist/ubuntu.appx", localPath, progress.Add);

            Assert.Equal(content, File.ReadAllBytes(localPath));
            // More than one report shows that progress came during the download, and the last
            // value must be exactly 1.0.
            Assert.True(progress.Count > 1);
            Assert.Equal(1.0, progress.Last());
        }

        [Fact]
        public async Task DownloadAsync_WritesAChunkedBodyThatHasNoLength()
        {
            var url = $"http://localhost:{StandInFixture.FreePort()}/";
            var content = Enumerable.Range(0, 50000).Select(i => (byte)i).ToArray();
            var localPath = Path.Combine(_standIn.Root, "chunked.appx");
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // The listener answers one request on its own task. SendChunked makes the response
                // carry no Content-Length. Awaiting serving after the download brings up any error
                // from that side.
                var serving = Task.Run(async () =>
                {
                    var response = (await listener.GetContextAsync()).Response;
                    response.SendChunked = true;
                    response.OutputStream.Write(content, 0, content.Length);
                    response.Close();
                });

                await Helpers.DownloadAsync(url, localPath, p => { });
                await serving;
            }

            Assert.Equal(content, File.ReadAllBytes(localPath));
        }

        [Fact]
        public async Task DownloadAsync_ThrowsOnAnErrorStatusAndLeavesTheFileAsItWas()
        {
            var localPath = Path.Combine(_standIn.Root, "kept.appx");
            // A file is written first so the test can tell whether a failing download replaced or
            // truncated it.
            File.WriteAllText(localPath, "earlier download");

            // missing.appx is not in the dist folder, so the server answers 404 and DownloadAsync
            // must throw HttpRequestException.
            await Assert.ThrowsAsync<HttpRequestException>(() =>
                Helpers.DownloadAsync(_standIn.Url + "dist/missing.appx", localPath, p => { }));

            Assert.Equal("earlier download", File.ReadAllText(localPath));
        }
    }
}
