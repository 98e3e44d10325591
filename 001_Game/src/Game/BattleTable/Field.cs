using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
    /// <summary>
    /// A player's row of servants, in order. Relays the pointer and drag events of its servants with
    /// the field.
    /// </summary>
    public class Field : MonoBehaviour
    {
        private List<Servant> _servants = new List<Servant>();

        public int Count => _servants.Count;

        public Servant this[int index] => _servants[index];

        public bool Contains(Servant servant)
        {
            return _servants.Contains(servant);
        }

        public event Action<Servant, Field, PointerEventData> onServantClick;

        public event Action<Servant, Field, PointerEventData> onServantBeginDrag;

        public event Action<Servant, Field, PointerEventData> onServantDrag;

        public event Action<Servant, Field, PointerEventData> onServantEndDrag;

        public event Action<Servant, Field, PointerEventData> onServantPointerEnter;

        public event Action<Servant, Field, PointerEventData> onServantPointerExit;

        public event Action<Servant, Field, PointerEventData> onServantPointerUp;

        public Servant addServant()
        {
            throw new NotImplementedException();
        }

        public Servant insertServant(int position)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns false when the servant is not on this field.
        /// </summary>
        public bool removeServant(Servant servant, bool immediate)
        {
            throw new NotImplementedException();
        }

        public void clear()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Opens a gap at position for a servant about to be played; -1 closes it.
        /// </summary>
        public void setPreviewPosition(int position)
        {
            throw new NotImplementedException();
        }
    }
}
