// Engine stand-in: UnityEngine.WWW, written from its callers in src.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// A download (or a post) that a coroutine can yield: it keeps waiting until the transfer is done.
    /// The transfer is real: HTTP(S) through HttpClient, files for file:// URLs and local paths (see
    /// the file rules of WebTransfer). It finishes on the main thread, in an Engine.FrameUpdate.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        private readonly WebTransfer transfer;
        private AssetBundle bundle;

        public WWW(string url)
        {
            transfer = new WebTransfer { url = url, method = "GET" };
            transfer.Start();
        }

        public WWW(string url, WWWForm form)
        {
            transfer = new WebTransfer { url = url, method = "POST", body = form.data, formFiles = form.Files };
            foreach (KeyValuePair<string, string> header in form.headers)
            {
                transfer.requestHeaders[header.Key] = header.Value;
            }
            transfer.Start();
        }

        /// <summary>
        /// Loads an asset bundle. The stand-in keeps no cache, so it always loads from the URL; the
        /// hash (the cache version) is not used.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return new WWW(url);
        }

        public string url
        {
            get { return transfer.url; }
        }

        public bool isDone
        {
            get { return transfer.done; }
        }

        public override bool keepWaiting
        {
            get { return !transfer.done; }
        }

        /// <summary>0 until the transfer is done, then 1.</summary>
        public float progress
        {
            get { return transfer.done ? 1f : 0f; }
        }

        /// <summary>Null on success; the network error, or the HTTP status line ("404 Not Found") of a failed request.</summary>
        public string error
        {
            get
            {
                if (!transfer.done)
                {
                    return null;
                }
                if (transfer.networkError != null)
                {
                    return transfer.networkError;
                }
                return transfer.responseCode >= 400 ? transfer.statusLine : null;
            }
        }

        public string text
        {
            get { return transfer.done ? Encoding.UTF8.GetString(transfer.data) : string.Empty; }
        }

        /// <summary>The response headers (looked up regardless of case); "STATUS" holds the status line.</summary>
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                var headers = new Dictionary<string, string>(transfer.responseHeaders, StringComparer.OrdinalIgnoreCase);
                if (transfer.done && transfer.statusLine != null)
                {
                    headers["STATUS"] = "HTTP/1.1 " + transfer.statusLine;
                }
                return headers;
            }
        }

        /// <summary>The downloaded data as an asset bundle (blank placeholders inside), or null if the download failed.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!transfer.done || error != null)
                {
                    return null;
                }
                if (bundle == null)
                {
                    bundle = AssetBundle.FromData(url, transfer.data);
                }
                return bundle;
            }
        }
    }
}
