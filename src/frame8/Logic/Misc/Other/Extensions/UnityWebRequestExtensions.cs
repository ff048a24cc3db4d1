using UnityEngine.Networking;

namespace frame8.Logic.Misc.Other.Extensions
{
    public static class UnityWebRequestExtensions
    {
        /// <summary>
        /// Reads the Content-Length response header.
        /// </summary>
        /// <param name="www"></param>
        /// <returns>The content length, or -1 if the header is missing or invalid.</returns>
        public static long GetContentLengthFromHeader(this UnityWebRequest www)
        {
            string contentLength = www.GetResponseHeader("Content-Length");
            long result;
            // -1 also covers a request that has no response yet. A result of 0 means an empty body
            // was declared, which is distinct from unknown.
            if (contentLength!=null && long.TryParse(contentLength, out result) )
            {
                return result;
            }
            return -1L;
        }
    }
}
