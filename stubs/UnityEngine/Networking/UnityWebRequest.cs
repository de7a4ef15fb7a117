// Stand-in for UnityEngine.Networking.UnityWebRequest (the Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// An HTTP request made for real over System.Net.Http.HttpClient (and file:// URLs or absolute
    /// paths read from disk). SendWebRequest starts the transfer on another thread; the request is
    /// seen done by the engine's frame loop on a later frame, and only then do isDone, error,
    /// result, responseCode and the response headers change (downloadProgress and downloadedBytes
    /// move while it runs). A connection failure gives isNetworkError with Unity's error text
    /// ("Cannot connect to destination host", "Cannot resolve destination host", "Request timeout",
    /// "Request aborted"...); a 4xx/5xx reply gives isHttpError, its responseCode, an error such as
    /// "HTTP/1.1 404 Not Found", and the body still in the download handler. Cookies are kept
    /// between requests, as the platforms' stacks do.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbCREATE = "CREATE";
        public const string kHttpVerbDELETE = "DELETE";

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private const string DefaultUserAgent = "UnityPlayer/2019.4 (UnityWebRequest/1.0, libcurl/7.52.0-DEV)";
        private const int ChunkSize = 64 * 1024;

        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            AllowAutoRedirect = true,
            MaxAutomaticRedirections = 32,
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
            UseCookies = true,
            CookieContainer = new CookieContainer(),
            PooledConnectionLifetime = TimeSpan.FromMinutes(2),
            ConnectTimeout = TimeSpan.FromSeconds(30),
        })
        { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private string m_Url;
        private string m_Method = kHttpVerbGET;
        private DownloadHandler m_DownloadHandler;
        private UploadHandler m_UploadHandler;
        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private bool? continueSetting;

        // State seen by the game, changed on the main thread only.
        private bool sent;
        private bool finished;
        private bool disposed;
        private Result m_Result = Result.InProgress;
        private string m_Error;
        private long m_ResponseCode;
        private Dictionary<string, string> responseHeaders;

        // The transfer, on its own thread.
        private Task transfer;
        private CancellationTokenSource cancel;
        private volatile bool abortRequested;
        private long downloaded;
        private long expectedLength = -1;
        private volatile bool bodySent;
        private long uploadLength;
        private Outcome outcome;

        private sealed class Outcome
        {
            public Result Result;
            public string Error;
            public long Code;
            public Dictionary<string, string> Headers;
            public bool BodyComplete;
            public string ReasonLine;
        }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(Uri uri) { this.uri = uri; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(Uri uri, string method) { this.uri = uri; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            m_DownloadHandler = downloadHandler;
            m_UploadHandler = uploadHandler;
        }

        public UnityWebRequest(Uri uri, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(uri == null ? null : uri.OriginalString, method, downloadHandler, uploadHandler) { }

        // ---- the usual requests ----

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Get(Uri uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        /// <summary>A POST of the string, URL-encoded as Unity does, as application/x-www-form-urlencoded.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST);
            byte[] payload = null;
            if (!string.IsNullOrEmpty(postData))
                payload = Encoding.UTF8.GetBytes(WebEncoding.DataEncode(postData, Encoding.UTF8));
            request.uploadHandler = new UploadHandlerRaw(payload) { contentType = "application/x-www-form-urlencoded" };
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        /// <summary>A POST of the form's data, with the form's headers (its Content-Type).</summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST);
            byte[] payload = formData == null ? null : formData.data;
            if (payload != null && payload.Length == 0) payload = null;
            request.uploadHandler = new UploadHandlerRaw(payload);
            request.downloadHandler = new DownloadHandlerBuffer();
            if (formData != null)
                foreach (var header in formData.headers) request.SetRequestHeader(header.Key, header.Value);
            return request;
        }

        // ---- settings ----

        public string url
        {
            get { return m_Url; }
            set { CheckNotSent(); m_Url = value; }
        }

        public Uri uri
        {
            get { return ParseUrl(m_Url); }
            set { CheckNotSent(); m_Url = value == null ? null : (value.IsAbsoluteUri ? value.AbsoluteUri : value.OriginalString); }
        }

        public string method
        {
            get { return m_Method; }
            set
            {
                CheckNotSent();
                if (string.IsNullOrEmpty(value)) throw new ArgumentException("Cannot set a UnityWebRequest's method to an empty or null string");
                m_Method = value.ToUpperInvariant();
            }
        }

        public DownloadHandler downloadHandler
        {
            get { return m_DownloadHandler; }
            set { CheckNotSent(); m_DownloadHandler = value; }
        }

        public UploadHandler uploadHandler
        {
            get { return m_UploadHandler; }
            set { CheckNotSent(); m_UploadHandler = value; }
        }

        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        /// <summary>Seconds before the request fails with "Request timeout"; 0 for none.</summary>
        public int timeout { get; set; }

        public bool chunkedTransfer { get; set; }

        public bool useHttpContinue
        {
            get { return continueSetting ?? true; }
            set { CheckNotSent(); continueSetting = value; }
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
            CheckNotSent();
            requestHeaders[name] = value;
        }

        public string GetRequestHeader(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot get a Request Header with a null or empty name");
            return requestHeaders.TryGetValue(name, out var v) ? v : "";
        }

        private void CheckNotSent()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its properties cannot be modified");
        }

        // ---- state ----

        public bool isModifiable { get { return !sent; } }
        public bool isDone { get { return finished; } }
        public Result result { get { return finished ? m_Result : Result.InProgress; } }
        public bool isNetworkError { get { return finished && m_Result == Result.ConnectionError; } }
        public bool isHttpError { get { return finished && m_Result == Result.ProtocolError; } }
        public string error { get { return finished ? m_Error : null; } }
        public long responseCode { get { return m_ResponseCode; } }

        public ulong downloadedBytes { get { return (ulong)Math.Max(0, Interlocked.Read(ref downloaded)); } }
        /// <summary>
        /// This stays 0 until bodySent is set, then jumps to the whole body length. Fetch sets
        /// bodySent once the response headers arrive, and ReadFile sets it when the file is found.
        /// Unity instead counts the bytes as they go out.
        /// </summary>
        public ulong uploadedBytes { get { return bodySent ? (ulong)Interlocked.Read(ref uploadLength) : 0UL; } }

        /// <summary>
        /// 0 to 1 as the body arrives: the share of the Content-Length received, or, without one, a
        /// share that grows with every byte (so a moving download is never seen as stalled); 1 once done.
        /// </summary>
        public float downloadProgress
        {
            get
            {
                if (finished) return 1f;
                if (!sent) return 0f;
                long got = Interlocked.Read(ref downloaded);
                long total = Interlocked.Read(ref expectedLength);
                if (total > 0) return Math.Min(0.999f, got / (float)total);
                return got <= 0 ? 0f : (float)(got / (got + 1048576.0));
            }
        }

        /// <summary>
        /// In this stub the value is only ever 0 or 1, and it turns to 1 once the response headers
        /// arrive or the file is found. Unity reports the share of the body sent so far.
        /// </summary>
        public float uploadProgress { get { return finished || bodySent ? 1f : 0f; } }

        public string GetResponseHeader(string name)
        {
            if (responseHeaders == null || name == null) return null;
            return responseHeaders.TryGetValue(name, out var v) ? v : null;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return responseHeaders == null ? null : new Dictionary<string, string>(responseHeaders, StringComparer.OrdinalIgnoreCase);
        }

        // ---- sending ----

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException("UnityWebRequest");
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its properties cannot be modified");
            sent = true;
            if (m_DownloadHandler != null && m_DownloadHandler.isDone)
                throw new InvalidOperationException("The download handler was used by another request");

            var plan = new Plan
            {
                Target = ParseUrl(m_Url),
                Method = m_Method,
                Headers = new Dictionary<string, string>(requestHeaders, StringComparer.OrdinalIgnoreCase),
                Body = m_UploadHandler == null ? null : m_UploadHandler.payload,
                BodyType = m_UploadHandler == null ? null : m_UploadHandler.contentType,
                Handler = m_DownloadHandler,
                Chunked = chunkedTransfer,
                ExpectContinue = continueSetting,
            };
            Interlocked.Exchange(ref uploadLength, plan.Body == null ? 0 : plan.Body.Length);
            cancel = new CancellationTokenSource();
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            var token = cancel.Token;
            transfer = Task.Run(() => Run(plan, token));
            EngineLoop.Track(transfer);
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>Stops the transfer; the request is seen done, with "Request aborted", on a later frame.</summary>
        public void Abort()
        {
            if (!sent || finished) return;
            abortRequested = true;
            try { cancel?.Cancel(); } catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Abort();
            if (disposeDownloadHandlerOnDispose) m_DownloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) m_UploadHandler?.Dispose();
        }

        /// <summary>Called each frame by the request's operation: true once the transfer has ended, on a later frame than startFrame.</summary>
        internal bool PollDone(int startFrame)
        {
            if (finished) return true;
            if (transfer == null || !transfer.IsCompleted || Time.frameCount <= startFrame) return false;
            var o = outcome ?? new Outcome { Result = Result.ConnectionError, Error = "Unknown Error" };
            m_Result = o.Result;
            m_Error = o.Result == Result.Success ? null : o.Error;
            m_ResponseCode = o.Code;
            responseHeaders = o.Headers;
            httpReasonLine = o.ReasonLine;
            finished = true;
            if (m_UploadHandler != null) m_UploadHandler.sent = true;
            if (m_DownloadHandler != null)
            {
                try
                {
                    m_DownloadHandler.OnRequestDone(o.BodyComplete && !disposed, m_Error);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_Result = Result.DataProcessingError;
                    m_Error = e.Message;
                }
            }
            cancel?.Dispose();
            cancel = null;
            return true;
        }

        private string httpReasonLine;

        /// <summary>"404 Not Found" for an HTTP error reply (WWW.error); null otherwise.</summary>
        internal string HttpStatusText { get { return finished && m_Result == Result.ProtocolError ? httpReasonLine : null; } }

        internal static T CheckedDownloadHandler<T>(UnityWebRequest www) where T : DownloadHandler
        {
            if (www == null) throw new NullReferenceException("Cannot get content from a null UnityWebRequest object");
            if (!www.isDone) throw new InvalidOperationException("Cannot get content from an unfinished UnityWebRequest object");
            if (www.isNetworkError) throw new InvalidOperationException(www.error);
            var handler = www.downloadHandler as T;
            if (handler == null) throw new InvalidOperationException("The UnityWebRequest's download handler is not a " + typeof(T).Name);
            return handler;
        }

        // ---- the transfer ----

        private sealed class Plan
        {
            public Uri Target;
            public string Method;
            public Dictionary<string, string> Headers;
            public byte[] Body;
            public string BodyType;
            public DownloadHandler Handler;
            public bool Chunked;
            public bool? ExpectContinue;
        }

        private sealed class HandlerRejected : Exception { }

        private static readonly Regex SchemePattern = new Regex("^[a-zA-Z][a-zA-Z0-9+.-]+:", RegexOptions.CultureInvariant);

        /// <summary>The URL as Unity reads it: "//host" gets http:, an absolute path is a local file, a bare host gets http://.</summary>
        internal static Uri ParseUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return null;
            url = url.Trim();
            Uri result;
            if (url.StartsWith("//", StringComparison.Ordinal)) return Uri.TryCreate("http:" + url, UriKind.Absolute, out result) ? result : null;
            if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase)) url = url.Substring(4);
            if (SchemePattern.IsMatch(url)) return Uri.TryCreate(url, UriKind.Absolute, out result) ? result : null;
            if (Path.IsPathRooted(url))
            {
                try { return new Uri(Path.GetFullPath(url)); } catch (Exception) { return null; }
            }
            return Uri.TryCreate("http://" + url, UriKind.Absolute, out result) ? result : null;
        }

        private async Task Run(Plan plan, CancellationToken token)
        {
            var o = new Outcome { Result = Result.ConnectionError, Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) };
            try
            {
                if (plan.Target == null)
                {
                    o.Error = "Malformed URL";
                }
                else if (plan.Target.IsFile)
                {
                    await ReadFile(plan, o, token);
                }
                else if (plan.Target.Scheme == Uri.UriSchemeHttp || plan.Target.Scheme == Uri.UriSchemeHttps)
                {
                    await Fetch(plan, o, token);
                }
                else
                {
                    o.Error = "Unsupported Protocol";
                }
            }
            catch (OperationCanceledException)
            {
                o.Result = Result.ConnectionError;
                o.Error = abortRequested ? "Request aborted" : "Request timeout";
                o.BodyComplete = false;
            }
            catch (HandlerRejected)
            {
                o.Result = Result.DataProcessingError;
                o.Error = "Unable to write data";
                o.BodyComplete = false;
            }
            catch (HttpRequestException e)
            {
                o.Result = Result.ConnectionError;
                o.Error = Describe(e);
                o.BodyComplete = false;
            }
            catch (AuthenticationException)
            {
                o.Result = Result.ConnectionError;
                o.Error = "Unable to complete SSL connection";
                o.BodyComplete = false;
            }
            catch (IOException)
            {
                o.Result = Result.ConnectionError;
                o.Error = "Failed to receive data";
                o.BodyComplete = false;
            }
            catch (Exception e)
            {
                o.Result = Result.ConnectionError;
                o.Error = "Unknown Error";
                Console.Error.WriteLine("Warning: UnityWebRequest " + plan.Target + ": " + e);
                o.BodyComplete = false;
            }
            finally
            {
                try { plan.Handler?.OnTransferEnded(o.BodyComplete); }
                catch (Exception e)
                {
                    if (o.Result == Result.Success) { o.Result = Result.DataProcessingError; o.Error = "Unable to write data"; }
                    Console.Error.WriteLine("Warning: UnityWebRequest download handler: " + e.Message);
                }
                outcome = o;
            }
        }

        private static string Describe(HttpRequestException e)
        {
            switch (e.HttpRequestError)
            {
                case HttpRequestError.NameResolutionError: return "Cannot resolve destination host";
                case HttpRequestError.ConnectionError: return "Cannot connect to destination host";
                case HttpRequestError.SecureConnectionError: return "Unable to complete SSL connection";
                case HttpRequestError.ResponseEnded: return "Received no data in response";
                case HttpRequestError.InvalidResponse: return "Received no data in response";
                case HttpRequestError.ConfigurationLimitExceeded: return "Redirect limit exceeded";
                case HttpRequestError.ProxyTunnelError: return "Cannot resolve proxy";
            }
            for (Exception inner = e.InnerException; inner != null; inner = inner.InnerException)
            {
                if (inner is SocketException se)
                    return se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData || se.SocketErrorCode == SocketError.TryAgain
                        ? "Cannot resolve destination host" : "Cannot connect to destination host";
                if (inner is AuthenticationException) return "Unable to complete SSL connection";
            }
            return "Cannot connect to destination host";
        }

        private async Task ReadFile(Plan plan, Outcome o, CancellationToken token)
        {
            var path = plan.Target.LocalPath;
            if (!File.Exists(path))
            {
                o.Error = "Cannot connect to destination host";
                return;
            }
            bodySent = true;
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, ChunkSize, true))
            {
                Interlocked.Exchange(ref expectedLength, stream.Length);
                plan.Handler?.OnContentLength((ulong)stream.Length);
                if (plan.Method != kHttpVerbHEAD) await Pump(stream, plan.Handler, token);
            }
            o.Code = 200;
            o.BodyComplete = true;
            o.Result = Result.Success;
        }

        private async Task Fetch(Plan plan, Outcome o, CancellationToken token)
        {
            using (var message = new HttpRequestMessage(new HttpMethod(plan.Method), plan.Target))
            {
                if (plan.Body != null)
                {
                    message.Content = new ByteArrayContent(plan.Body);
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", string.IsNullOrEmpty(plan.BodyType) ? "application/octet-stream" : plan.BodyType);
                }
                foreach (var header in plan.Headers)
                {
                    if (string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(header.Key, "Transfer-Encoding", StringComparison.OrdinalIgnoreCase)) continue;
                    if (message.Headers.TryAddWithoutValidation(header.Key, header.Value)) continue;
                    if (message.Content == null) continue;
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                if (!message.Headers.Contains("User-Agent")) message.Headers.TryAddWithoutValidation("User-Agent", DefaultUserAgent);
                if (plan.Chunked && plan.Body != null) message.Headers.TransferEncodingChunked = true;
                if (plan.ExpectContinue.HasValue && plan.Body != null) message.Headers.ExpectContinue = plan.ExpectContinue.Value;

                using (var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    bodySent = true;
                    o.Code = (long)response.StatusCode;
                    foreach (var h in response.Headers) o.Headers[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) o.Headers[h.Key] = string.Join(", ", h.Value);
                    var version = response.Version ?? new Version(1, 1);
                    o.ReasonLine = o.Code + " " + (response.ReasonPhrase ?? ((HttpStatusCode)o.Code).ToString());
                    if (plan.Handler != null)
                    {
                        plan.Handler.contentType = response.Content.Headers.ContentType?.ToString();
                        var length = response.Content.Headers.ContentLength;
                        if (length.HasValue)
                        {
                            Interlocked.Exchange(ref expectedLength, length.Value);
                            plan.Handler.OnContentLength((ulong)length.Value);
                        }
                    }
                    else if (response.Content.Headers.ContentLength.HasValue)
                    {
                        Interlocked.Exchange(ref expectedLength, response.Content.Headers.ContentLength.Value);
                    }
                    if (plan.Method != kHttpVerbHEAD)
                        using (var body = await response.Content.ReadAsStreamAsync(token))
                            await Pump(body, plan.Handler, token);
                    o.BodyComplete = true;
                    if (o.Code >= 400)
                    {
                        o.Result = Result.ProtocolError;
                        o.Error = "HTTP/" + version.Major + "." + version.Minor + " " + o.ReasonLine;
                    }
                    else
                    {
                        o.Result = Result.Success;
                    }
                }
            }
        }

        private async Task Pump(Stream source, DownloadHandler handler, CancellationToken token)
        {
            var buffer = new byte[ChunkSize];
            int n;
            while ((n = await source.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
            {
                Interlocked.Add(ref downloaded, n);
                if (handler == null) continue;
                bool accepted;
                try { accepted = handler.OnData(buffer, n); }
                catch (Exception e) when (!(e is OperationCanceledException))
                {
                    Console.Error.WriteLine("Warning: UnityWebRequest download handler: " + e.Message);
                    accepted = false;
                }
                if (!accepted) throw new HandlerRejected();
            }
        }
    }
}
