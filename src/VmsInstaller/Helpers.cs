/*
 * Wraps the installer's outside work: starting bash, powershell and a given executable and
 * awaiting their exit through ActionExtensions.FromEvent, plus downloading files, fetching release
 * info, checking the Windows release, and launching a restart, Explorer and URIs. The process
 * runners return null or false when the process cannot start, and otherwise report the exit code
 * with 0 counted as success. No state is shared between methods; each call creates its own process
 * or HttpClient.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace VmsInstaller
{
	internal static class Helpers
    {
        /// <summary>
        /// Streams each non-empty line to action as it arrives, with the flag true for stderr and
        /// false for stdout, and returns true only when bash exits with code 0; a failed start also
        /// gives false.
        /// </summary>
        internal static async Task<bool> RunWsl(string command, string workingDir, Action<string, bool> action)
        {
            Process process;
            try
            {
                process = Process.Start(new ProcessStartInfo
                {
                    FileName = "bash",
                    Arguments = "-c \"" + command + "\"",
                    WorkingDirectory = workingDir,
                    CreateNoWindow = true,
                    StandardOutputEncoding = Encoding.UTF8,
                    StandardErrorEncoding = Encoding.UTF8,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                });
            }
            catch
            {
                process = null;
            }

            if (process == null)
                return false;

            process.OutputDataReceived += (sender, args) =>
            {
                if (!string.IsNullOrEmpty(args.Data))
                    action(args.Data, false);
            };
            process.ErrorDataReceived +=  (sender, args) => 
            {
                if (!string.IsNullOrEmpty(args.Data))
                    action(args.Data, true);
            };

            // Asynchronous reads begin only after the handlers are attached; without them the
            // redirected pipes are never drained and a chatty process can block on a full buffer.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            // Exited is hooked before EnableRaisingEvents is set, so the handler is in place when
            // raising starts; ExitCode is read only after this completes.
            await ActionExtensions.FromEvent(
                handler => { process.Exited += handler; process.EnableRaisingEvents = true; },
                handler => process.Exited -= handler,
                System.Threading.CancellationToken.None).ConfigureAwait(false);
            
            return process.ExitCode == 0;
        }

        /// <summary>
        /// Collects the whole stdout and stderr instead of streaming lines, returning null when
        /// bash cannot be started.
        /// </summary>
        internal static async Task<ProcessResult> RunWsl(string command, string workingDir)
        {
            Process process;
            try
            {
                process = Process.Start(new ProcessStartInfo
                {
                    FileName = "bash",
                    Arguments = "-c \"" + command + "\"",
                    WorkingDirectory = workingDir,
                    CreateNoWindow = true,
                    StandardOutputEncoding = Encoding.UTF8,
                    StandardErrorEncoding = Encoding.UTF8,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true
                });
            }
            catch
            {
                process = null;
            }

            if (process == null)
                return null;

            // Both reads start before waiting for exit so the pipes are drained concurrently;
            // waiting first could leave the child blocked writing to a full pipe and never
            // exiting.
            var errorTask = process.StandardError.ReadToEndAsync();
            var outputTask = process.StandardOutput.ReadToEndAsync();

            await ActionExtensions.FromEvent(
                handler => { process.Exited += handler; process.EnableRaisingEvents = true; },
                handler => process.Exited -= handler,
                System.Threading.CancellationToken.None).ConfigureAwait(false);

            // Example: exit code 2 yields IsOk false, ExitCode 2, and the full stderr and stdout
            // text.
            return new ProcessResult(process.ExitCode == 0, process.ExitCode,
                await errorTask.ConfigureAwait(false),
                await outputTask.ConfigureAwait(false));
        }

        /// <summary>
        /// Same pattern as the second RunWsl, but the command follows -c unquoted and output is
        /// decoded with code page 866 instead of UTF-8.
        /// </summary>
        internal static async Task<ProcessResult> RunPowershell(string command)
        {
            Process process;
            try
            {
                process = Process.Start(new ProcessStartInfo
                {
                    FileName = "powershell",
                    Arguments = "-c " + command,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    StandardOutputEncoding = Encoding.GetEncoding(866),
                    StandardErrorEncoding = Encoding.GetEncoding(866),
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false
                });
            }
            catch
            {
                process = null;
            }

            if (process == null)
                return null;

            var errorTask = process.StandardError.ReadToEndAsync();
            var outputTask = process.StandardOutput.ReadToEndAsync();

            await ActionExtensions.FromEvent(
                handler => { process.Exited += handler; process.EnableRaisingEvents = true; },
                handler => process.Exited -= handler,
                System.Threading.CancellationToken.None).ConfigureAwait(false);

            return new ProcessResult(process.ExitCode == 0, process.ExitCode,
                        await errorTask.ConfigureAwait(false),
                        await outputTask.ConfigureAwait(false));           
        }

        /// <summary>
        /// Starts the executable at ubuntuPath with no input and waits for it to exit, killing it
        /// early when one of its threads is found waiting on a user request after it writes output.
        /// </summary>
        internal static async Task RunUbuntu(string ubuntuPath)
        {
            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = ubuntuPath,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                }
            };

            // Each output line triggers a scan of the process threads; if one waits with
            // WaitReason UserRequest the process is killed, which raises Exited and ends the await
            // below.
            process.OutputDataReceived += (sender, args) =>
            {
                if (process.HasExited)
                    return;

                foreach (ProcessThread thread in process.Threads)
                {
                    if (thread.ThreadState == ThreadState.Wait && thread.WaitReason == ThreadWaitReason.UserRequest)
                    {
                        process.Kill();
                        return;
                    }
                }
            };

            process.Start();
            // Closing standard input right after start gives the child end of input, so a read
            // from stdin gets no data instead of waiting.
            process.StandardInput.Close();
            process.BeginOutputReadLine();
            // Stderr has no handler; reading it only keeps its pipe from filling.
            process.BeginErrorReadLine();

            await ActionExtensions.FromEvent(
                handler => { process.Exited += handler; process.EnableRaisingEvents = true; },
                handler => process.Exited -= handler,
                System.Threading.CancellationToken.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Only the headers are awaited before streaming, so the body is copied in 8 KB chunks
        /// rather than held in memory. action receives the fraction done when the length is sent;
        /// for example, 4096 of 16384 bytes reports 0.25.
        /// </summary>
        internal static async Task DownloadAsync(string url, string localPath, Action<double> action)
        {
            using (HttpClient client = new HttpClient())
            using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
            {
                // Throws on a non-success status before the FileStream is opened, so localPath is
                // neither created nor truncated in that case.
                response.EnsureSuccessStatusCode();
                // Null when the response has no Content-Length, and then action is never called.
                var fullSize = response.Content.Headers.ContentLength;
                using (var contentStream = await response.Content.ReadAsStreamAsync())
                using (Stream fileStream = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                {
                    var totalRead = 0L;
                    var buffer = new byte[8192];
                    var isMoreToRead = true;

                    do
                    {
                        var read = await contentStream.ReadAsync(buffer, 0, buffer.Length);
                        // A zero-byte read marks the end of the body; FileMode.Create has already
                        // overwritten any existing file.
                        if (read == 0)
                        {
                            isMoreToRead = false;
                        }
                        else
                        {
                            await fileStream.WriteAsync(buffer, 0, read);

                            totalRead += read;
                            if (fullSize.HasValue)
                                action(totalRead / (double)fullSize.Value);
                        }
                    }
                    while (isMoreToRead);
                }
            }
        }

        /// <summary>
        /// Returns the AppInfo deserialized from InstallingViewModel.VersionInfoUrl, or null on a
        /// non-success status or any exception, such as a network or JSON error.
        /// </summary>
        internal static async Task<AppInfo> GetCloudAppInfoAsync()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var result = await client.GetAsync(Installing.InstallingViewModel.VersionInfoUrl);
                    if (!result.IsSuccessStatusCode)
                    {
                        return null;
                    }
                    var content = await result.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<AppInfo>(content);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false only on major version 10 with a numeric ReleaseId of at least 1709; for
        /// example "1809" passes, while "1703", an empty or non-numeric value, or another major
        /// version returns true.
        /// </summary>
        internal static bool WindowsVersionCheckFailed()
        {
            if (Environment.OSVersion.Version.Major == 10)
            {
                var systemVersion = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId", "").ToString();
                if (!string.IsNullOrEmpty(systemVersion) && int.TryParse(systemVersion, out var systemVersionNumeric) && systemVersionNumeric >= 1709)
                {
                    return false;
                }
            }

            return true;
        }

        internal static void Exit()
        {
            // Ends the whole process at once with exit code 0, skipping the normal WPF shutdown
            // sequence.
            Environment.Exit(0);
        }

        internal static void Reboot()
        {
            // shutdown -f -r -t 5 forces running applications closed and restarts the machine
            // after 5 seconds; this call does not wait for it.
            Process.Start(new ProcessStartInfo{ UseShellExecute = true, FileName = "shutdown", WindowStyle = ProcessWindowStyle.Hidden, Arguments = "-f -r -t 5"});
        }

        internal static void SelectFileInFolder(string fileName)
        {
            // Explorer opens the containing folder with the file already selected; the path is
            // made full and quoted so spaces survive.
            Process.Start(new ProcessStartInfo
            {
                FileName = "explorer",
                Arguments = $"/e, /select, \"{Path.GetFullPath(fileName)}\""
            });
        }

        /// <summary>
        /// Opens the URI with its shell-associated handler; any launch failure is swallowed, so the
        /// caller gets no signal.
        /// </summary>
        internal static void Navigate(string uri)
        {
            try
            {
                Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
