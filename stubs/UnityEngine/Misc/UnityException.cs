// Engine stand-in: UnityEngine.UnityException, written from its callers in src.
using System;

namespace UnityEngine
{
    /// <summary>The engine's general exception.</summary>
    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }

        public UnityException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
