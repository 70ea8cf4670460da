/*
 * Runs a card cleanup on the local API with the given credentials and reports the outcome as a
 * ProcessResult: success gives IsOk true and exit code 0, and any exception becomes IsOk false,
 * exit code -1, with its message.
 */
using System;
using ApiEngine.SwaggerApi.Camera;
using VmsInstaller;

namespace ApiEngine.Operations
{
    internal sealed class CardCleanupOperation
    {
        public async System.Threading.Tasks.Task<ProcessResult> InvokeAsync(string user, string password)
        {
            try
            {
                CameraClientBase.DestroyCachedClient(GetMonitoringJsonOperation.BaseUrl);
                var client = new CameraClientBase(GetMonitoringJsonOperation.BaseUrl, new System.Net.NetworkCredential(user, password));

                await client.DoCardCleanupAsync(true, null, null, null).ConfigureAwait(false);
                return new ProcessResult(true);
            }
            catch (System.Exception ex)
            {
                return new ProcessResult(ex.Message);
            }
        }
    }
}
