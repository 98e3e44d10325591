using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Moves a table card to the position of target and scales it to targetScale, timed by curve.
    /// </summary>
    public class CardTransAnim : TableAnimation
    {
        private TableCard _card;
        private Transform _target;
        private Vector3 _targetScale;
        private AnimationCurve _curve;

        public CardTransAnim(TableCard card, Transform target, Vector3 targetScale, AnimationCurve curve)
        {
            _card = card;
            _target = target;
            _targetScale = targetScale;
            _curve = curve;
        }
    }
}
