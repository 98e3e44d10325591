/*
 * Draws a beam from the source to the destination, with both ends raised by heightOffset. With a
 * ToonLaser assigned, it sets the beam's end points and starts its dissolve near the end of the
 * duration. Without one, it places and aims this transform itself and moves the hit marker onto
 * the target.
 */
using UnityEngine;

namespace Game.Animations
{
    public class LaserEffect : TableEffect
    {
        [SerializeField] private float _decayDuration = .5f;
        [SerializeField] private ToonLaser _laser;
        [SerializeField] private Transform _onHit;

        protected override void updateAnim(float deltaTime)
        {
            // A missing source falls back to the world origin, and a missing destination falls
            // back to the start point.
            var fromPos = (sourceTransform ? sourceTransform.position : Vector3.zero) + Vector3.up * heightOffset;
            var toPos = (destTransform ? destTransform.position : fromPos) + Vector3.up * heightOffset;
            if (_laser != null)
            {
                _laser.SetStartPoint(fromPos);
                _laser.SetEndPoint(toPos);
                // For example, with duration 2 and _decayDuration 0.5, the dissolve begins once
                // time passes 1.5. DisablePrepare is called only while startDissovle is false.
                if (this.time > this.duration - this._decayDuration)
                {
                    if (!_laser.startDissovle)
                    {
                        _laser.DisablePrepare();
                    }
                }
            }
            else
            {
                transform.position = fromPos;
                transform.LookAt(toPos);
                if (_onHit != null)
                {
                    _onHit.position = toPos;
                }
            }
        }

    }

}
