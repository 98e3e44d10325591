using System;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Marker over a chosen target, showing the order numbers (from 1) under which it was chosen.
    /// </summary>
    public class SelectionTarget : MonoBehaviour
    {
        public void addNumber(int number)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Moves the numbers along with the marker.
        /// </summary>
        public void updateNumberPosition(float deltaTime)
        {
            throw new NotImplementedException();
        }
    }
}
