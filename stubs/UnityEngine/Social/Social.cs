// Engine stand-in: UnityEngine.Social, written from its callers in src.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>Entry point to the active social platform.</summary>
    public static class Social
    {
        private static ISocialPlatform active;

        /// <summary>The active platform; a local platform until a plugin (e.g. PlayGamesPlatform.Activate) sets one.</summary>
        public static ISocialPlatform Active
        {
            get
            {
                if (active == null)
                {
                    active = new LocalSocialPlatform();
                }
                return active;
            }
            set { active = value; }
        }

        /// <summary>The device's user on the active platform.</summary>
        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }
    }
}
