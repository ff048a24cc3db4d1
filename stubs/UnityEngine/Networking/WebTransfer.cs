// Engine stand-in helper: the transfers behind UnityWebRequest and WWW (real HTTP through HttpClient, file:// and
// local paths through the file system), finished on the main thread from Engine.FrameUpdate.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Host
{
    /// <summary>
    /// One transfer. HTTP(S) runs on a background task; file transfers run at once. Either way the
    /// result is handed over on the main thread by the first Engine.FrameUpdate after it is ready.
    /// <para>
    /// File rules: "file://" URLs and plain local paths are files. GET / HEAD read the file; PUT /
    /// POST write the body to it. A form with file parts writes its file parts instead: sent to a
    /// folder (an existing directory, or a URL ending in "/"), each goes into that folder under its
    /// own file name; sent to a file, the first file part becomes that file. A missing
    /// file is a network error, except under Application.streamingAssetsPath: that folder stands for
    /// the build's shipped content, of which the stand-in build has none, so a missing file there
    /// reads as empty (asset bundles read that way are blank).
    /// </para>
    /// </summary>
    internal sealed class WebTransfer
    {
        private static readonly List<WebTransfer> running = new List<WebTransfer>();
        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        internal string url;
        internal string method = "GET";
        internal Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal byte[] body;
        internal List<KeyValuePair<string, byte[]>> formFiles;

        // Results, valid once done.
        internal bool done;
        internal long responseCode;
        internal byte[] data = new byte[0];
        internal Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal string statusLine;
        internal string networkError;

        /// <summary>Called on the main thread when the transfer is done.</summary>
        internal Action finished;

        private volatile bool ready;

        /// <summary>What the background task got; copied into the results on the main thread.</summary>
        private sealed class HttpResult
        {
            public long code;
            public string status;
            public byte[] bytes = new byte[0];
            public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public string error;
        }

        private HttpResult httpResult;

        static WebTransfer()
        {
            Engine.FrameUpdate += Poll;
            Engine.Resetting += () =>
            {
                lock (running)
                {
                    running.Clear();
                }
            };
        }

        internal bool IsHttp
        {
            get { return url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)); }
        }

        internal void Start()
        {
            lock (running)
            {
                running.Add(this);
            }
            if (IsHttp)
            {
                Task.Run(RunHttp);
            }
            else
            {
                RunFile();
                ready = true;
            }
        }

        private static void Poll()
        {
            WebTransfer[] due;
            lock (running)
            {
                due = running.Where(t => t.ready).ToArray();
                foreach (WebTransfer t in due)
                {
                    running.Remove(t);
                }
            }
            foreach (WebTransfer t in due)
            {
                if (t.httpResult != null)
                {
                    t.responseCode = t.httpResult.code;
                    t.statusLine = t.httpResult.status;
                    t.data = t.httpResult.bytes;
                    t.responseHeaders = t.httpResult.headers;
                    t.networkError = t.httpResult.error;
                }
                t.done = true;
                try
                {
                    t.finished?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private async Task RunHttp()
        {
            var result = new HttpResult();
            try
            {
                using (var request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                    }
                    foreach (KeyValuePair<string, string> header in requestHeaders)
                    {
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(header.Key);
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        byte[] bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (var header in response.Headers.Concat(response.Content.Headers))
                        {
                            headers[header.Key] = string.Join(", ", header.Value);
                        }
                        result.code = (long)response.StatusCode;
                        result.status = (int)response.StatusCode + " " + response.ReasonPhrase;
                        result.headers = headers;
                        result.bytes = method == "HEAD" ? new byte[0] : bytes;
                    }
                }
            }
            catch (HttpRequestException e)
            {
                result.error = "Cannot connect to destination host (" + (e.InnerException?.Message ?? e.Message) + ")";
            }
            catch (Exception e)
            {
                result.error = e.Message;
            }
            finally
            {
                httpResult = result;
                ready = true;
            }
        }

        private static string LocalPath(string url)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                return uri.LocalPath;
            }
            return url;
        }

        private static bool IsShippedContent(string path)
        {
            try
            {
                string root = Path.GetFullPath(Application.streamingAssetsPath).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void RunFile()
        {
            if (string.IsNullOrEmpty(url))
            {
                networkError = "Cannot resolve destination host";
                return;
            }
            string path = LocalPath(url);
            try
            {
                if (method == "GET" || method == "HEAD")
                {
                    if (File.Exists(path))
                    {
                        byte[] bytes = File.ReadAllBytes(path);
                        responseHeaders["Content-Length"] = bytes.Length.ToString();
                        data = method == "HEAD" ? new byte[0] : bytes;
                    }
                    else if (IsShippedContent(path))
                    {
                        responseHeaders["Content-Length"] = "0";
                        data = new byte[0];
                    }
                    else
                    {
                        networkError = "Cannot connect to destination host (no file " + path + ")";
                        return;
                    }
                }
                else
                {
                    bool folder = Directory.Exists(path) || url.EndsWith("/");
                    if (folder && formFiles != null && formFiles.Count > 0)
                    {
                        Directory.CreateDirectory(path);
                        foreach (KeyValuePair<string, byte[]> file in formFiles)
                        {
                            File.WriteAllBytes(Path.Combine(path, Path.GetFileName(file.Key)), file.Value);
                        }
                    }
                    else
                    {
                        string directory = Path.GetDirectoryName(path);
                        if (!string.IsNullOrEmpty(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }
                        byte[] content = formFiles != null && formFiles.Count > 0 ? formFiles[0].Value : body;
                        File.WriteAllBytes(path, content ?? new byte[0]);
                    }
                    data = new byte[0];
                }
                responseCode = 200;
                statusLine = "200 OK";
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                networkError = "Cannot connect to destination host (" + e.Message + ")";
            }
        }
    }
}
