using UnityEngine;

namespace UI
{
    /// <summary>
    /// The line drawn between two ports of the node graph. It follows its two ends, which are
    /// objects in the graph, and fades from the output's color to the input's.
    /// </summary>
    public class ActionNodeGraphLine : MonoBehaviour
    {
        [SerializeField]
        private Transform _from;
        [SerializeField]
        private Transform _to;
        [SerializeField]
        private Color _color = Color.white;
        [SerializeField]
        private Color _targetColor = Color.white;
        /// <summary>
        /// The line's two ends in its own space, from the output to the input.
        /// </summary>
        [SerializeField]
        private Vector3[] _points = new Vector3[2];

        public void setPosition(GameObject from, GameObject to)
        {
            _from = from.transform;
            _to = to.transform;
            UpdatePoints();
        }

        public void SetColor(Color color, Color targetColor)
        {
            _color = color;
            _targetColor = targetColor;
            UpdatePoints();
        }

        /// <summary>
        /// Redraws the line between the current positions of its two ends.
        /// </summary>
        public void UpdatePoints()
        {
            if (_from == null || _to == null)
                return;
            _points[0] = transform.InverseTransformPoint(_from.position);
            _points[1] = transform.InverseTransformPoint(_to.position);
        }
    }
}
