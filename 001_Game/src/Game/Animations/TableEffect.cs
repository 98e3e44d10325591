using System;
using System.Collections.Generic;
using Game.BattleTable;
using UnityEngine;

namespace Game.Animations
{
    /// <summary>
    /// A visual effect on the table, made from an AnimationDefine. Its owner calls update each
    /// frame until isFinished; subclasses place the effect in updateAnim, between the source and
    /// destination transforms.
    /// </summary>
    public abstract class TableEffect : MonoBehaviour
    {
        [SerializeField]
        private float _heightOffset;

        [SerializeField]
        private GameObject _rootObj;

        [SerializeField]
        private TableSEPlayer _sePlayer;

        /// <summary>
        /// Height above its anchor at which the effect is placed, in world units.
        /// </summary>
        public float heightOffset => _heightOffset;

        /// <summary>
        /// The root of the effect's visible objects.
        /// </summary>
        public GameObject rootObj => _rootObj;

        /// <summary>
        /// Plays the effect's sounds; may be null.
        /// </summary>
        public TableSEPlayer sePlayer => _sePlayer;

        public IVFXTable table { get; protected set; }

        public AnimationDefine define { get; protected set; }

        public Transform sourceTransform { get; set; }

        public Transform destTransform { get; set; }

        /// <summary>
        /// Seconds the effect has played.
        /// </summary>
        public float time { get; protected set; }

        /// <summary>
        /// Seconds the effect plays.
        /// </summary>
        public float duration { get; protected set; }

        public EffectState state { get; protected set; }

        public event Action<TableEffect> onFinished;

        public virtual void init(IVFXTable table, AnimationDefine define, VisualEffectInfo info)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Places the effect for the current time.
        /// </summary>
        protected abstract void updateAnim(float deltaTime);

        public void update(float deltaTime)
        {
            throw new NotImplementedException();
        }

        public bool isFinished()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lets the effect play out its end and finish.
        /// </summary>
        public void end()
        {
            throw new NotImplementedException();
        }

        public void pause()
        {
            throw new NotImplementedException();
        }

        public void unpause()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// True when the effect plays outside a battle table, e.g. in the editor's preview.
        /// </summary>
        public bool isTestMode()
        {
            throw new NotImplementedException();
        }

        public void modifyColors(IEnumerable<ColorModifyData> modifies)
        {
            throw new NotImplementedException();
        }

        public void modifyColorTarget(ColorTarget target, Color color)
        {
            throw new NotImplementedException();
        }
    }
}
