/*
 * A camera-type table effect that snaps its position to its source transform on each update when a
 * source exists.
 */
using UnityEngine;

namespace Game.Animations
{
    public class CameraEffect : TableEffect
    {
        protected override void updateAnim(float deltaTime)
        {
            if (sourceTransform)
            {
                transform.position = sourceTransform.position;
            }
        }
    }

}
