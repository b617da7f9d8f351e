// Stand-in for the Unity engine's web requests (UnityEngine.Networking): real HTTP through
// System.Net.Http. The player loop waits for the answer, and an HTTP error is never thrown.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Each request gives up after thirty seconds in this stub, unlike Unity, whose timeout
        /// defaults to zero, meaning none.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        /// <summary>Nothing native is held here: each answer is read whole while it is sent.</summary>
        public void Dispose() { }

        /// <summary>
        /// Blocks until the whole answer is read, unlike Unity, which sends in the background and
        /// completes the operation later.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), url)
                {
                    Content = new ByteArrayContent(uploadHandler?.data ?? Array.Empty<byte>())
                };
                foreach (var header in headers)
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using HttpResponseMessage response = client.Send(request);
                byte[] body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (downloadHandler != null) downloadHandler.data = body;
            }
            catch (Exception e)
            {
                Debug.LogError(url + ": " + e.Message);
            }
            return new UnityWebRequestAsyncOperation(this);
        }
    }

    public class UnityWebRequestAsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        public UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
    }

    public abstract class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public abstract class DownloadHandler
    {
        public byte[] data { get; internal set; } = Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }
}
