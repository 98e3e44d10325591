using System;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Moves its object smoothly from a start position toward its parent's position.
    /// </summary>
    public class PositionLerp : MonoBehaviour
    {
        /// <summary>
        /// Makes the current position the start of the lerp, so the object does not glide in from
        /// an old position.
        /// </summary>
        public void setStartPositionToCurrent()
        {
            throw new NotImplementedException();
        }
    }
}
