using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Moves its object smoothly from a start position toward its parent's position: when the parent
    /// moves, or the object is put somewhere, the object glides there instead of jumping.
    /// </summary>
    public class PositionLerp : MonoBehaviour
    {
        [SerializeField]
        private float _speed = 10;

        private Vector3 _lastParentPosition;
        private bool _hasLastParentPosition;

        /// <summary>
        /// Makes the current position the start of the lerp, so the object does not glide in from
        /// an old position.
        /// </summary>
        public void setStartPositionToCurrent()
        {
            transform.localPosition = Vector3.zero;
            _lastParentPosition = transform.parent.position;
            _hasLastParentPosition = true;
        }

        private void Update()
        {
            Transform parent = transform.parent;
            if (!parent)
                return;
            // The parent's move since the last frame is taken back, so the object starts from
            // where it was shown.
            if (_hasLastParentPosition)
                transform.position -= parent.position - _lastParentPosition;
            _lastParentPosition = parent.position;
            _hasLastParentPosition = true;
            transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, 1 - Mathf.Exp(-_speed * Time.deltaTime));
        }
    }
}
