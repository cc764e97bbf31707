// Stand-in for UnityEngine.Networking and WWWForm: real HTTP with HttpClient. Post takes the form's
// fields when it is called, as Unity does; isNetworkError means no answer came, isHttpError a
// status of 400 or more.
// The frame loop waits for requests in flight, so each answer arrives in the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        internal byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))));
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler { internal byte[] data; }
    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        internal byte[] data = new byte[0];
        public string text => Encoding.UTF8.GetString(data);
    }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;
        public override bool isDone => task.IsCompleted;
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Requests give up after ten seconds in this stub; in Unity a new request's timeout is 0,
        /// which sets no limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        static readonly List<Task> pending = new List<Task>();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        bool isForm;

        public string url;
        public string method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        long responseCode;
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        /// <summary>
        /// The method stays null here, so SendWebRequest throws when it builds the message; Unity
        /// starts a request made this way as a GET.
        /// </summary>
        public UnityWebRequest() { }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest(uri, "POST") { isForm = true, uploadHandler = new UploadHandlerRaw(form.data), downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, "PUT") { uploadHandler = new UploadHandlerRaw(bodyData), downloadHandler = new DownloadHandlerBuffer() };

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var message = new HttpRequestMessage(new HttpMethod(method), url);
            byte[] body = uploadHandler?.data;
            if (body != null)
            {
                message.Content = new ByteArrayContent(body);
                message.Content.Headers.ContentType = new MediaTypeHeaderValue(isForm ? "application/x-www-form-urlencoded" : "application/octet-stream");
            }
            foreach (var h in headers)
            {
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (message.Content != null) message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                }
                else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            var op = new UnityWebRequestAsyncOperation { task = Run(message) };
            lock (pending) pending.Add(op.task);
            return op;
        }

        async Task Run(HttpRequestMessage message)
        {
            try
            {
                using var response = await client.SendAsync(message);
                responseCode = (long)response.StatusCode;
                var data = await response.Content.ReadAsByteArrayAsync();
                if (downloadHandler != null) downloadHandler.data = data;
                if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = "Cannot connect to destination host";
                Debug.Log("request failed: " + e.Message);
            }
        }

        /// <summary>Blocks until the requests in flight are answered (or time out).</summary>
        internal static void WaitForPending()
        {
            Task[] tasks;
            lock (pending) { tasks = pending.ToArray(); pending.Clear(); }
            if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(15));
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, where it frees the request and its
        /// handlers.
        /// </summary>
        public void Dispose() { }
    }
}
