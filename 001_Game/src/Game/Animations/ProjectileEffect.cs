/*
 * Moves a projectile from the source to the destination along a path shaped by two curves.
 * _flyCurve sets progress along the line, and _offsetCurve sets a sideways displacement turned 90
 * degrees in table space. init picks a per-instance random value and activates one random particle
 * variant. Optional roots are pinned to the launch and hit points, and one root is turned toward
 * the target.
 */
using System;
using UnityEngine;

namespace Game.Animations
{
    public class ProjectileEffect : TableEffect
    {
        [Header("Projectile")]
        [SerializeField] private AnimationCurve _flyCurve = AnimationCurve.Linear(0, 0, 1, 1);
        [SerializeField] private ParticleSystem.MinMaxCurve _offsetCurve = new ParticleSystem.MinMaxCurve(1, AnimationCurve.Constant(0, 1, 0));
        [SerializeField] private float _flyStartDistance;
        [SerializeField] private float _flyEndDistance;
        [SerializeField] private GameObject[] _randomParticles;
        [SerializeField] private Transform _positionRoot;
        [SerializeField] private Transform _rotationRoot;
        [SerializeField] private Transform _onLaunchRoot;
        [SerializeField] private Transform _onHitRoot;
        [SerializeField] private bool _faceToTarget = true;

        /// <summary>
        /// Fixed once in init, so each frame samples the same blend between the offset curve's min
        /// and max.
        /// </summary>
        private float _randomValue;

        public override void init(IVFXTable table, AnimationDefine define, VisualEffectInfo info)
        {
            base.init(table, define, info);

            _randomValue = UnityEngine.Random.Range(0f, 1f);

            if (_randomParticles != null && _randomParticles.Length > 0)
            {
                // The integer Random.Range excludes its upper bound, so the index lies in
                // 0..Length-1 and exactly one variant stays active.
                var index = UnityEngine.Random.Range(0, _randomParticles.Length);
                for (int i = 0; i < _randomParticles.Length; i++)
                {
                    var go = _randomParticles[i];
                    go.SetActive(i == index);
                }
            }
        }

        protected override void updateAnim(float deltaTime)
        {
            var fromPos = (sourceTransform ? sourceTransform.position : Vector3.zero) + Vector3.up * heightOffset;
            var toPos = (destTransform ? destTransform.position : fromPos) + Vector3.up * heightOffset;

            var dis = toPos - fromPos;
            var disDir = dis.normalized;
            var offsetDir = disDir;
            // In test mode the sideways direction is disTo rotated about world Y. Otherwise it is
            // rotated in the table's frame and converted back, so the sideways offset follows the
            // table's orientation.
            if (isTestMode())
            {
                offsetDir = Quaternion.Euler(0, 90, 0) * offsetDir;
            }
            else
            {
                var tableFrom = table.WorldToTablePosition(fromPos);
                offsetDir = table.WorldToTablePosition(fromPos + disDir) - tableFrom;
                offsetDir = Quaternion.Euler(0, 90, 0) * offsetDir;
                offsetDir = table.TableToWorldPosition(tableFrom + offsetDir) - fromPos;
            }
            var currentTime = time;
            // Example: a distance of 10 with _flyStartDistance 1 and _flyEndDistance 2 gives a
            // travel distance of 7. A fly-curve value of 0.5 then puts the projectile 4.5 from the
            // source. Both curves take time directly, and the offset scales with the travel
            // distance.
            var travelDist = dis.magnitude - _flyStartDistance - _flyEndDistance;
            var flyDist = _flyCurve.Evaluate(currentTime) * travelDist + _flyStartDistance;
            var offsetDist = _offsetCurve.Evaluate(currentTime, _randomValue) * travelDist;
            var position = fromPos + disDir * flyDist + offsetDir * offsetDist;

            if (_onLaunchRoot != null)
            {
                _onLaunchRoot.position = fromPos;
                // Only on the frame where time is exactly 0, the launch root faces the position
                // predicted one deltaTime later.
                if (currentTime == 0)
                {
                    var nextTime = deltaTime;
                    var nextDist = _flyCurve.Evaluate(nextTime) * travelDist + _flyStartDistance;
                    var nextOffset = _offsetCurve.Evaluate(nextTime, _randomValue) * travelDist;
                    var nextPos = fromPos + disDir * nextDist + offsetDir * nextOffset;
                    _onLaunchRoot.transform.forward = (nextPos - fromPos).normalized;
                }
            }
            if (_positionRoot)
            {
                // The world position is converted into the root's parent space, then shifted by
                // rootObj's local position.
                _positionRoot.localPosition = _positionRoot.parent.InverseTransformPoint(position) + rootObj.transform.localPosition;
            }
            else
            {
                transform.position = position;
            }
            if (_onHitRoot != null)
            {
                _onHitRoot.position = toPos;
            }
            if (_faceToTarget)
            {
                if (_rotationRoot)
                {
                    // Rotation is set in the rotation root's local space, so it is relative to
                    // that root's parent.
                    _rotationRoot.localRotation = Quaternion.LookRotation(dis);
                }
                else
                {
                    // Skipped when source and destination coincide, because a zero vector has no
                    // direction.
                    if (dis != Vector3.zero)
                    {
                        transform.forward = dis.normalized;
                    }
                }
            }
        }
    }

}
