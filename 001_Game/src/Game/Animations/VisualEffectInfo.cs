/*
 * Two plain data holders: a source and destination transform pair, and a serializable sound cue
 * with timing, clip and playback flags.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Game.Animations
{
    public class VisualEffectInfo {
        public Transform srcTransform;
        public Transform destTransform;
    }

    [Serializable]
    public class VisualEffectSoundData {
        public float time;
        public float duration;
        public AudioClip clip;
        public bool attachToEffect;
        public bool loop;
    }
}
