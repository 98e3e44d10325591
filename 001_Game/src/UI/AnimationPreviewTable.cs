/*
 * Previews one TableEffect at a time. The effect is created from an AnimationDefine under
 * _effectParent and ticked each frame unless it is paused. When it finishes, it is destroyed and
 * onFinished is raised. As the effect's IVFXTable, this object maps position codes to preview
 * transforms and converts between world and table coordinates with a fixed scale. Awake must run
 * before play, because play hands _main's sound manager to the effect's sound player.
 */
using BJSYGameCore;
using Game;
using Game.Animations;
using UnityEngine;

namespace UI
{
    public class AnimationPreviewTable : MonoBehaviour, IVFXTable
    {
        public event System.Action onFinished;

        [SerializeField] private Transform _effectParent = null;
        [SerializeField] private Transform _selfMasterTransform = null;
        [SerializeField] private Transform _enemyMasterTransform = null;
        [SerializeField] private Transform _thisCardTransform = null;
        [SerializeField] private Transform _targetCardTransform = null;

        /// <summary>
        /// Table units per world unit. With 100, world (0.5, 1, 0) maps to table (50, 100, 0).
        /// </summary>
        [SerializeField] private float _worldToTableScale = 100;

        MainManager _main;
        TableEffect _effect;

        public void play(AnimationDefine animDef, VisualEffectInfo info)
        {
            // Any running effect is stopped first, so at most one exists. A null define therefore
            // still stops the current preview and plays nothing.
            if (isPlaying()) { stop(); }
            if (animDef == null) { return; }

            // If creation yields no effect, _effect is still assigned below, and isPlaying treats
            // it as not playing.
            TableEffect effect = animDef.createEffect(_effectParent);
            if (effect)
            {
                effect.init(this, animDef, info);
                if (effect.sePlayer != null)
                {
                    effect.sePlayer.sounds = _main.seManager;
                }

                effect.onFinished += onFinishedCallback;
            }
            _effect = effect;
        }

        /// <summary>
        /// Returns false when nothing was playing; otherwise destroys the effect object and forgets
        /// it.
        /// </summary>
        public bool stop()
        {
            if (isPlaying() == false) { return false; }

            Destroy(_effect.gameObject);
            _effect = null;
            return true;
        }

        /// <summary>
        /// Codes 1 to 3 pick enemy master, this card and target card. Any other value, including 0
        /// or a negative number, falls back to the self master.
        /// </summary>
        public Transform getPreviewTableTransform(int position)
        {
            switch (position)
            {
                case 1: return _enemyMasterTransform;
                case 2: return _thisCardTransform;
                case 3: return _targetCardTransform;
                default: return _selfMasterTransform;
            }
        }

        public Vector3 WorldToTablePosition(Vector3 worldPos)
        {
            return worldPos * _worldToTableScale;
        }

        public Vector3 TableToWorldPosition(Vector3 tablePos)
        {
            return tablePos / _worldToTableScale;
        }

        public void modifyColor(ColorTarget target, Color color)
        {

            if (isPlaying() == false) { return; }
            _effect.modifyColorTarget(target, color);
        }

        public void pause()
        {
            if (isPlaying() == false) { return; }
            _effect.pause();
        }

        public void resume()
        {

            if (isPlaying() == false) { return; }
            _effect.unpause();
        }

        /// <summary>
        /// Uses Unity's null check, so an effect whose object has been destroyed counts as not
        /// playing.
        /// </summary>
        public bool isPlaying() { return _effect && _effect.gameObject; }
        public bool isPaused() { return isPlaying() && _effect.state == Game.Animations.EffectState.Paused; }

        protected void Awake()
        {
            _main = InstanceFinder.findInstance<MainManager>(this);
        }

        private void Update()
        {
            if (isPaused()) { return; }
            if (isPlaying() == false) { return; }
            _effect.update(Time.deltaTime);
        }

        /// <summary>
        /// Stops before raising onFinished, so a listener that calls play again starts from an
        /// empty table.
        /// </summary>
        void onFinishedCallback(TableEffect effect)
        {
            stop();
            onFinished?.Invoke();
        }
    }
}
