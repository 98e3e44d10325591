/*
 * Keeps an effect stretched between a source and a destination transform on each animation step:
 * it sits at the source, faces the destination and, if enabled, scales with the distance.
 */
using UnityEngine;

namespace Game.Animations
{
    public class VectorEffect : TableEffect
    {
        [Header("Scaling")]
        [SerializeField]
        private bool _scaleByDistance;
        [SerializeField]
        private Vector3 _scaleFactors = Vector3.zero;

        [SerializeField]
        private Vector3 _scaleMultiplier = Vector3.one;

        [SerializeField]
        private Transform _scaleRoot;

        protected override void updateAnim(float deltaTime)
        {
            // A missing source counts as the origin and a missing destination counts as the
            // source, which gives zero distance.
            Vector3 sourcePos = sourceTransform ? sourceTransform.position : Vector3.zero;
            Vector3 destPos = destTransform ? destTransform.position : sourcePos;
            Vector3 delta = destPos - sourcePos;

            transform.position = sourcePos;
			transform.forward = delta.normalized;

            if (_scaleByDistance)
            {
                float distance = delta.magnitude;
                // Each axis blends from 1 toward distance times that axis's multiplier by that
                // axis's factor: distance 4, multiplier 1 and factor 0.5 give 2.5, and factor 0
                // keeps 1.
                float x = Mathf.Lerp(1, distance * _scaleMultiplier.x, _scaleFactors.x);
                float y = Mathf.Lerp(1, distance * _scaleMultiplier.y, _scaleFactors.y);
                float z = Mathf.Lerp(1, distance * _scaleMultiplier.z, _scaleFactors.z);
                Vector3 scale = new Vector3(x, y, z);

                // 只改变目标物体的大小
                if (_scaleRoot) _scaleRoot.localScale = scale;
                // 当无目标物体时，改变自己的大小
                else transform.localScale = scale;
            }
        }
    }
}
