// Stands in for the local VMS agent's camera API and for the distribution server, which can't be
// had here. Under /api/v2: monitoring/json (no login), storage/device/params and
// storage/card/cleanup (HTTP Basic login); under /dist: the files of its dist folder.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace VmsServer
{
    public sealed class StandInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly NameValueCollection _settings;

        public StandInServer(NameValueCollection settings)
        {
            _settings = settings;
            _listener.Prefixes.Add(settings["Prefix"]);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                // Each request on its own task, so one whose connection is gone (Mono's listener
                // hands on a POST without a length after it has answered 411) stalls no other.
                _ = Task.Run(() => HandleSafely(context));
            }
        }

        private void HandleSafely(HttpListenerContext context)
        {
            try
            {
                Handle(context.Request, context.Response);
            }
            catch (Exception e)
            {
                Answer(context.Response, HttpStatusCode.InternalServerError, Encoding.UTF8.GetBytes(e.Message));
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath;
            if (request.HttpMethod == "GET" && path.StartsWith("/dist/"))
            {
                var file = Path.Combine(FullPath("DistPath"), Path.GetFileName(path));
                if (File.Exists(file))
                    Answer(response, HttpStatusCode.OK, File.ReadAllBytes(file));
                else
                    Answer(response, HttpStatusCode.NotFound, new byte[0]);
            }
            else if (request.HttpMethod == "GET" && path == "/api/v2/monitoring/json")
            {
                AnswerJson(response, new Dictionary<string, string>
                {
                    ["agent_version"] = _settings["AgentVersion"],
                    ["firmware_version"] = _settings["FirmwareVersion"],
                    ["serial_number"] = _settings["SerialNumber"],
                    ["vendor"] = _settings["Vendor"],
                    ["model"] = _settings["Model"],
                    ["mac_address"] = _settings["MacAddress"],
                });
            }
            else if (path == "/api/v2/storage/device/params" || path == "/api/v2/storage/card/cleanup")
            {
                if (!IsLoggedIn(request))
                {
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"VMS\"");
                    Answer(response, HttpStatusCode.Unauthorized, new byte[0]);
                }
                else if (request.HttpMethod == "GET" && path.EndsWith("/params"))
                    AnswerJson(response, new Dictionary<string, string> { ["storage_path"] = FullPath("StoragePath") });
                else if (request.HttpMethod == "POST" && path.EndsWith("/cleanup"))
                    AnswerJson(response, CleanUp(request.QueryString));
                else
                    Answer(response, HttpStatusCode.MethodNotAllowed, new byte[0]);
            }
            else
            {
                Answer(response, HttpStatusCode.NotFound, new byte[0]);
            }
        }

        private bool IsLoggedIn(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic "))
                return false;

            var login = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring("Basic ".Length)));
            return login == _settings["User"] + ":" + _settings["Password"];
        }

        /// <summary>
        /// Deletes the files of the storage folder (of its channel subfolder when one is given):
        /// all of them when full is true, else those last written from "from" to "to".
        /// </summary>
        private Dictionary<string, long> CleanUp(NameValueCollection query)
        {
            var folder = Path.Combine(FullPath("StoragePath"), query["channel"] ?? "");
            var from = query["from"] == null ? DateTimeOffset.MinValue : DateTimeOffset.Parse(query["from"]);
            var to = query["to"] == null ? DateTimeOffset.MaxValue : DateTimeOffset.Parse(query["to"]);
            var files = Directory.Exists(folder)
                ? new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories)
                    .Where(f => query["full"] == "true" || (f.LastWriteTimeUtc >= from && f.LastWriteTimeUtc <= to)).ToList()
                : new List<FileInfo>();

            var bytesFreed = files.Sum(f => f.Length);
            files.ForEach(f => f.Delete());
            return new Dictionary<string, long> { ["bytes_freed"] = bytesFreed, ["files_deleted"] = files.Count };
        }

        private string FullPath(string setting)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _settings[setting]);
        }

        private static void AnswerJson(HttpListenerResponse response, object value)
        {
            response.ContentType = "application/json";
            Answer(response, HttpStatusCode.OK, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));
        }

        private static void Answer(HttpListenerResponse response, HttpStatusCode status, byte[] body)
        {
            response.StatusCode = (int)status;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
