using System;
using UnityEngine;

namespace BJSYGameCore
{
    /// <summary>
    /// Measures duration seconds of game time (Time.time) from start.
    /// </summary>
    [Serializable]
    public class Timer
    {
        public float duration;
        [NonSerialized]
        private float _startTime;
        [NonSerialized]
        private bool _isStarted;

        public bool isStarted => _isStarted;

        public void start()
        {
            _startTime = Time.time;
            _isStarted = true;
        }

        public void reset()
        {
            _isStarted = false;
        }

        /// <summary>
        /// True once duration seconds have passed since start; false while not started.
        /// </summary>
        public bool isExpired()
        {
            return _isStarted && Time.time - _startTime >= duration;
        }
    }
}
