/*
 * Fetches monitoring data from the local API with empty credentials and returns it deserialized,
 * or null when the call throws or returns nothing; its BaseUrl is also used by the other
 * operations.
 */
using System;
using System.Configuration;
using ApiEngine.SwaggerApi.Camera;
using VmsInstaller;

namespace ApiEngine.Operations
{
    internal sealed class GetMonitoringJsonOperation
    {
        /// <summary>
        /// Appended with no separator, so the LocalVmsUrl setting must carry its own trailing
        /// slash.
        /// </summary>
        public static string BaseUrl = ConfigurationManager.AppSettings["LocalVmsUrl"] + "api/v2";

        public async System.Threading.Tasks.Task<DeviceMonitoringInfo> InvokeAsync()
        {
            try
            {
                CameraClientBase.DestroyCachedClient(BaseUrl);
                var client = new CameraClientBase(BaseUrl, new System.Net.NetworkCredential());
                
                var result = await client.GetMonitoringJsonAsync().ConfigureAwait(false);
                return result?.Deserialize();
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
