// GameSparks stand-in (stand-in server): the in-process server the client replacement talks to.
// It keeps one player's state in memory, answers each request from that state and the content file
// (ServerData.json), and pushes the messages the client waits for. This file holds the entry points,
// the request dispatch and the shared helpers; the handlers are split by area in the other files.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    /// <summary>
    /// The in-process GameSparks stand-in. DefaultPlatform starts it; tests may call PushScriptMessage
    /// and AdvanceTime and read Player and Content.
    /// </summary>
    public sealed partial class StandInServer
    {
        private static readonly object startGate = new object();
        private static StandInServer instance;
        private static double timeOffset;

        private readonly Dictionary<string, Action<GSData, Answer>> eventHandlers = new Dictionary<string, Action<GSData, Answer>>();
        private readonly Dictionary<string, Action<GSData, Answer>> requestHandlers = new Dictionary<string, Action<GSData, Answer>>();
        private List<GSData> outbox;
        private int idCounter;

        /// <summary>The fixed start of the server clock (seconds since 1970); the clock then runs with the frame time.</summary>
        public const double ClockStart = 1577836800.0;

        private StandInServer()
        {
            Content = ServerContent.Load();
            Random = new Random(12345);
            Player = PlayerState.CreateNew(this);
            RegisterAccountHandlers();
            RegisterStoreHandlers();
            RegisterCareerHandlers();
            RegisterRaceHandlers();
            RegisterCrewHandlers();
            RegisterLootHandlers();
            RegisterLeagueHandlers();
            RegisterEventHandlers();
            RegisterProgressHandlers();
            RegisterFileHandlers();
            RegisterLeaderboardHandlers();
        }

        /// <summary>The running server (started on first use).</summary>
        public static StandInServer Instance
        {
            get
            {
                EnsureStarted();
                return instance;
            }
        }

        /// <summary>The game content read from ServerData.json.</summary>
        public ServerContent Content { get; }

        /// <summary>The one player's state.</summary>
        public PlayerState Player { get; }

        /// <summary>The random source for loot rolls and ghost times (fixed seed, so runs repeat).</summary>
        internal Random Random { get; }

        /// <summary>Server time in seconds since 1970: a fixed start plus the frame time plus AdvanceTime.</summary>
        public double Now => ClockStart + UnityEngine.Time.realtimeSinceStartup + timeOffset;

        /// <summary>Starts the server once per process; later calls keep its state.</summary>
        public static void EnsureStarted()
        {
            lock (startGate)
            {
                if (instance == null)
                {
                    instance = new StandInServer();
                    UnityEngine.Debug.Log("GameSparks stand-in: server started (player " + instance.Player.UserId + ")");
                }
            }
        }

        /// <summary>Moves the server clock forward (timers, refills, missions).</summary>
        public static void AdvanceTime(double seconds)
        {
            timeOffset += seconds;
        }

        /// <summary>Queues a ScriptMessage with the given extCode and data for the next Pump.</summary>
        public static void PushScriptMessage(string extCode, GSData data)
        {
            Instance.PushScript(extCode, data ?? new GSData());
        }

        // ------------------------------------------------------------------ dispatch

        /// <summary>Answers one request (JSON in, JSON out); messages the request causes are returned in pushes.</summary>
        internal string HandleJson(string requestJson, out List<string> pushes)
        {
            pushes = new List<string>();
            GSData request = new GSData(GSJson.From(requestJson) as Dictionary<string, object>);
            string type = (request.GetString("@class") ?? ".Request").TrimStart('.');
            outbox = new List<GSData>();
            GSData response;
            try
            {
                Player.Refresh();
                response = Handle(type, request);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("GameSparks stand-in: " + type + " failed: " + e);
                response = new Answer().Fail("error", "SERVER_ERROR").Fail("message", e.Message).Build("." + ResponseName(type));
            }
            foreach (GSData message in outbox)
            {
                pushes.Add(message.JSON);
            }
            outbox = null;
            return response.JSON;
        }

        private GSData Handle(string type, GSData request)
        {
            var answer = new Answer();
            Action<GSData, Answer> handler;
            if (type == "LogEventRequest" || type == "LogChallengeEventRequest")
            {
                string key = request.GetString("eventKey") ?? string.Empty;
                if (eventHandlers.TryGetValue(key, out handler))
                {
                    handler(request, answer);
                }
                else
                {
                    answer.Fail("eventKey", "INVALID");
                    UnityEngine.Debug.LogWarning("GameSparks stand-in: unknown event key " + key);
                }
            }
            else if (requestHandlers.TryGetValue(type, out handler))
            {
                handler(request, answer);
            }
            else
            {
                answer.Fail("@class", "UNKNOWN_REQUEST");
                UnityEngine.Debug.LogWarning("GameSparks stand-in: unknown request " + type);
            }
            return answer.Build("." + ResponseName(type));
        }

        private static string ResponseName(string requestType)
        {
            switch (requestType)
            {
                case "DeviceAuthenticationRequest":
                case "GooglePlayConnectRequest":
                case "FacebookConnectRequest":
                    return "AuthenticationResponse";
                case "BuyVirtualGoodsRequest":
                case "GooglePlayBuyGoodsRequest":
                    return "BuyVirtualGoodResponse";
                case "SocialLeaderboardDataRequest":
                    return "LeaderboardDataResponse";
                default:
                    return requestType.EndsWith("Request") ? requestType.Substring(0, requestType.Length - 7) + "Response" : requestType + "Response";
            }
        }

        /// <summary>Runs once per Pump on the main loop: refills, finished missions, uploads received.</summary>
        internal void Tick()
        {
            Player.Refresh();
            TickCrew();
            RefreshLeague();
            RefreshEvents();
            TickFiles();
        }

        /// <summary>The connect step: the device player's session. Returns the player id.</summary>
        internal string SignInDevicePlayer()
        {
            Player.SessionCount++;
            return Player.UserId;
        }

        // ------------------------------------------------------------------ messages

        /// <summary>Sends a message: with the answer being built, or on the next Pump otherwise.</summary>
        internal void Push(GSData message)
        {
            if (outbox != null)
            {
                outbox.Add(message);
            }
            else
            {
                GSTransport.Push(message);
            }
        }

        internal void PushScript(string extCode, GSData data)
        {
            Push(Obj("@class", ".ScriptMessage", "extCode", extCode, "messageId", NewId(), "data", data, "playerId", Player.UserId));
        }

        // ------------------------------------------------------------------ helpers

        /// <summary>A new 24-hex-digit id, like a database object id.</summary>
        internal string NewId()
        {
            idCounter++;
            return ((long)Now).ToString("x8") + idCounter.ToString("x16");
        }

        /// <summary>Builds an object from key, value pairs.</summary>
        internal static GSData Obj(params object[] keysAndValues)
        {
            var data = new GSData();
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                data.Set((string)keysAndValues[i], keysAndValues[i + 1]);
            }
            return data;
        }

        /// <summary>Builds a list.</summary>
        internal static List<object> List(params object[] items)
        {
            return new List<object>(items);
        }

        /// <summary>A deep copy (through JSON), so answers never share objects with the state.</summary>
        internal static GSData Copy(GSData data)
        {
            return data == null ? null : new GSData(GSJson.From(data.JSON) as Dictionary<string, object>);
        }

        /// <summary>The objects of a list (empty when the list or the object holding it is missing).</summary>
        internal static List<GSData> Items(GSData data, string key)
        {
            return (data == null ? null : data.GetGSDataList(key)) ?? new List<GSData>();
        }

        /// <summary>Deep copies of the objects, as a list for an answer.</summary>
        internal static List<object> CopyAll(IEnumerable<GSData> items)
        {
            var list = new List<object>();
            foreach (GSData item in items)
            {
                list.Add(Copy(item));
            }
            return list;
        }

        /// <summary>{ "$oid": id }</summary>
        internal static GSData Oid(string id)
        {
            return Obj("$oid", id);
        }

        /// <summary>The id of an object stored with "_id": { "$oid": id }, or null.</summary>
        internal static string IdOf(GSData data)
        {
            return data.GetGSData("_id")?.GetString("$oid");
        }

        internal static int Int(GSData data, string key, int fallback = 0)
        {
            return (int)Long(data, key, fallback);
        }

        /// <summary>A number, or a text holding one; else the fallback.</summary>
        internal static long Long(GSData data, string key, long fallback = 0)
        {
            long? value = data == null ? null : data.GetLong(key);
            if (value.HasValue)
            {
                return value.Value;
            }
            string text = data == null ? null : data.GetString(key);
            long parsed;
            return text != null && long.TryParse(text, out parsed) ? parsed : fallback;
        }

        internal static string Str(GSData data, string key, string fallback = "")
        {
            return (data == null ? null : data.GetString(key)) ?? fallback;
        }

        /// <summary>A client flag: the client sends bools as 1/0.</summary>
        internal static bool Flag(GSData data, string key)
        {
            if (data == null)
            {
                return false;
            }
            bool? b = data.GetBoolean(key);
            if (b.HasValue)
            {
                return b.Value;
            }
            return Int(data, key) != 0;
        }

        /// <summary>A timer object as the client's TimerModel reads it.</summary>
        internal GSData TimerData(string shortCode, double endTime, bool canBeSkipped)
        {
            GSData timer = Obj("shortCode", shortCode, "secRemaining", (int)Math.Ceiling(Math.Max(0, endTime - Now)));
            if (canBeSkipped)
            {
                timer.Set("canBeSkipped", true);
            }
            return timer;
        }
    }

    /// <summary>What a handler fills in: top-level fields, scriptData and an optional error.</summary>
    internal sealed class Answer
    {
        public readonly GSData Body = new GSData();
        public readonly GSData Script = new GSData();
        public GSData ErrorData;

        public bool Failed => ErrorData != null;

        /// <summary>Sets a scriptData field.</summary>
        public Answer Set(string key, object value)
        {
            Script.Set(key, value);
            return this;
        }

        /// <summary>Sets each field of an object in scriptData.</summary>
        public Answer SetAll(GSData fields)
        {
            foreach (var pair in fields.BaseData)
            {
                Script.Set(pair.Key, pair.Value);
            }
            return this;
        }

        /// <summary>Sets a top-level field of the response.</summary>
        public Answer Top(string key, object value)
        {
            Body.Set(key, value);
            return this;
        }

        /// <summary>Marks the answer failed with error.key = value.</summary>
        public Answer Fail(string key, string value)
        {
            if (ErrorData == null)
            {
                ErrorData = new GSData();
            }
            ErrorData.Set(key, value);
            return this;
        }

        public GSData Build(string responseClass)
        {
            var response = new GSData();
            response.Set("@class", responseClass);
            foreach (var pair in Body.BaseData)
            {
                response.Set(pair.Key, pair.Value);
            }
            if (ErrorData != null)
            {
                response.Set("error", ErrorData);
            }
            response.Set("scriptData", Script);
            return response;
        }
    }
}
