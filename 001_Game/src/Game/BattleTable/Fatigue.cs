using System;
using UI;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// The fatigue popup shown over a deck, with the damage taken.
    /// </summary>
    public class Fatigue : MonoBehaviour
    {
        public SimpleAnim onFatigue;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private PositionLerp _positionLerp;

        public Animator animator => _animator;

        public PositionLerp positionLerp => _positionLerp;

        private void Awake()
        {
            autoBind();
        }

        public void autoBind()
        {
            _animator = GetComponent<Animator>();
            _positionLerp = transform.Find("PositionLerp").GetComponent<PositionLerp>();
        }

        public void setActive(bool value)
        {
            base.gameObject.SetActive(value);
        }

        /// <summary>
        /// Shows the fatigue damage, with its text in the current language.
        /// </summary>
        public void setDamage(int damage, LangManager lang)
        {
            throw new NotImplementedException();
        }
    }
}
