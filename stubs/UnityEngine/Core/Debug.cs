// Engine stand-in: UnityEngine.Debug and LogType; log lines go to Application.logMessageReceived.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Log(Format(message), LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Log(Format(message), LogType.Warning);
        }

        /// <summary>
        /// The context argument is dropped in this stub; Unity uses it to point the Console entry
        /// at that object.
        /// </summary>
        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Application.Log(Format(message), LogType.Error);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Engine.ExceptionCount++;
            Application.Log(exception.GetType().FullName + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? string.Empty);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        /// <summary>
        /// Draws nothing in this stub and its overloads; Unity draws these lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true)
        {
        }

        private static string Format(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
