using MukioI18n;
using TMPro;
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

        [SerializeField]
        private TextMeshPro _damageText;

        [TranslateMsg("疲劳时显示的伤害（{0}：伤害值）")]
        public const string FATIGUE_DAMAGE = "疲劳！受到{0}点伤害";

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
            _damageText = transform.Find("PositionLerp/DamageText").GetComponent<TextMeshPro>();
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
            _damageText.text = lang._(FATIGUE_DAMAGE, damage);
        }
    }
}
