// Engine stand-in: UnityEngine.AudioSource and FFTWindow, written from their callers in src.
using System;

namespace UnityEngine
{
    /// <summary>Window function for AudioSource.GetSpectrumData.</summary>
    public enum FFTWindow
    {
        Rectangular = 0,
        Triangle = 1,
        Hamming = 2,
        Hanning = 3,
        Blackman = 4,
        BlackmanHarris = 5
    }

    /// <summary>
    /// Plays a clip, silently. Playback follows the unscaled frame clock (Time.realtimeSinceStartup)
    /// at the source's pitch: a looping clip plays until Stop; any other clip plays until its length
    /// has passed.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private bool playing;
        private float startClock;
        private float startPosition;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        /// <summary>The most recent clip given to PlayOneShot (one-shots do not change clip or isPlaying).</summary>
        internal AudioClip lastOneShot;

        private static float Clock
        {
            get { return Time.realtimeSinceStartup; }
        }

        /// <summary>Seconds since playback began (negative while a delayed start is pending), at the source's pitch.</summary>
        private float Elapsed
        {
            get { return (Clock - startClock) * pitch; }
        }

        public bool isPlaying
        {
            get
            {
                if (!playing || Object.IsNull(clip))
                {
                    return false;
                }
                if (!loop && startPosition + Elapsed > clip.length)
                {
                    playing = false;
                }
                return playing;
            }
        }

        /// <summary>Playback position in seconds.</summary>
        public float time
        {
            get
            {
                if (!isPlaying)
                {
                    return startPosition;
                }
                float position = startPosition + Math.Max(0f, Elapsed);
                float length = clip.length;
                return loop && length > 0f ? position % length : Math.Min(position, length);
            }
            set
            {
                startPosition = Math.Max(0f, value);
                startClock = Clock;
            }
        }

        public void Play()
        {
            if (Object.IsNull(clip))
            {
                return;
            }
            playing = true;
            startClock = Clock;
        }

        /// <summary>Plays after the given number of seconds.</summary>
        public void PlayDelayed(float delay)
        {
            Play();
            if (playing)
            {
                startClock = Clock + Math.Max(0f, delay);
            }
        }

        public void Stop()
        {
            playing = false;
            startPosition = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        /// <summary>Plays a clip over whatever this source plays; it does not change clip or isPlaying.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (Object.IsNull(clip))
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            lastOneShot = clip;
        }

        /// <summary>Fills samples with the spectrum of what plays: silence, so all zeros.</summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples, 0, samples.Length);
        }
    }
}
