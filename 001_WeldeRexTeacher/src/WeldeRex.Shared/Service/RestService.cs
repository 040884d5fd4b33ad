/*
 * Posts form or multipart bodies to {Server}/{module}/{action} and turns each reply into a
 * RequestResult holding a code and data. SendRequest and PostForm build the content. Post adds the
 * shared Token header, sends through one static HttpClient, and maps transport errors and timeouts
 * to Offline. Read parses the JSON reply and takes its code and data fields. Token is static state
 * that callers set and Init clears.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeldeRex.Shared.Model;
using Xamarin.Essentials;

namespace WeldeRex.Shared.Service
{
    /// <summary>
    /// Read casts the server's code field straight into this enum, so values other than these three
    /// can appear.
    /// </summary>
    public enum RequestResultCode
    {
        Offline = -1,
        Success = 0,
        Failed = 1
    }

    public class RequestResult
    {
        public RequestResult(RequestResultCode code, object data)
        {
            Code = code;
            Data = data;
        }

        public RequestResultCode Code { get; }
        public object Data { get; }
    }

    public static class RestService
    {
        private const string NoNetwork = "没有网络连接";
        /// <summary>
        /// One client serves all requests. A request that runs past 30 seconds is cancelled and is
        /// reported as Offline.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static string Server
        {
            get
            {
                var server = Environment.GetEnvironmentVariable("WELDEREX_SERVER");
                return string.IsNullOrEmpty(server) ? "http://127.0.0.1:5080" : server.TrimEnd('/');
            }
        }

        /// <summary>
        /// Post sends this as the X-Token header whenever it is non-empty.
        /// </summary>
        public static string Token { get; set; }

        public static void Init()
        {
            Token = null;
        }

        public static Task<RequestResult> SendRequest(Dictionary<string, string> parameters, string module, string action, bool checkNetwork = true)
        {
            // When checkNetwork is set and the device has no network access, an Offline result
            // comes back at once and no request is made. PostForm does no such check.
            if (checkNetwork && Connectivity.NetworkAccess == NetworkAccess.None)
                return Task.FromResult(new RequestResult(RequestResultCode.Offline, NoNetwork));
            // Null parameters send an empty form body.
            return Post(new FormUrlEncodedContent(parameters ?? new Dictionary<string, string>()), module, action);
        }

        public static Task<RequestResult> PostForm(List<HttpFormItem> items, string module, string action)
        {
            var content = new MultipartFormDataContent();
            foreach (var item in items)
            {
                // Items with a stream become file parts under their key and file name; other items
                // become text parts, with null values sent as empty strings.
                if (item.FileContent != null)
                    content.Add(new StreamContent(item.FileContent), item.Key, item.FileName);
                else
                    content.Add(new StringContent(item.Value ?? string.Empty), item.Key);
            }
            return Post(content, module, action);
        }

        private static async Task<RequestResult> Post(HttpContent content, string module, string action)
        {
            // Disposing the content also disposes the streams that PostForm wrapped, so file
            // streams opened by callers are closed once the send ends.
            using (content)
            using (var request = new HttpRequestMessage(HttpMethod.Post, $"{Server}/{module}/{action}") { Content = content })
            {
                if (!string.IsNullOrEmpty(Token))
                    request.Headers.Add("X-Token", Token);
                string text;
                int status;
                try
                {
                    // ConfigureAwait(false) means the continuation, and therefore the result, may
                    // run on a pool thread rather than the caller's context.
                    using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                    {
                        // A non-success HTTP status does not throw here; the body is still read
                        // and Read decides the outcome.
                        status = (int)response.StatusCode;
                        text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
                catch (HttpRequestException)
                {
                    return new RequestResult(RequestResultCode.Offline, NoNetwork);
                }
                catch (TaskCanceledException)
                {
                    // HttpClient's timeout surfaces as a cancellation, so it is reported as
                    // Offline too.
                    return new RequestResult(RequestResultCode.Offline, NoNetwork);
                }
                return Read(text, status);
            }
        }

        private static RequestResult Read(string text, int status)
        {
            JObject json;
            try
            {
                json = JObject.Parse(text);
            }
            catch (JsonException)
            {
                // A body that is not JSON gives Failed, with the HTTP status in the message.
                return new RequestResult(RequestResultCode.Failed, $"服务器错误({status})");
            }
            // A missing code field falls back to the HTTP status. For example, {"data":5} with
            // HTTP 200 gives code 200, which is not Success.
            var code = json.Value<int?>("code") ?? status;
            var data = json["data"];
            // A scalar data field is unwrapped to its plain value; objects and arrays stay as
            // JTokens.
            var value = data is JValue v ? v.Value : data;
            if (code == (int)RequestResultCode.Success)
                return new RequestResult(RequestResultCode.Success, value);
            var message = value?.ToString();
            // On failure the data text becomes the message: {"code":2,"data":"bad"} gives code 2
            // with "bad". Empty or absent data gives a message that carries the code.
            return new RequestResult((RequestResultCode)code, string.IsNullOrEmpty(message) ? $"请求失败({code})" : message);
        }
    }
}
