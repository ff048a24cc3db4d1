// Engine stand-in: UnityEngine.Networking.UnityWebRequest, its async operation and its handlers, written from
// their callers in src.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Host;

namespace UnityEngine.Networking
{
    /// <summary>
    /// A web request with real transfers: HTTP(S) through HttpClient on a background task;
    /// "file://" URLs and plain local paths through the file system (GET / HEAD read the file, PUT /
    /// POST write the body to it, or a posted form's file parts: see WebTransfer; a missing file is a
    /// network error, except under
    /// Application.streamingAssetsPath, where the stand-in build ships nothing, so it reads as empty).
    /// The request finishes on the main thread, in the first Engine.FrameUpdate after its transfer is
    /// done; its async operation completes then.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private WebTransfer transfer;
        private UnityWebRequestAsyncOperation operation;
        private List<KeyValuePair<string, byte[]>> formFiles;

        public UnityWebRequest()
        {
        }

        public UnityWebRequest(string url) : this(url, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbHEAD);
        }

        /// <summary>Posts a string as an url-encoded form body.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? string.Empty)) { contentType = "application/x-www-form-urlencoded" });
            return request;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            foreach (KeyValuePair<string, string> header in formData.headers)
            {
                request.SetRequestHeader(header.Key, header.Value);
            }
            request.formFiles = formData.Files;
            return request;
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? string.Empty));
        }

        public string url { get; set; }

        public string method { get; set; } = kHttpVerbGET;

        /// <summary>Seconds before the request is given up (0: never).</summary>
        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public bool isDone
        {
            get { return transfer != null && transfer.done; }
        }

        public bool isNetworkError
        {
            get { return isDone && transfer.networkError != null; }
        }

        public bool isHttpError
        {
            get { return isDone && transfer.networkError == null && transfer.responseCode >= 400; }
        }

        /// <summary>Null on success; the network error, or "HTTP/1.1 " and the status line of an HTTP error.</summary>
        public string error
        {
            get
            {
                if (isNetworkError)
                {
                    return transfer.networkError;
                }
                return isHttpError ? "HTTP/1.1 " + transfer.statusLine : null;
            }
        }

        public long responseCode
        {
            get { return isDone ? transfer.responseCode : 0; }
        }

        /// <summary>0 before the response arrived, 1 after.</summary>
        public float downloadProgress
        {
            get { return isDone ? 1f : 0f; }
        }

        public float uploadProgress
        {
            get { return isDone ? 1f : 0f; }
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        public string GetRequestHeader(string name)
        {
            return headers.TryGetValue(name, out string value) ? value : null;
        }

        /// <summary>A header of the response (any case), or null.</summary>
        public string GetResponseHeader(string name)
        {
            if (!isDone)
            {
                return null;
            }
            return transfer.responseHeaders.TryGetValue(name, out string value) ? value : null;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return isDone ? new Dictionary<string, string>(transfer.responseHeaders) : null;
        }

        /// <summary>Starts the transfer. A request is sent once.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (transfer != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its state cannot be changed");
            }
            operation = new UnityWebRequestAsyncOperation(this);
            transfer = new WebTransfer
            {
                url = url,
                method = method,
                body = uploadHandler?.data,
                formFiles = formFiles,
                timeoutSeconds = timeout
            };
            foreach (KeyValuePair<string, string> header in headers)
            {
                transfer.requestHeaders[header.Key] = header.Value;
            }
            if (uploadHandler?.contentType != null && !transfer.requestHeaders.ContainsKey("Content-Type"))
            {
                transfer.requestHeaders["Content-Type"] = uploadHandler.contentType;
            }
            transfer.finished = () =>
            {
                downloadHandler?.Receive(transfer.data);
                operation.Finish();
            };
            transfer.Start();
            return operation;
        }

        /// <summary>The older name of SendWebRequest.</summary>
        public UnityWebRequestAsyncOperation Send()
        {
            return SendWebRequest();
        }

        /// <summary>Gives up the transfer; the request finishes (next frame) as a network error.</summary>
        public void Abort()
        {
            transfer?.Abort();
        }

        public void Dispose()
        {
            if (transfer != null && !transfer.done)
            {
                transfer.Abort();
            }
        }
    }

    /// <summary>The async operation of a sent UnityWebRequest; it completes when the request is done.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }

        internal void Finish()
        {
            Complete();
        }
    }

    /// <summary>Receives the body of a response.</summary>
    public abstract class DownloadHandler
    {
        private byte[] received = new byte[0];

        public byte[] data
        {
            get { return received; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(received); }
        }

        internal virtual void Receive(byte[] body)
        {
            received = body ?? new byte[0];
        }
    }

    /// <summary>Keeps the body in memory.</summary>
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>Supplies the body of a request.</summary>
    public abstract class UploadHandler
    {
        public byte[] data { get; protected set; }

        public string contentType { get; set; }
    }

    /// <summary>Sends a byte array as the body.</summary>
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }
}
