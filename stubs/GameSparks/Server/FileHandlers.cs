// GameSparks stand-in (stand-in server): uploads, downloads and ghosts. Uploads are POSTed to a
// loopback HTTP endpoint (127.0.0.1, a free port) and stored in a folder under the temp path;
// downloads are file:// URLs of the stored files. No outside host is ever used.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    public sealed partial class StandInServer
    {
        /// <summary>An upload the listener thread received, waiting for the main loop.</summary>
        private sealed class ReceivedUpload
        {
            public string Token;
            public string FileName;
            public byte[] Bytes;
        }

        private readonly ConcurrentQueue<ReceivedUpload> receivedUploads = new ConcurrentQueue<ReceivedUpload>();
        private readonly Dictionary<string, string> pendingUploads = new Dictionary<string, string>();
        private readonly Dictionary<string, GSData> uploads = new Dictionary<string, GSData>();
        private HttpListener listener;
        private string listenerPrefix;
        private bool listenerFailed;
        private string storageRoot;

        private void RegisterFileHandlers()
        {
            requestHandlers["GetUploadUrlRequest"] = GetUploadUrl;
            requestHandlers["GetUploadedRequest"] = GetUploaded;
            requestHandlers["GetDownloadableRequest"] = GetDownloadable;

            eventHandlers["GHOST_MATCH"] = GhostMatch;
            eventHandlers["GHOST_GET"] = GhostGet;
            eventHandlers["GHOST_SAVE"] = GhostSave;
        }

        /// <summary>The folder uploads are stored in (under the temp path, one per server).</summary>
        public string StorageRoot
        {
            get
            {
                if (storageRoot == null)
                {
                    storageRoot = Path.Combine(Path.GetTempPath(), "gamesparks-standin", Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(Path.Combine(storageRoot, "uploads"));
                    Directory.CreateDirectory(Path.Combine(storageRoot, "incoming"));
                }
                return storageRoot;
            }
        }

        /// <summary>The uploaded files: uploadId to {origFileName, fileSize, path}.</summary>
        public IDictionary<string, GSData> Uploads => uploads;

        // ------------------------------------------------------------------ upload endpoint

        private bool StartFileServer()
        {
            if (listener != null)
            {
                return true;
            }
            if (listenerFailed)
            {
                return false;
            }
            try
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                listenerPrefix = "http://127.0.0.1:" + port + "/";
                listener = new HttpListener();
                listener.Prefixes.Add(listenerPrefix);
                listener.Start();
                HttpListener running = listener;
                var thread = new Thread(() => ListenLoop(running)) { IsBackground = true, Name = "GameSparks stand-in uploads" };
                thread.Start();
                return true;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("GameSparks stand-in: no loopback upload endpoint (" + e.Message + "); uploads go to a file:// folder");
                listener = null;
                listenerFailed = true;
                return false;
            }
        }

        private void ListenLoop(HttpListener running)
        {
            while (running.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = running.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    ServeUpload(context);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogWarning("GameSparks stand-in: upload failed: " + e.Message);
                    try
                    {
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>Reads one POST/PUT to /upload/&lt;token&gt; on the listener thread and queues it for the main loop.</summary>
        private void ServeUpload(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.Trim('/');
            string token = path.StartsWith("upload/") ? path.Substring(7) : null;
            if (token == null || (request.HttpMethod != "POST" && request.HttpMethod != "PUT"))
            {
                Reply(context, 404, "not found");
                return;
            }
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            receivedUploads.Enqueue(ParseUpload(token, request.ContentType, body));
            Reply(context, 200, "{\"uploaded\":true}");
        }

        private static void Reply(HttpListenerContext context, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>Takes the "file" part of a multipart body (its filename too); any other body is the file itself.</summary>
        private static ReceivedUpload ParseUpload(string token, string contentType, byte[] body)
        {
            var upload = new ReceivedUpload { Token = token, FileName = token, Bytes = body };
            string boundary = null;
            if (contentType != null && contentType.IndexOf("multipart/", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                foreach (string piece in contentType.Split(';'))
                {
                    string p = piece.Trim();
                    if (p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                    {
                        boundary = p.Substring(9).Trim('"');
                    }
                }
            }
            if (boundary == null && body.Length > 2 && body[0] == '-' && body[1] == '-')
            {
                int end = IndexOf(body, Encoding.ASCII.GetBytes("\r\n"), 0);
                if (end > 2)
                {
                    boundary = Encoding.ASCII.GetString(body, 2, end - 2);
                }
            }
            if (boundary == null)
            {
                return upload;
            }
            byte[] marker = Encoding.ASCII.GetBytes("--" + boundary);
            int start = IndexOf(body, marker, 0);
            while (start >= 0)
            {
                int headerStart = start + marker.Length + 2;
                int next = IndexOf(body, marker, headerStart);
                if (next < 0 || headerStart >= body.Length)
                {
                    break;
                }
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headerStart);
                if (headerEnd < 0 || headerEnd > next)
                {
                    break;
                }
                string headers = Encoding.UTF8.GetString(body, headerStart, headerEnd - headerStart);
                int contentStart = headerEnd + 4;
                int contentEnd = next - 2;
                string name = HeaderParam(headers, "name");
                string fileName = HeaderParam(headers, "filename");
                if (name == "file" || (fileName != null && upload.FileName == token))
                {
                    upload.Bytes = new byte[Math.Max(0, contentEnd - contentStart)];
                    Array.Copy(body, contentStart, upload.Bytes, 0, upload.Bytes.Length);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        upload.FileName = fileName;
                    }
                }
                start = next;
            }
            return upload;
        }

        private static string HeaderParam(string headers, string key)
        {
            string needle = key + "=\"";
            int index = 0;
            while ((index = headers.IndexOf(needle, index, StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                // Skip matches inside a longer key (name= inside filename=).
                if (index > 0 && char.IsLetter(headers[index - 1]))
                {
                    index += needle.Length;
                    continue;
                }
                int valueStart = index + needle.Length;
                int valueEnd = headers.IndexOf('"', valueStart);
                return valueEnd < 0 ? null : headers.Substring(valueStart, valueEnd - valueStart);
            }
            return null;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = Math.Max(0, from); i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>Stores what arrived (listener, or files dropped in the incoming folder) and pushes UploadCompleteMessage.</summary>
        private void TickFiles()
        {
            foreach (var pair in new List<KeyValuePair<string, string>>(pendingUploads))
            {
                if (pair.Value != null && File.Exists(pair.Value))
                {
                    byte[] body;
                    try
                    {
                        body = File.ReadAllBytes(pair.Value);
                        File.Delete(pair.Value);
                    }
                    catch (IOException)
                    {
                        continue;
                    }
                    receivedUploads.Enqueue(ParseUpload(pair.Key, null, body));
                }
            }
            ReceivedUpload upload;
            while (receivedUploads.TryDequeue(out upload))
            {
                if (!pendingUploads.Remove(upload.Token))
                {
                    continue;
                }
                string uploadId = NewId();
                string stored = Path.Combine(StorageRoot, "uploads", uploadId + ".bin");
                File.WriteAllBytes(stored, upload.Bytes);
                string origFileName = Path.GetFileName(upload.FileName.Replace('\\', '/'));
                uploads[uploadId] = Obj("origFileName", origFileName, "fileSize", upload.Bytes.Length, "path", stored);
                Push(Obj(
                    "@class", ".UploadCompleteMessage",
                    "uploadId", uploadId,
                    "uploadData", Obj("origFileName", origFileName, "fileSize", upload.Bytes.Length, "fileName", uploadId + ".bin", "playerId", Player.UserId),
                    "messageId", NewId()));
            }
        }

        // ------------------------------------------------------------------ requests

        private void GetUploadUrl(GSData request, Answer answer)
        {
            string token = NewId();
            if (StartFileServer())
            {
                pendingUploads[token] = null;
                answer.Top("url", listenerPrefix + "upload/" + token);
            }
            else
            {
                string path = Path.Combine(StorageRoot, "incoming", token);
                pendingUploads[token] = path;
                answer.Top("url", new Uri(path).AbsoluteUri);
            }
        }

        private string FileUrl(string uploadId)
        {
            GSData upload;
            return uploads.TryGetValue(uploadId ?? string.Empty, out upload) ? new Uri(Str(upload, "path")).AbsoluteUri : null;
        }

        private void GetUploaded(GSData request, Answer answer)
        {
            string uploadId = request.GetString("uploadId");
            string url = FileUrl(uploadId);
            GSData echo = request.GetGSData("scriptData");
            if (echo != null)
            {
                foreach (var pair in echo.BaseData)
                {
                    answer.Set(pair.Key, pair.Value);
                }
            }
            if (url == null)
            {
                answer.Fail("uploadId", "INVALID");
                return;
            }
            answer.Top("url", url);
            answer.Top("size", Long(uploads[uploadId], "fileSize"));
        }

        /// <summary>A stored file, or a downloadable of the content (written to the storage folder on first use).</summary>
        private void GetDownloadable(GSData request, Answer answer)
        {
            string shortCode = request.GetString("shortCode") ?? string.Empty;
            string content = Content.Downloadables.GetString(shortCode);
            // An uploadId is also accepted as a shortCode here, and a content downloadable is
            // written into the uploads folder on its first request; GameSparks looks downloadables
            // up by shortCode alone, among those set up for the game.
            if (!uploads.ContainsKey(shortCode) && content != null)
            {
                string path = Path.Combine(StorageRoot, "uploads", shortCode);
                byte[] bytes = Convert.FromBase64String(content);
                File.WriteAllBytes(path, bytes);
                uploads[shortCode] = Obj("origFileName", shortCode, "fileSize", (long)bytes.Length, "path", path);
            }
            string url = FileUrl(shortCode);
            if (url == null)
            {
                answer.Fail("shortCode", "INVALID");
                return;
            }
            // Only url and size are answered; GameSparks's GetDownloadableResponse also carries
            // lastModified and the shortCode.
            answer.Top("url", url);
            answer.Top("size", Long(uploads[shortCode], "fileSize"));
        }

        // ------------------------------------------------------------------ ghosts

        private void GhostSave(GSData request, Answer answer)
        {
            string uploadId = request.GetString("UPLOAD_ID");
            if (uploadId == null || !uploads.ContainsKey(uploadId))
            {
                answer.Fail("UPLOAD_ID", "INVALID");
                return;
            }
            string ghostId = NewId();
            GSData ghost = Obj(
                "_id", Oid(ghostId),
                "uploadId", uploadId,
                "playerId", Player.UserId,
                "playerDisplayName", Player.DisplayName,
                "playerLevel", Player.Level,
                "country", Player.Country,
                "finishPos", Int(request, "FINISH_POS"),
                "finishTime", Long(request, "FINISH_TIME"),
                "arenaShortCode", Str(request, "ARENA_SHORT_CODE"),
                "levelShortCode", Str(request, "LEVEL_SHORT_CODE"),
                "league", Int(request, "LEAGUE"),
                "gameMode", Int(request, "GAME_MODE"),
                "eventId", Str(request, "EVENT_ID"),
                "customization", Copy(Player.Equipped),
                "skills", new GSData());
            Player.Ghosts.Add(ghost);
            answer.Set("ghostId", ghostId);
        }

        /// <summary>A stored ghost as the client reads it, optionally shown under a bot's name and pace.</summary>
        private GSData GhostData(GSData ghost, GSData asBot)
        {
            GSData copy = Copy(ghost);
            copy.Remove("gameMode");
            copy.Remove("eventId");
            if (asBot != null)
            {
                copy.Set("playerId", Str(asBot, "id"));
                copy.Set("playerDisplayName", Str(asBot, "name"));
                copy.Set("playerLevel", Int(asBot, "level"));
                copy.Set("country", Str(asBot, "country"));
                copy.Set("finishTime", BotTime(asBot, Long(ghost, "finishTime")));
            }
            return copy;
        }

        private List<GSData> StoredGhosts(string levelId, int? league)
        {
            List<GSData> found = Player.Ghosts.FindAll(g =>
                g.GetString("levelShortCode") == levelId &&
                (!league.HasValue || Int(g, "league") == league.Value) &&
                uploads.ContainsKey(Str(g, "uploadId")));
            found.Sort((a, b) => Long(a, "finishTime").CompareTo(Long(b, "finishTime")));
            return found;
        }

        /// <summary>Opponents for a race: the best stored runs of that level, each raced by a bot.</summary>
        private void GhostMatch(GSData request, Answer answer)
        {
            int mode = Int(request, "GAME_MODE");
            if (mode == 1)
            {
                answer.Set("data", GhostById(request.GetString("GHOST_ID")));
                return;
            }
            int limit = Math.Max(0, Int(request, "LIMIT", 4));
            int? league = mode == 0 ? (int?)Int(request, "LEAGUE") : null;
            List<GSData> ghosts = StoredGhosts(Str(request, "LEVEL_SHORT_CODE"), league);
            List<GSData> bots = Content.Bots;
            var data = new List<object>();
            for (int i = 0; i < ghosts.Count && i < limit && i < bots.Count; i++)
            {
                data.Add(GhostData(ghosts[i], bots[i]));
            }
            answer.Set("data", data);
        }

        private void GhostGet(GSData request, Answer answer)
        {
            answer.Set("data", GhostById(request.GetString("GHOST_ID")));
        }

        /// <summary>A stored ghost by id, or a bot's league ghost (the best stored run of the season level).</summary>
        private List<object> GhostById(string ghostId)
        {
            var data = new List<object>();
            if (string.IsNullOrEmpty(ghostId))
            {
                return data;
            }
            GSData ghost = Player.Ghosts.Find(g => IdOf(g) == ghostId);
            if (ghost != null && uploads.ContainsKey(Str(ghost, "uploadId")))
            {
                data.Add(GhostData(ghost, null));
                return data;
            }
            if (ghostId.StartsWith("bot-ghost-"))
            {
                GSData bot = Content.FindBot(ghostId.Substring("bot-ghost-".Length));
                List<GSData> levels = Items(Content.League, "levels");
                if (bot != null && levels.Count > 0)
                {
                    string levelId = levels[Math.Min(LeagueDivision(), levels.Count - 1)].GetString("levelId");
                    List<GSData> runs = StoredGhosts(levelId, null);
                    if (runs.Count > 0)
                    {
                        data.Add(GhostData(runs[0], bot));
                    }
                }
            }
            return data;
        }
    }
}
