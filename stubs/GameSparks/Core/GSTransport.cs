// GameSparks stand-in (client replacement): the pipe between the client classes and the in-process
// stand-in server. Requests and pushed messages wait in a queue that DefaultPlatform.Update drains
// on the main loop, so every answer arrives at least one frame after Send, and a connect after a network
// round trip. The session a sign-in made is kept in the game's data folder, as the SDK keeps it.
using System;
using System.Collections.Generic;
using System.IO;
using GameSparks.Api.Messages;
using GameSparks.StandIn;

namespace GameSparks.Core
{
    internal static class GSTransport
    {
        private sealed class Pending
        {
            public string RequestJson;
            public Action<GSObject> Callback;
            public string PushJson;
            public bool Connect;
            /// <summary>When a connect completes; 0 until its round trip starts (the connection is up).</summary>
            public float Due;
        }

        /// <summary>Seconds a connect takes: the round trips of opening the socket and the SDK's handshake.</summary>
        private const float ConnectSeconds = 0.2f;

        private static readonly object gate = new object();
        private static List<Pending> queue = new List<Pending>();
        private static bool connecting;
        private static bool offline;

        /// <summary>The SDK's session (auth token and player id), kept in the game's data folder.</summary>
        private static string SessionPath
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "gamesparks.session"); }
        }

        /// <summary>Queues a request; its answer is handed to callback on a later Pump.</summary>
        public static void Send(GSData request, Action<GSObject> callback)
        {
            Enqueue(new Pending { RequestJson = request.JSON, Callback = callback });
        }

        /// <summary>Queues a message for the listeners (thread-safe).</summary>
        public static void Push(GSData message)
        {
            Enqueue(new Pending { PushJson = message.JSON });
        }

        /// <summary>
        /// Queues the connect step (once while one is under way): resume the kept session if the device has one,
        /// then raise the callbacks. It completes a round trip later, and not while the connection is down.
        /// </summary>
        public static void Connect()
        {
            StandInServer.EnsureStarted();
            if (connecting)
            {
                return;
            }
            connecting = true;
            Enqueue(new Pending { Connect = true });
        }

        /// <summary>
        /// Drops the connection (GS.GameSparksAvailable(false) at once) or brings it back (a connect follows).
        /// While it is down nothing is delivered; what was queued waits for the connection.
        /// </summary>
        public static void SetOffline(bool value)
        {
            if (value == offline)
            {
                return;
            }
            offline = value;
            if (!offline)
            {
                Connect();
            }
            else if (GS.Available)
            {
                GS.Available = false;
                Action<bool> available = GS.GameSparksAvailable;
                if (available != null)
                {
                    Guard(() => available(false));
                }
            }
        }

        private static void Enqueue(Pending item)
        {
            lock (gate)
            {
                queue.Add(item);
            }
        }

        /// <summary>
        /// Delivers what was queued before this call: answers, then the messages each request caused,
        /// then other pushes. Anything queued during delivery waits for the next Pump, and so does what follows
        /// a connect under way, and everything while the connection is down.
        /// </summary>
        public static void Pump()
        {
            List<Pending> due;
            lock (gate)
            {
                due = queue;
                queue = new List<Pending>();
            }

            StandInServer server = StandInServer.Instance;
            for (int i = 0; i < due.Count; i++)
            {
                Pending item = due[i];
                if (!offline && item.Connect && item.Due == 0f)
                {
                    item.Due = UnityEngine.Time.realtimeSinceStartup + ConnectSeconds;
                }
                if (offline || item.Due > UnityEngine.Time.realtimeSinceStartup)
                {
                    lock (gate)
                    {
                        queue.InsertRange(0, due.GetRange(i, due.Count - i));
                    }
                    break;
                }
                if (item.Connect)
                {
                    DeliverConnect(server);
                }
                else if (item.RequestJson != null)
                {
                    List<string> pushes;
                    string answer = server.HandleJson(item.RequestJson, out pushes);
                    var response = new GSObject(GSJson.From(answer) as Dictionary<string, object>);
                    if (response.GetString("authToken") != null && !response.ContainsKey("error"))
                    {
                        KeepSession(response);
                    }
                    Guard(() => item.Callback(response));
                    foreach (string push in pushes)
                    {
                        DeliverMessage(push);
                    }
                }
                else if (item.PushJson != null)
                {
                    DeliverMessage(item.PushJson);
                }
            }

            server.Tick();
        }

        /// <summary>The connect: authenticated only when the device kept a session from an earlier sign-in.</summary>
        private static void DeliverConnect(StandInServer server)
        {
            connecting = false;
            GS.Authenticated = File.Exists(SessionPath);
            GS.Available = true;
            if (GS.Authenticated)
            {
                RaiseAuthenticated(server.SignInDevicePlayer());
            }
            Action<bool> available = GS.GameSparksAvailable;
            if (available != null)
            {
                Guard(() => available(true));
            }
        }

        /// <summary>A sign-in's answer: keeps its session in the data folder and raises GS.GameSparksAuthenticated.</summary>
        private static void KeepSession(GSData response)
        {
            var session = new GSData();
            session.Set("authToken", response.GetString("authToken"));
            session.Set("userId", response.GetString("userId"));
            File.WriteAllText(SessionPath, session.JSON);
            GS.Authenticated = true;
            RaiseAuthenticated(response.GetString("userId"));
        }

        private static void RaiseAuthenticated(string playerId)
        {
            Action<string> authenticated = GS.GameSparksAuthenticated;
            if (authenticated != null)
            {
                Guard(() => authenticated(playerId));
            }
        }

        private static void DeliverMessage(string json)
        {
            var data = new GSObject(GSJson.From(json) as Dictionary<string, object>);
            Guard(() => GSMessage.Dispatch(data));
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }
}
