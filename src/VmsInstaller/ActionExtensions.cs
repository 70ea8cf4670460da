/*
 * Turns one raise of an EventHandler event into an awaitable task; Helpers uses it to wait for a
 * process to exit.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VmsInstaller
{
    public class ActionExtensions
    {
        public static async Task<EventArgs> FromEvent(
            Action<EventHandler> registerEvent,
            Action<EventHandler> unregisterEvent, 
            CancellationToken token)
        {
            var tcs = new TaskCompletionSource<EventArgs>();
            EventHandler handler = (sender, args) => tcs.TrySetResult(args);

            registerEvent(handler);
            try
            {
                // TrySetResult and TrySetCanceled let only the first event or cancellation win;
                // the finally unregisters the handler whether the await completes, is cancelled or
                // throws.
                using (token.Register(() => tcs.TrySetCanceled()))
                {
                    return await tcs.Task.ConfigureAwait(false);
                }
            }
            finally
            {
                unregisterEvent(handler);
            }
        }
    }
}
