using UnityEngine;

namespace UI
{
    /// <summary>
    /// What a gem view shows. An empty gem shows nothing (an empty slot).
    /// </summary>
    public struct CardGemViewData
    {
        public bool isEmpty;
        public Sprite image;
        public string name;
    }
}
