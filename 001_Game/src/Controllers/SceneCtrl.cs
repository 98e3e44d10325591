/*
 * Gives scene controllers a MainManager, taken from the serialized field or, if empty at Start,
 * looked up across all scenes.
 */
using Game;
using UnityEngine;

namespace Controllers
{
    internal class SceneCtrl : MonoBehaviour
    {
        [SerializeField]
        private MainManager _game;

        protected virtual void Start()
        {
            if (_game == null) _game = BJSYGameCore.TransformHelper.findComponentInAllScenes<MainManager>();
        }

        protected void Reset()
        {
            // Unlike Start, this always searches again and replaces any assigned value.
            _game = BJSYGameCore.TransformHelper.findComponentInAllScenes<MainManager>();
        }

        public MainManager game => _game;
    }
}
