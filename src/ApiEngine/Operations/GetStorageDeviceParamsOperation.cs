/*
 * Reads storage device parameters from the local API with the given credentials and returns the
 * storage path in Output of a successful ProcessResult; any exception, including one from a null
 * response, becomes a failed result carrying the exception message.
 */
using System;
using ApiEngine.SwaggerApi.Camera;
using VmsInstaller;

namespace ApiEngine.Operations
{
    internal sealed class GetStorageDeviceParamsOperation
    {
        public async System.Threading.Tasks.Task<ProcessResult> InvokeAsync(string user, string password)
        {
            try
            {
                CameraClientBase.DestroyCachedClient(GetMonitoringJsonOperation.BaseUrl);
                var client = new CameraClientBase(GetMonitoringJsonOperation.BaseUrl, new System.Net.NetworkCredential(user, password));

                var storageParams = await client.GetStorageDeviceParamsAsync().ConfigureAwait(false);
                return new ProcessResult(true) { Output = storageParams.Storage_path };
            }
            catch (System.Exception ex)
            {
                return new ProcessResult(ex.Message);
            }
        }
    }
}
