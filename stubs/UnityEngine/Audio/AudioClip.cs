// Engine stand-in: UnityEngine.AudioClip, written from its callers in src.
namespace UnityEngine
{
    /// <summary>
    /// Sound data. The stand-in holds no samples, only the clip's size: a blank placeholder clip lasts
    /// 0 seconds; AudioClip.Create makes one of a given length.
    /// </summary>
    public class AudioClip : Object
    {
        internal AudioClip()
        {
        }

        public int samples { get; private set; }

        public int channels { get; private set; } = 1;

        public int frequency { get; private set; } = 44100;

        /// <summary>Length in seconds.</summary>
        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }

        /// <summary>A silent clip of lengthSamples samples per channel at the given frequency.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency
            };
        }
    }
}
