using System.Collections;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Moves a table card to the position of target and scales it to targetScale, timed by curve:
    /// the curve's value from 0 to 1 is the share of the way done, its last key the duration.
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

        protected override IEnumerator play(BattleTableManager table)
        {
            if (!_card || !_target)
                yield break;
            Vector3 startPosition = _card.transform.position;
            Vector3 startScale = _card.transform.localScale;
            float duration = _curve.length > 0 ? _curve[_curve.length - 1].time : 0;
            float time = 0;
            while (true)
            {
                float t = _curve.Evaluate(time);
                _card.transform.position = Vector3.Lerp(startPosition, _target.position, t);
                _card.transform.localScale = Vector3.Lerp(startScale, _targetScale, t);
                if (time >= duration)
                    yield break;
                yield return null;
                if (!_card || !_target)
                    yield break;
                time += _deltaTime;
            }
        }
    }
}
