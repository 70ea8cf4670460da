/*
 * Checks VmsVersionHelpers' version comparison and dpkg-line parsing with xUnit theories.
 */
using Xunit;

namespace VmsInstaller.Tests
{
    public class VmsVersionHelpersTests
    {
        /// <summary>
        /// Expected: a higher build number alone means newer, matching numbers with extra letters
        /// do not, and 'unknown' or an unprefixed cloud value gives false.
        /// </summary>
        [Theory]
        [InlineData("v2.5.13-b117", "v2.5.13rc-4-b118", true)]
        [InlineData("v2.5.13-b117", "v2.5.13dev-b117", false)]
        [InlineData("v2.5.13-b117", "2.6.0", false)]
        [InlineData("unknown", "v2.6.0-b1", false)]
        public void IsNewVmsExists_ComparesNumbersOnly(string installed, string cloud, bool expected)
        {
            Assert.Equal(expected, VmsVersionHelpers.IsNewVmsExists(installed, cloud));
        }

        /// <summary>
        /// Status ii yields the version with a v prefix added; status rc yields null.
        /// </summary>
        [Theory]
        [InlineData("ii  agent-green  2.5.13-b117  amd64  VMS agent", "v2.5.13-b117")]
        [InlineData("rc  agent-green  2.5.13-b117  amd64  VMS agent", null)]
        public void GetVmsVersionFromDpkgFormat_ReadsInstalledPackagesOnly(string line, string expected)
        {
            Assert.Equal(expected, VmsVersionHelpers.GetVmsVersionFromDpkgFormat(line));
        }
    }
}
