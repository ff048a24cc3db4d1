// GameSparks stand-in (client replacement): GameSparks.Api.Messages (GSMessage, ScriptMessage,
// NewHighScoreMessage, UploadCompleteMessage), written from their callers in src (MessageService,
// GhostService, TextButton, ResultScreenScoreResultDrawer).
using System;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    /// <summary>A pushed message; the static Listener of its class receives it on the main loop.</summary>
    public class GSMessage : GSTypedResponse
    {
        public GSMessage(GSData data) : base(data)
        {
        }

        /// <summary>Routes a pushed object to its class's Listener by "@class".</summary>
        internal static void Dispatch(GSData data)
        {
            switch (data.GetString("@class"))
            {
                case ".ScriptMessage":
                    ScriptMessage.Listener?.Invoke(new ScriptMessage(data));
                    break;
                case ".NewHighScoreMessage":
                    NewHighScoreMessage.Listener?.Invoke(new NewHighScoreMessage(data));
                    break;
                case ".UploadCompleteMessage":
                    UploadCompleteMessage.Listener?.Invoke(new UploadCompleteMessage(data));
                    break;
                default:
                    UnityEngine.Debug.LogWarning("GameSparks: no listener for message " + data.GetString("@class"));
                    break;
            }
        }
    }

    /// <summary>A message sent by a server script, told apart by its extCode.</summary>
    public class ScriptMessage : GSMessage
    {
        public static Action<ScriptMessage> Listener;

        public ScriptMessage(GSData data) : base(data)
        {
        }

        public string ExtCode => response.GetString("extCode");
        public GSData Data => response.GetGSData("data");
        public string Title => response.GetString("title");
        public string SubTitle => response.GetString("subTitle");
        public string Summary => response.GetString("summary");
    }

    /// <summary>Sent when the player sets a new best score.</summary>
    public class NewHighScoreMessage : GSMessage
    {
        public static Action<NewHighScoreMessage> Listener;

        public NewHighScoreMessage(GSData data) : base(data)
        {
        }
    }

    /// <summary>Sent when an uploaded file has been stored; "uploadData" describes it.</summary>
    public class UploadCompleteMessage : GSMessage
    {
        public static Action<UploadCompleteMessage> Listener;

        public UploadCompleteMessage(GSData data) : base(data)
        {
        }
    }
}
