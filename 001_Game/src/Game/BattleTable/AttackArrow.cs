using System;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// The arrow drawn while a target is chosen.
    /// </summary>
    public class AttackArrow : MonoBehaviour
    {
        public void setActive(bool value)
        {
            base.gameObject.SetActive(value);
        }

        /// <summary>
        /// Draws the arrow between two table positions.
        /// </summary>
        public void connect(BattleTableManager table, Vector3 from, Vector3 to)
        {
            throw new NotImplementedException();
        }
    }
}
