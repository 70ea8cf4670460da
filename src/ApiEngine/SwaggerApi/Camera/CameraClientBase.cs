using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ApiEngine.SwaggerApi.Camera
{
    /// <summary>
    /// Client of the camera API. One HttpClient is kept for each base URL, with the credentials of
    /// the first client built for it, until DestroyCachedClient drops it. A status other than 2xx
    /// throws, with the status in the message.
    /// </summary>
    internal class CameraClientBase
    {
        private static readonly ConcurrentDictionary<string, HttpClient> CachedClients = new ConcurrentDictionary<string, HttpClient>();

        private readonly string _baseUrl;

        private readonly HttpClient _httpClient;

        public CameraClientBase(string baseUrl, NetworkCredential credentials)
        {
            _baseUrl = baseUrl.TrimEnd('/');
            _httpClient = CachedClients.GetOrAdd(baseUrl, _ => new HttpClient(new HttpClientHandler { Credentials = credentials }));
        }

        public static void DestroyCachedClient(string baseUrl)
        {
            if (CachedClients.TryRemove(baseUrl, out var client))
                client.Dispose();
        }

        /// <summary>
        /// Получить данные мониторинга устройства
        /// </summary>
        public Task<MonitoringJsonDto> GetMonitoringJsonAsync()
        {
            return SendAsync<MonitoringJsonDto>(HttpMethod.Get, "/monitoring/json");
        }

        /// <summary>
        /// Получить параметры устройства хранения
        /// </summary>
        public Task<StorageDeviceParamsDto> GetStorageDeviceParamsAsync()
        {
            return SendAsync<StorageDeviceParamsDto>(HttpMethod.Get, "/storage/device/params");
        }

        /// <summary>
        /// Очистить карту памяти: все записи, или записанные с from по to; channel ограничивает
        /// очистку одним каналом. Пустые значения не передаются.
        /// </summary>
        public Task<CleanupResultDto> DoCardCleanupAsync(bool full, string channel = null, System.DateTimeOffset? from = null, System.DateTimeOffset? to = null)
        {
            var query = new Dictionary<string, string>
            {
                ["full"] = full ? "true" : "false",
                ["channel"] = channel,
                ["from"] = from?.ToString("o"),
                ["to"] = to?.ToString("o"),
            };
            var queryString = string.Join("&", query.Where(p => p.Value != null)
                .Select(p => p.Key + "=" + System.Uri.EscapeDataString(p.Value)));

            return SendAsync<CleanupResultDto>(HttpMethod.Post, "/storage/card/cleanup?" + queryString);
        }

        private async Task<T> SendAsync<T>(HttpMethod method, string path)
        {
            using (var request = new HttpRequestMessage(method, _baseUrl + path))
            using (var response = await _httpClient.SendAsync(request).ConfigureAwait(false))
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"The HTTP status code of the response was not expected ({(int)response.StatusCode} {response.StatusCode}).");
                }

                return JsonConvert.DeserializeObject<T>(content);
            }
        }
    }
}
