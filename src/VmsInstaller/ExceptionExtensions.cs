/*
 * Flattens an exception and its InnerException chain into one string, one message per line, each
 * optionally followed by its stack trace.
 */
using System;
using System.Text;

namespace VmsInstaller
{
    public static class ExceptionExtensions
    {
        public static string Flatten(this Exception ex, string message = "", bool includeStackTrace = false)
        {
            // A null exception returns the prefix message as is, with no newline added.
            if (ex == null)
                return message;
            
            var sb = new StringBuilder(message);

            do
            {
                sb.AppendLine(ex.Message);
                if (includeStackTrace)
                    sb.AppendLine(ex.StackTrace);

                ex = ex.InnerException;

            } while (ex != null);

            return sb.ToString();
        }
    }
}
