// Library stand-in: Google Play Games plugin for Unity (GooglePlayGames.BasicApi.PlayGamesClientConfiguration), written from its callers in src.
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi
{
    /// <summary>What the Play Games client asks for at sign-in.</summary>
    public class PlayGamesClientConfiguration
    {
        /// <summary>The configuration with nothing extra requested.</summary>
        internal static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        private PlayGamesClientConfiguration(Builder builder)
        {
            IsRequestingEmail = builder.email;
            IsRequestingAuthCode = builder.authCode;
            IsForcingRefresh = builder.forceRefresh;
            IsRequestingIdToken = builder.idToken;
            Scopes = builder.scopes.ToArray();
        }

        internal bool IsRequestingEmail { get; private set; }

        internal bool IsRequestingAuthCode { get; private set; }

        internal bool IsForcingRefresh { get; private set; }

        internal bool IsRequestingIdToken { get; private set; }

        internal string[] Scopes { get; private set; }

        /// <summary>Builds a configuration.</summary>
        public class Builder
        {
            internal bool email;
            internal bool authCode;
            internal bool forceRefresh;
            internal bool idToken;
            internal readonly List<string> scopes = new List<string>();

            public Builder RequestEmail()
            {
                email = true;
                return this;
            }

            public Builder AddOauthScope(string scope)
            {
                scopes.Add(scope);
                return this;
            }

            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                authCode = true;
                this.forceRefresh = forceRefresh;
                return this;
            }

            public Builder RequestIdToken()
            {
                idToken = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(this);
            }
        }
    }
}
