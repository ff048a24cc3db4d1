// Engine stand-in: UnityEngine.AnimatorStateInfo, written from its callers in src.
namespace UnityEngine
{
    /// <summary>The state an Animator layer is in: the state last played on it and how far it has run.</summary>
    public struct AnimatorStateInfo
    {
        private readonly int nameHash;
        private readonly int pathHash;
        private readonly float time;

        internal AnimatorStateInfo(int shortNameHash, int fullPathHash, float normalizedTime)
        {
            nameHash = shortNameHash;
            pathHash = fullPathHash;
            time = normalizedTime;
        }

        public int shortNameHash
        {
            get { return nameHash; }
        }

        public int fullPathHash
        {
            get { return pathHash; }
        }

        /// <summary>Progress through the state: the integer part counts loops, the fraction is the position.</summary>
        public float normalizedTime
        {
            get { return time; }
        }

        /// <summary>Whether the state has this name, either short ("Emote") or with its layer ("Base Layer.Emote").</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == nameHash || hash == pathHash;
        }
    }
}
