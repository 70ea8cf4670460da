/*
 * Runs shell commands through both forms of Helpers.RunWsl. The form with a line callback hands on
 * each line with a flag for stderr and returns whether the command succeeded. The form without one
 * returns both streams, the exit code and IsOk.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace VmsInstaller.Tests
{
    public class HelpersTests
    {
        private static readonly string WorkingDir = AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public async Task RunWsl_HandsOnEachLineWithItsStreamAndReportsTheExitCode()
        {
            var lines = new List<(string, bool)>();

            var ok = await Helpers.RunWsl("echo out; echo err >&2; sleep 0.3", WorkingDir, (text, isError) =>
            {
                // The lock keeps the List, which is not thread safe, consistent if stdout and
                // stderr lines arrive on different threads.
                lock (lines) lines.Add((text, isError));
            });
            var failed = await Helpers.RunWsl("sleep 0.3; exit 3", WorkingDir, (text, isError) => { });

            Assert.True(ok);
            Assert.Equal(2, lines.Count);
            Assert.Contains(("out", false), lines);
            Assert.Contains(("err", true), lines);
            Assert.False(failed);
        }

        [Fact]
        public async Task RunWsl_BuffersBothStreamsAndTheExitCode()
        {
            var ok = await Helpers.RunWsl("echo out; echo err >&2; sleep 0.3", WorkingDir);
            var failed = await Helpers.RunWsl("echo partial; sleep 0.3; exit 1", WorkingDir);

            Assert.True(ok.IsOk);
            // Output keeps the newline that echo writes after each line.
            Assert.Equal("out\n", ok.Output);
            Assert.Equal("err\n", ok.Error);
            Assert.False(failed.IsOk);
            // exit 1 makes the run fail with that code, and the output written before it is still
            // kept.
            Assert.Equal(1, failed.ExitCode);
            Assert.Equal("partial\n", failed.Output);
        }
    }
}
