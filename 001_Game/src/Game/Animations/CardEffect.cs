/*
 * A card-type table effect that follows its source transform, raised by heightOffset along world
 * up, and can copy the source's scale.
 */
using UnityEngine;

namespace Game.Animations
{
    public class CardEffect : TableEffect
    {
        [Header("Card Effect")]
        [SerializeField] private bool _useSourceScale;

        protected override void updateAnim(float deltaTime)
        {
            if (sourceTransform)
            {
                transform.position = sourceTransform.position + Vector3.up * heightOffset;
                if (_useSourceScale)
                {
                    // The source's world scale is written as local scale, so the sizes match only
                    // when this object's parent is unscaled.
                    transform.localScale = sourceTransform.lossyScale;
                }
            }
        }
    }
}
