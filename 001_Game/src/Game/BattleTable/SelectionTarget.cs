using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Marker over a chosen target, showing the order numbers (from 1) under which it was chosen in
    /// its child "Number", which follows the marker smoothly.
    /// </summary>
    public class SelectionTarget : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro _numberText;

        [SerializeField]
        private float _followSpeed = 10;

        private readonly List<int> _numbers = new List<int>();

        private void Awake()
        {
            _numberText = transform.Find("Number").GetComponent<TextMeshPro>();
        }

        public void addNumber(int number)
        {
            _numbers.Add(number);
            _numberText.text = string.Join(",", _numbers);
        }

        /// <summary>
        /// Moves the numbers along with the marker.
        /// </summary>
        public void updateNumberPosition(float deltaTime)
        {
            Transform number = _numberText.transform;
            number.position = Vector3.Lerp(number.position, transform.position, 1 - Mathf.Exp(-_followSpeed * deltaTime));
        }
    }
}
