// Engine stand-in: UnityEngine.SocialPlatforms (ISocialPlatform, IUserProfile, ILocalUser and the local platform), written from their callers in src.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>A social platform (Game Center, Google Play Games ...).</summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    /// <summary>A user of the platform.</summary>
    public interface IUserProfile
    {
        string userName { get; }
    }

    /// <summary>The user of this device.</summary>
    public interface ILocalUser : IUserProfile
    {
        /// <summary>Signs the user in; the callback gets success and, on failure, an error text.</summary>
        void Authenticate(Action<bool, string> callback);

        bool authenticated { get; }
    }

    /// <summary>
    /// The default platform where no other is active (Unity's local implementation): Authenticate
    /// signs in a local test user, only when asked.
    /// </summary>
    internal sealed class LocalSocialPlatform : ISocialPlatform
    {
        private readonly LocalUser user = new LocalUser();

        public ILocalUser localUser
        {
            get { return user; }
        }

        private sealed class LocalUser : ILocalUser
        {
            public string userName { get; private set; }

            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool, string> callback)
            {
                authenticated = true;
                userName = "Local Test User";
                Debug.Log("Social: local user signed in");
                if (callback != null)
                {
                    callback(true, null);
                }
            }
        }
    }
}
