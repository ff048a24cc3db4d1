// Engine stand-in: UnityEngine.Networking.UnityWebRequest and its async operation, written from
// their callers in src.
using UnityEngine.Host;

namespace UnityEngine.Networking
{
    /// <summary>
    /// A web request with real transfers: HTTP(S) through HttpClient on a background task;
    /// "file://" URLs and plain local paths through the file system (see WebTransfer; a missing file is a
    /// network error, except under Application.streamingAssetsPath, where the stand-in build ships nothing,
    /// so it reads as empty). The request finishes on the main thread, in the first Engine.FrameUpdate after
    /// its transfer is done; its async operation completes then.
    /// </summary>
    public class UnityWebRequest
    {
        private WebTransfer transfer;

        public string url { get; set; }

        public string method { get; set; } = "GET";

        public bool isDone
        {
            get { return transfer != null && transfer.done; }
        }

        public bool isNetworkError
        {
            get { return isDone && transfer.networkError != null; }
        }

        /// <summary>Null on success; the network error, or "HTTP/1.1 " and the status line of an HTTP error.</summary>
        public string error
        {
            get
            {
                if (!isDone)
                {
                    return null;
                }
                if (transfer.networkError != null)
                {
                    return transfer.networkError;
                }
                return transfer.responseCode >= 400 ? "HTTP/1.1 " + transfer.statusLine : null;
            }
        }

        /// <summary>0 before the response arrived, 1 after.</summary>
        public float downloadProgress
        {
            get { return isDone ? 1f : 0f; }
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

        /// <summary>Starts the transfer (the older name of SendWebRequest). A request is sent once.</summary>
        public UnityWebRequestAsyncOperation Send()
        {
            if (transfer != null)
            {
                throw new System.InvalidOperationException("UnityWebRequest has already been sent; its state cannot be changed");
            }
            var operation = new UnityWebRequestAsyncOperation();
            transfer = new WebTransfer { url = url, method = method, finished = operation.Complete };
            transfer.Start();
            return operation;
        }
    }

    /// <summary>The async operation of a sent UnityWebRequest; it completes when the request is done.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation()
        {
        }
    }
}
