/*
 * Downloads ghost files on a worker thread. For each entry in its id-to-model map it fetches the
 * download URL, reports byte progress, inflates the zlib data and deserializes it with
 * BinaryFormatter. Each result is passed to ThreadWorker.instance with a sequence counter that
 * Start resets. A failure on one item is logged and the loop moves on to the next, and
 * WorkComplete runs after the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Backend.Model;
using Backend.Service;
using Ionic.Zlib;
using UnityEngine;

class DownloadGhostThread : WorkerThread
{
    /// <summary>
    /// Receives the ghost id, the bytes read so far and the model's binSize as the expected total.
    /// </summary>
    public Action<string, long, long> OnItemProgress;

    private Dictionary<string, GhostModel> ghostData = new Dictionary<string, GhostModel>();

    /// <summary>
    /// Reset to zero by Start and incremented only after a successful item, so failed items leave
    /// no gap in the sequence.
    /// </summary>
    private int counter;

    public override void Start()
    {
        counter = 0;

        base.Start();
    }

    public void ClearGhostData()
    {
        ghostData.Clear();
    }

    /// <summary>
    /// Keeps a reference to the caller's dictionary rather than a copy, so ClearGhostData and later
    /// single Adds change the caller's map.
    /// </summary>
    public void Add(Dictionary<string, GhostModel> ghostData)
    {
        this.ghostData = ghostData;
    }

    public void Add(string id, GhostModel model)
    {
        // A duplicate id keeps the model added first and only logs a warning.
        if (ghostData.ContainsKey(id))
        {
            Debug.LogWarning($"Ghost with id \"{id}\" is already added to ThreadWorker");
        }
        else
        {
            ghostData.Add(id, model);
        }
    }

    public override void Work()
    {
        if (ghostData.Count == 0)
        {
            Debug.LogWarning($"Tried to start ThreadWorker without data");
            Pause();
        }

        // This sets the process-wide validation callback on ServicePointManager, so it applies to
        // every WebRequest in the process, not only these downloads.
        System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(FileService.ValidateCertificate);

        foreach (KeyValuePair<string, GhostModel> item in ghostData)
        {
            try
            {
                WebRequest request = WebRequest.Create(item.Value.downloadURL);
                request.Method = WebRequestMethods.Http.Get;
                // WebRequest.Timeout is in milliseconds, so GetResponse gives up after 10 seconds.
                request.Timeout = 10000;


                BinaryFormatter fmt = new BinaryFormatter { Binder = new IOManager.GameTypesBinder() };
                object output;
                using (MemoryStream rawStream = new MemoryStream())
                {
                    using (WebResponse fileResponse = request.GetResponse())
                    using (Stream stream = fileResponse.GetResponseStream())
                    {
                        byte[] buffer = new byte[1024];
                        int bytesRead = 0;
                        long totalBytesRead = 0;

                        // Progress is reported after every read, including the final zero-byte
                        // read. For a 2500-byte file read in full 1024-byte chunks, the totals are
                        // 1024, 2048, 2500 and 2500 again.
                        do
                        {
                            bytesRead = stream.Read(buffer, 0, buffer.Length);
                            rawStream.Write(buffer, 0, bytesRead);
                            totalBytesRead += bytesRead;

                            OnItemProgress?.Invoke(item.Key, totalBytesRead, item.Value.binSize);

                        } while (bytesRead > 0);
                    }
                    // Rewinds the buffered data so decompression starts at the first byte.
                    rawStream.Seek(0, SeekOrigin.Begin);
                    using (ZlibStream deflateStream = new ZlibStream(rawStream, CompressionMode.Decompress))
                    {
                        output = fmt.Deserialize(deflateStream);
                    }
                }

                // Hands the deserialized object to ThreadWorker.instance together with the ghost
                // id and this item's sequence number.
                ThreadWorker.instance.Add(OnItemComplete, output, item.Key, counter);
                counter++;

            }
            catch (Exception e)
            {
                Debug.LogWarning($"ThreadWorker got an exception: {e.Message}");
            }
        }
        WorkComplete();
    }
}
