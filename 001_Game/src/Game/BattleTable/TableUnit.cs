using UI;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// A card shown on the table (hand card, servant, master, item, skill, secret). Binds its
    /// animator on this object and its position lerp child in Awake.
    /// </summary>
    public abstract class TableUnit : MonoBehaviour
    {
        public SimpleAnim onSetDefine;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private PositionLerp _positionLerp;

        [SerializeField]
        private float _height = 3;

        public Animator animator => _animator;

        public PositionLerp positionLerp => _positionLerp;

        protected virtual void Awake()
        {
            autoBind();
        }

        public virtual void autoBind()
        {
            _animator = GetComponent<Animator>();
            _positionLerp = transform.Find("PositionLerp").GetComponent<PositionLerp>();
        }

        /// <summary>
        /// Height of the unit's card on the table, in its local units.
        /// </summary>
        public virtual float getHeight()
        {
            return _height;
        }
    }
}
