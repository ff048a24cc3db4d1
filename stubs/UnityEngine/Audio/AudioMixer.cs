// Engine stand-in: UnityEngine.Audio.AudioMixer, written from its callers in src.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>A mixer whose exposed parameters are kept by name; every name counts as exposed.</summary>
    public class AudioMixer : Object
    {
        private Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>Sets an exposed parameter (volumes in dB, frequencies in Hz ...).</summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>The value last set for the parameter; false (and 0) if it was never set.</summary>
        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }
}
