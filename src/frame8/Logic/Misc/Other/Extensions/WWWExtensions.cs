/*
 * Reads the Content-Length response header of a WWW request as a long, and returns -1 when the
 * header is absent or is not a valid integer.
 */
using UnityEngine;

namespace frame8.Logic.Misc.Other.Extensions
{
    public static class WWWExtensions
    {
        public static long GetContentLengthFromHeader(this WWW www)
        {
            string contentLength;
            long result;
            if (www.responseHeaders.TryGetValue("Content-Length", out contentLength) && long.TryParse(contentLength, out result))
            {
                return result;
            }
            return -1L;
        }
    }
}
