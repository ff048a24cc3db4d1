// Library stand-in: Facebook SDK for Unity (Facebook.Unity.FB), written from its callers in src.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// The Facebook sign-in stand-in. Nothing leaves the machine: LogInWithReadPermissions signs in
    /// a local test identity (a fixed user id and a token made locally), and only when the code asks;
    /// Graph API calls are answered from that identity, with empty friends lists.
    /// </summary>
    public static class FB
    {
        /// <summary>The local test identity's user id.</summary>
        internal const string LocalUserId = "100000000000001";

        /// <summary>The local test identity's name.</summary>
        internal const string LocalUserName = "Local Test User";

        private const string GraphHost = "https://graph.facebook.com/";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.Now; }
        }

        /// <summary>Initializes the SDK and calls <paramref name="onInitComplete"/> at once.</summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            Debug.Log("FB: initialized");
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>Would log an app activation for install analytics; the stand-in only prints.</summary>
        public static void ActivateApp()
        {
            if (!IsInitialized)
            {
                Debug.LogError("FB: ActivateApp called before Init");
                return;
            }
            Debug.Log("FB: app activated");
        }

        /// <summary>
        /// Signs in the local test identity with the asked permissions and calls
        /// <paramref name="callback"/> with its token. Fails (not signed in) before Init.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var result = new LocalResult();
            if (!IsInitialized)
            {
                result.Error = "FB.Init() has not been called";
            }
            else
            {
                string token = "LOCAL" + Guid.NewGuid().ToString("N");
                AccessToken.CurrentAccessToken = new AccessToken(token, LocalUserId, DateTime.Now.AddDays(60), permissions ?? new string[0]);
                result.AccessToken = AccessToken.CurrentAccessToken;
                result.RawResult = "{\"user_id\":\"" + LocalUserId + "\",\"access_token\":\"" + token + "\"}";
                Debug.Log("FB: signed in local test user " + LocalUserId);
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Debug.Log("FB: logged out");
        }

        /// <summary>
        /// Answers a Graph API GET about the local identity: "me" (or its id) gives id and name,
        /// ".../friends" an empty list, ".../picture" a blank texture. Other users, other methods and
        /// calls that need a sign-in without one answer with an error.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            LocalResult result = AnswerGraph(query ?? string.Empty, method);
            Debug.Log("FB: API " + method + " " + query + " -> " + result);
            if (callback != null)
            {
                callback(result);
            }
        }

        private static LocalResult AnswerGraph(string query, HttpMethod method)
        {
            var result = new LocalResult();
            if (!IsInitialized)
            {
                result.Error = "FB.Init() has not been called";
                return result;
            }
            if (method != HttpMethod.GET)
            {
                result.Error = "The local Facebook stand-in answers GET requests only";
                return result;
            }

            // Path and query of the request, with the host and a version prefix dropped.
            string path = query.StartsWith(GraphHost, StringComparison.OrdinalIgnoreCase) ? query.Substring(GraphHost.Length) : query;
            string parameters = string.Empty;
            int question = path.IndexOf('?');
            if (question >= 0)
            {
                parameters = path.Substring(question + 1);
                path = path.Substring(0, question);
            }
            string[] segments = path.Trim('/').Split('/');
            int first = segments.Length > 1 && segments[0].StartsWith("v", StringComparison.Ordinal) && segments[0].Contains(".") ? 1 : 0;
            string node = segments.Length > first ? segments[first] : string.Empty;
            string edge = segments.Length > first + 1 ? segments[first + 1] : string.Empty;

            if (node == "me" && !IsLoggedIn)
            {
                result.Error = "An active access token must be used to query information about the current user.";
                return result;
            }
            if (node != "me" && node != LocalUserId)
            {
                result.Error = "Unsupported get request. Object with ID '" + node + "' does not exist";
                return result;
            }

            switch (edge)
            {
                case "":
                    result.RawResult = "{\"id\":\"" + LocalUserId + "\",\"name\":\"" + LocalUserName + "\"}";
                    break;
                case "friends":
                    result.RawResult = "{\"data\":[],\"summary\":{\"total_count\":0}}";
                    break;
                case "picture":
                    int size = PictureSize(parameters);
                    result.Texture = new Texture2D(size, size);
                    result.RawResult = string.Empty;
                    break;
                default:
                    result.Error = "Unknown path components: /" + edge;
                    break;
            }
            return result;
        }

        /// <summary>Side length of a profile picture for its "type" (small 50, normal 100, large 200).</summary>
        private static int PictureSize(string parameters)
        {
            foreach (string pair in parameters.Split('&'))
            {
                if (pair == "type=small" || pair == "type=square")
                {
                    return 50;
                }
                if (pair == "type=large")
                {
                    return 200;
                }
            }
            return 100;
        }

        /// <summary>Facebook canvas (web games) calls.</summary>
        public static class Canvas
        {
            /// <summary>
            /// The billing stand-in: no payment can be made, so every Pay answers as unpaid.
            /// </summary>
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                var result = new LocalResult
                {
                    Error = "Payment declined: the local Facebook stand-in takes no payments",
                    RawResult = "{\"error_code\":1383001,\"product\":\"" + product + "\",\"quantity\":" + quantity.ToString(CultureInfo.InvariantCulture) + "}"
                };
                Debug.Log("FB: Canvas.Pay " + product + " x" + quantity + " -> " + result);
                if (callback != null)
                {
                    callback(result);
                }
            }
        }
    }
}
