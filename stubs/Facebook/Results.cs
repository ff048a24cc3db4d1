// Library stand-in: Facebook SDK for Unity (Facebook.Unity) delegates, results and HttpMethod, written from their callers in src.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>HTTP method of a Graph API call.</summary>
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    /// <summary>The answer to an SDK call.</summary>
    public interface IResult
    {
        /// <summary>Error text; null or empty on success.</summary>
        string Error { get; }

        /// <summary>The answer as the raw JSON text.</summary>
        string RawResult { get; }

        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        /// <summary>The image of a picture request; null otherwise.</summary>
        Texture2D Texture { get; }
    }

    public interface IPayResult : IResult
    {
    }

    /// <summary>One answer object serving every result interface.</summary>
    internal sealed class LocalResult : ILoginResult, IGraphResult, IPayResult
    {
        public string Error { get; set; }

        public string RawResult { get; set; }

        public bool Cancelled { get; set; }

        public AccessToken AccessToken { get; set; }

        public Texture2D Texture { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Error) ? "result " + RawResult : (Cancelled ? "cancelled: " : "error: ") + Error;
        }
    }

    /// <summary>The access token of the signed-in user.</summary>
    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = new List<string>(permissions);
        }

        /// <summary>The token of the signed-in user; null when nobody is signed in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public DateTime ExpirationTime { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }
    }
}
