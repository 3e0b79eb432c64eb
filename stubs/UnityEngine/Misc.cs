// Stand-in for the remaining Unity and third-party names the project calls: TextMeshPro (TMPro),
// UnityEngine.Assertions, UnityEngine.Networking.UnityWebRequest (handing on to System.Net.Http)
// and ProceduralToolkit, whose namespace CeramicMaterial imports without calling into it.
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace TMPro
{
    public class TextMeshPro : UnityEngine.MonoBehaviour
    {
        public string text { get; set; } = "";
        public UnityEngine.MeshFilter meshFilter => GetComponent<UnityEngine.MeshFilter>() ?? gameObject.AddComponent<UnityEngine.MeshFilter>();
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        /// <summary>
        /// A failed check throws a plain System.Exception in this stub, whereas Unity's Assert
        /// throws AssertionException.
        /// </summary>
        public static void IsTrue(bool condition, string message = null) { if (!condition) throw new Exception(message ?? "Assertion failed"); }
    }
}

namespace ProceduralToolkit
{
    /// <summary>Nothing of ProceduralToolkit is called; this only gives its namespace a member.</summary>
    internal static class Namespace { }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();
        private HttpResponseMessage _response;
        public string url { get; }
        public string method { get; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        private UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD");

        /// <summary>
        /// Calling this again on the same request sends it again in this stub, whereas Unity throws
        /// once a request has already been sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { webRequest = this, Task = Send() };

        private async Task Send()
        {
            try
            {
                _response = await Client.SendAsync(new HttpRequestMessage(new HttpMethod(method), url)).ConfigureAwait(false);
                responseCode = (long)_response.StatusCode;
                downloadHandler.data = await _response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (isHttpError) error = $"HTTP/1.1 {responseCode} {_response.ReasonPhrase}";
            }
            catch (Exception e) when (e is HttpRequestException || e is InvalidOperationException || e is TaskCanceledException)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }

        public string GetResponseHeader(string name)
        {
            if (_response == null) return null;
            if (_response.Headers.TryGetValues(name, out var v)) return v.FirstOrDefault();
            if (_response.Content.Headers.TryGetValues(name, out var c)) return c.FirstOrDefault();
            return null;
        }

        public void Dispose() => _response?.Dispose();
    }
}
