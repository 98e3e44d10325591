using System;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// The secrets shown above a master. Relays the pointer enter and exit of its secrets.
    /// </summary>
    public class HeadSlots : MonoBehaviour
    {
        public event Action<Secret, HeadSlots> onItemPointerEnter;

        public event Action<Secret, HeadSlots> onItemPointerExit;

        /// <summary>
        /// Makes a new secret view for these slots; addItem puts it in place.
        /// </summary>
        public Secret createItem()
        {
            throw new NotImplementedException();
        }

        public void addItem(Secret item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns false when the secret is not in these slots.
        /// </summary>
        public bool removeItem(Secret item)
        {
            throw new NotImplementedException();
        }
    }
}
