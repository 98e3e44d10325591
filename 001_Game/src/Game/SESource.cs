/*
 * Wraps the sibling AudioSource of a single sound effect. play starts it, and fadeOut ramps the
 * volume linearly down to zero over a given time. Update raises onFinished when a started clip has
 * stopped or the fade has run its full time. The event keeps firing every frame while that
 * condition holds, so the listener is expected to react, for example by calling remove to destroy
 * the object.
 */
using System;
using UnityEngine;

namespace Game
{
    [RequireComponent(typeof(AudioSource))]
    public class SESource : MonoBehaviour
    {
        private bool isStarted = false;
        private bool isFadingOut = false;

        private float fadingTime = 0;
        private float fadingTargetTime;

        public event Action<SESource> onFinished;

        private AudioSource _source;

        public void play()
        {
            isStarted = true;
            source.Play();
        }

        public void fadeOut(float time)
        {
            isFadingOut = true;
            fadingTargetTime = time;
        }

        public void remove()
        {
            Destroy(gameObject);
        }

        private void Update()
        {
            // Before play is called, a stopped source is not treated as finished, so a clip set up
            // ahead of time is not reported.
            if (isStarted)
            {
                if (!source.isPlaying)
                {
                    finish();
                }
                else if (isFadingOut)
                {
                    fadingTime += Time.deltaTime;
                    // The fade always starts from volume 1. Example: after fadeOut(2) and 0.5 s of
                    // fading, the volume is 1 - 0.25 = 0.75; the clamp holds it within 0..1.
                    source.volume = 1f - Mathf.Clamp01(fadingTime / fadingTargetTime);
                    if (fadingTime >= fadingTargetTime)
                    {
                        finish();
                    }
                }
            }
        }

        private void finish()
        {
            onFinished?.Invoke(this);
        }

        /// <summary>
        /// Fetches the AudioSource on first use and caches it; RequireComponent puts one on the
        /// object.
        /// </summary>
        private AudioSource source
        {
            get
            {
                if (!_source)
                {
                    _source = this.GetComponent<AudioSource>();
                }

                return _source;
            }
        }

        public AudioClip clip
        {
            get => source.clip;
            set => source.clip = value;
        }

        public float pitch
        {
            get => source.pitch;
            set => source.pitch = value;
        }

        public bool loop
        {
            // Unlike clip and pitch, loop checks the source: with none it reads false and ignores
            // writes.
            get => source && source.loop;
            set
            {
                if (source)
                {
                    source.loop = value;
                }
            }
        }
    }
}
