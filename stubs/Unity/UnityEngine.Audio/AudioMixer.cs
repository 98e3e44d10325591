// Stand-in for UnityEngine.Audio: an AudioMixer that stores its exposed parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();
        /// <summary>
        /// Accepts any name; Unity answers false for parameters not exposed.
        /// </summary>
        public bool SetFloat(string name, float value) { _values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return _values.TryGetValue(name, out value); }
        public bool ClearFloat(string name) { return _values.Remove(name); }
    }

    public class AudioMixerGroup : Object { }
}
