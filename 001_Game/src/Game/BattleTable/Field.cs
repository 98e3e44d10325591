using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
    /// <summary>
    /// A player's row of servants, in order. Relays the pointer and drag events of its servants with
    /// the field. New servants are copies of its inactive child "Template"; they stand in a row
    /// along x, leaving a gap at the preview position.
    /// </summary>
    public class Field : MonoBehaviour
    {
        [SerializeField]
        private Servant _template;

        [SerializeField]
        private float _spacing = 2;

        private int _previewPosition = -1;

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

        private void Awake()
        {
            _template = transform.Find("Template").GetComponent<Servant>();
        }

        public Servant addServant()
        {
            return insertServant(_servants.Count);
        }

        public Servant insertServant(int position)
        {
            Servant servant = Instantiate(_template, transform);
            servant.gameObject.SetActive(true);
            servant.onClick += (s, e) => onServantClick?.Invoke(s, this, e);
            servant.onBeginDrag += (s, e) => onServantBeginDrag?.Invoke(s, this, e);
            servant.onDrag += (s, e) => onServantDrag?.Invoke(s, this, e);
            servant.onEndDrag += (s, e) => onServantEndDrag?.Invoke(s, this, e);
            servant.onPointerEnter += (s, e) => onServantPointerEnter?.Invoke(s, this, e);
            servant.onPointerExit += (s, e) => onServantPointerExit?.Invoke(s, this, e);
            servant.onPointerUp += (s, e) => onServantPointerUp?.Invoke(s, this, e);
            _servants.Insert(Mathf.Clamp(position, 0, _servants.Count), servant);
            return servant;
        }

        /// <summary>
        /// Returns false when the servant is not on this field. The caller destroys it.
        /// </summary>
        public bool removeServant(Servant servant, bool immediate)
        {
            if (!_servants.Remove(servant))
                return false;
            if (immediate)
                servant.gameObject.SetActive(false);
            return true;
        }

        public void clear()
        {
            foreach (Servant servant in _servants)
                servant.destroy();
            _servants.Clear();
            _previewPosition = -1;
        }

        /// <summary>
        /// Opens a gap at position for a servant about to be played; -1 closes it.
        /// </summary>
        public void setPreviewPosition(int position)
        {
            _previewPosition = position;
        }

        /// <summary>
        /// Puts each servant at its place in the row.
        /// </summary>
        internal void align()
        {
            int slots = _servants.Count + (_previewPosition >= 0 ? 1 : 0);
            for (int i = 0; i < _servants.Count; i++)
            {
                int slot = _previewPosition >= 0 && i >= _previewPosition ? i + 1 : i;
                _servants[i].transform.localPosition = new Vector3((slot - (slots - 1) / 2f) * _spacing, 0, 0);
            }
        }
    }
}
