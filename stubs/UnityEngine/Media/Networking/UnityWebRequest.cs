// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine): real HTTP GET through .NET's
// HttpClient (file:// reads the file), sent synchronously, with Unity's error texts.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();
        private bool _sent;

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }

        /// <summary>The HTTP status, or 0 when no response came (or the body came from the cache).</summary>
        public long responseCode { get; private set; }

        public string error { get; private set; }

        /// <summary>True when the request could not be made or its data could not be used.</summary>
        public bool isNetworkError { get; private set; }

        public bool isHttpError { get { return !isNetworkError && responseCode >= 400; } }

        /// <summary>Sends the request and waits for the answer; the operation is done on return.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            }
            _sent = true;
            byte[] body = downloadHandler == null ? null : downloadHandler.FromCache(url);
            bool fromCache = body != null;
            if (!fromCache)
            {
                body = Download();
            }
            if (!isNetworkError && !isHttpError && downloadHandler != null)
            {
                string failure = downloadHandler.Receive(url, body, fromCache);
                if (failure != null)
                {
                    Fail(failure);
                }
            }
            isDone = true;
            var operation = new UnityWebRequestAsyncOperation(this);
            operation.Finish();
            return operation;
        }

        private byte[] Download()
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return Fail("Malformed URL");
            }
            if (uri.IsFile)
            {
                return File.Exists(uri.LocalPath)
                    ? File.ReadAllBytes(uri.LocalPath)
                    : Fail("Cannot connect to destination host");
            }
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                return Fail("Unsupported Protocol");
            }
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
                using (HttpResponseMessage response = Client.Send(request))
                using (var body = new MemoryStream())
                {
                    response.Content.ReadAsStream().CopyTo(body);
                    responseCode = (long)response.StatusCode;
                    if (responseCode >= 400)
                    {
                        error = "HTTP/" + response.Version + " " + responseCode + " " + response.ReasonPhrase;
                    }
                    return body.ToArray();
                }
            }
            catch (HttpRequestException e)
            {
                return Fail(e.HttpRequestError == HttpRequestError.NameResolutionError
                    ? "Cannot resolve destination host"
                    : "Cannot connect to destination host");
            }
            catch (TaskCanceledException)
            {
                return Fail("Request timeout");
            }
        }

        private byte[] Fail(string message)
        {
            isNetworkError = true;
            error = message;
            return null;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The operation of a sent request; done when the request has finished.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public UnityWebRequest webRequest { get; private set; }
    }

    /// <summary>What a request does with the body it receives.</summary>
    public class DownloadHandler
    {
        /// <summary>A body kept from an earlier request, to use instead of a download; null if none.</summary>
        internal virtual byte[] FromCache(string url)
        {
            return null;
        }

        /// <summary>Takes the whole body; returns an error text when it cannot be used.</summary>
        internal virtual string Receive(string url, byte[] body, bool fromCache)
        {
            return null;
        }
    }
}
