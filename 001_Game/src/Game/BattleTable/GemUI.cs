using System;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Shows a player's gems: how many are left this turn and the maximum.
    /// </summary>
    public class GemUI : MonoBehaviour
    {
        public void setGem(int value)
        {
            throw new NotImplementedException();
        }

        public void setMaxGem(int value)
        {
            throw new NotImplementedException();
        }
    }
}
