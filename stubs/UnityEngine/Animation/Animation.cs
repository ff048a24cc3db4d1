// Engine stand-in: UnityEngine.Animation (legacy animation component) and AnimationState, written from their callers in src.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Plays named clips of the legacy animation system. The stand-in holds no clips: the state of a
    /// name is made the first time it is asked for, with length 0, and keeps its time and speed. The
    /// component is playing from Play until Stop.
    /// </summary>
    public class Animation : Behaviour
    {
        private Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public bool isPlaying { get; private set; }

        /// <summary>The state of the named clip.</summary>
        public AnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name, out AnimationState state))
                {
                    state = new AnimationState(name);
                    states[name] = state;
                }
                return state;
            }
        }

        /// <summary>Plays the named clip (stopping the others).</summary>
        public bool Play(string animation)
        {
            foreach (AnimationState state in states.Values)
            {
                state.enabled = false;
            }
            this[animation].enabled = true;
            isPlaying = true;
            return true;
        }

        /// <summary>Sets the named clip back to its start.</summary>
        public void Rewind(string name)
        {
            this[name].time = 0f;
        }

        /// <summary>Applies the current pose of the playing clips now (no pose to apply here).</summary>
        public void Sample()
        {
        }

        /// <summary>Stops every clip and rewinds it.</summary>
        public void Stop()
        {
            foreach (AnimationState state in states.Values)
            {
                state.enabled = false;
                state.time = 0f;
            }
            isPlaying = false;
        }
    }

    /// <summary>The playback state of one clip of an Animation.</summary>
    public class AnimationState
    {
        internal AnimationState(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }

        public bool enabled { get; set; }

        /// <summary>Playback position in seconds.</summary>
        public float time { get; set; }

        public float speed { get; set; } = 1f;

        /// <summary>Length of the clip in seconds (0: the stand-in holds no clip).</summary>
        public float length
        {
            get { return 0f; }
        }
    }
}
