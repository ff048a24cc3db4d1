// GameSparks stand-in (client replacement): the pipe between the client classes and the in-process
// stand-in server. Requests and pushed messages wait in a queue that DefaultPlatform.Update drains
// on the main loop, so every answer arrives at least one frame after Send.
using System;
using System.Collections.Generic;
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
        }

        private static readonly object gate = new object();
        private static List<Pending> queue = new List<Pending>();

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

        /// <summary>Queues the connect step: sign in the device player, then raise the callbacks.</summary>
        public static void Connect()
        {
            StandInServer.EnsureStarted();
            Enqueue(new Pending { Connect = true });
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
        /// then other pushes. Anything queued during delivery waits for the next Pump.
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
            foreach (Pending item in due)
            {
                if (item.Connect)
                {
                    DeliverConnect(server);
                }
                else if (item.RequestJson != null)
                {
                    List<string> pushes;
                    string answer = server.HandleJson(item.RequestJson, out pushes);
                    Guard(() => item.Callback(new GSObject(GSJson.From(answer) as Dictionary<string, object>)));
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

        private static void DeliverConnect(StandInServer server)
        {
            string playerId = server.SignInDevicePlayer();
            GS.Authenticated = true;
            GS.Available = true;
            Action<string> authenticated = GS.GameSparksAuthenticated;
            if (authenticated != null)
            {
                Guard(() => authenticated(playerId));
            }
            Action<bool> available = GS.GameSparksAvailable;
            if (available != null)
            {
                Guard(() => available(true));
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
