// Library stand-in: Google Play Games plugin for Unity (GooglePlayGames.PlayGamesPlatform, PlayGamesLocalUser), written from their callers in src.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// The Google Play Games sign-in stand-in. Nothing leaves the machine: authenticating signs in
    /// a local test identity, only when the code asks, and the server auth code is made locally
    /// at each sign-in.
    /// </summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>The local test identity's player id.</summary>
        internal const string LocalPlayerId = "g10000000000000000001";

        /// <summary>The local test identity's name.</summary>
        internal const string LocalPlayerName = "Local Test Player";

        private static PlayGamesPlatform instance;

        private readonly PlayGamesClientConfiguration configuration;
        private readonly PlayGamesLocalUser user;
        private string serverAuthCode;

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            this.configuration = configuration;
            user = new PlayGamesLocalUser(this);
        }

        /// <summary>Prints the platform's debug messages when true.</summary>
        public static bool DebugLogEnabled { get; set; }

        /// <summary>The platform; made with the default configuration if InitializeInstance was not called.</summary>
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    Debug.LogWarning("PlayGamesPlatform: Instance used before InitializeInstance, using the default configuration");
                    instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
                }
                return instance;
            }
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>Makes the platform with this configuration (once; later calls are ignored).</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance != null)
            {
                DebugLog("InitializeInstance called again, ignored");
                return;
            }
            instance = new PlayGamesPlatform(configuration);
        }

        /// <summary>Makes this platform UnityEngine.Social's active platform.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            DebugLog("activated");
            return Instance;
        }

        public bool IsAuthenticated()
        {
            return user.signedIn;
        }

        /// <summary>
        /// The server auth code of this sign-in (made locally); null when not signed in or when the
        /// configuration did not request one.
        /// </summary>
        public string GetServerAuthCode()
        {
            if (!IsAuthenticated())
            {
                DebugLog("GetServerAuthCode: not signed in");
                return null;
            }
            return serverAuthCode;
        }

        public void SignOut()
        {
            user.signedIn = false;
            serverAuthCode = null;
            Debug.Log("PlayGamesPlatform: signed out");
        }

        internal void Authenticate(Action<bool, string> callback)
        {
            if (!user.signedIn)
            {
                user.signedIn = true;
                serverAuthCode = configuration.IsRequestingAuthCode ? "LOCAL/" + Guid.NewGuid().ToString("N") : null;
                Debug.Log("PlayGamesPlatform: signed in local test player " + LocalPlayerId);
            }
            if (callback != null)
            {
                callback(true, null);
            }
        }

        private static void DebugLog(string message)
        {
            if (DebugLogEnabled)
            {
                Debug.Log("PlayGamesPlatform: " + message);
            }
        }
    }

    /// <summary>The device's Play Games user.</summary>
    public class PlayGamesLocalUser : ILocalUser
    {
        /// <summary>The platform this user belongs to.</summary>
        public PlayGamesPlatform mPlatform;

        internal bool signedIn;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            mPlatform = platform;
        }

        public bool authenticated
        {
            get { return signedIn; }
        }

        /// <summary>The player's name; empty when not signed in.</summary>
        public string userName
        {
            get { return signedIn ? PlayGamesPlatform.LocalPlayerName : string.Empty; }
        }

        public void Authenticate(Action<bool, string> callback)
        {
            mPlatform.Authenticate(callback);
        }
    }
}
