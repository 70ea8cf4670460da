/*
 * Outcome of a process or API call; the short constructors fix the exit code at 0 for success and
 * -1 for failure or an error message, and only Output can be set later.
 */
namespace VmsInstaller
{
    public class ProcessResult
    {
        public ProcessResult(bool isOk, int exitCode, string error, string output)
        {
            IsOk = isOk;
            ExitCode = exitCode;
            Error = error;
            Output = output;
        }

        public ProcessResult(bool isOk) : this(isOk, isOk ? 0 : -1, null, null)
        { }

        public ProcessResult(string error) : this(false, -1, error, null)
        { }

        public bool IsOk { get; }

        public int ExitCode { get; }

        public string Error { get; }

        public string Output { get; set; }
    }
}
