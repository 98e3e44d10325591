/*
 * Tracks which gem sits in each numbered, tagged slot and passes add and remove notifications
 * upward. A CardGemSlot raises its own events when setGem changes its gem. A CardGemSlotGroup
 * subscribes to the slots placed in its array and re-raises those events with the slot's array
 * position, so listeners on the group learn which position changed.
 */
using System;
using TouhouCardEngine;
using TouhouHeartstone;
using UnityEngine;

namespace Game.PVE {
    public class CardGemSlot {
        CardGem _gem;

        int _index;
        string[] _tags;

        public CardGemSlot(int index, string[] tags) {
            _index = index;
            _tags = tags;
        }

        public void setGem(CardGem gem) {
            // Setting the same gem again raises no events, and neither does setting null on an
            // empty slot.
            if (_gem == gem) return;
            // Replacing a gem raises the remove event and then the add event; the field is cleared
            // first, so remove handlers see gem as null.
            if (_gem != null) {
                _gem = null;
                removeGem();
            }

            if (gem != null) {
                _gem = gem;
                addGem(_gem);
            }
        }

        void addGem(CardGem gem) {
            onAddGem?.Invoke(this, gem);
        }

        void removeGem() {
            onRemoveGem?.Invoke(this);
        }

        public CardGem gem => _gem;

        /// <summary>
        /// 当前插槽的位置。
        /// </summary>
        public int index => _index;

        /// <summary>
        /// 当前插槽对应宝石的tags。
        /// </summary>
        public string [] tags => _tags;

        /// <summary>
        /// 插槽被宝石放入。
        /// </summary>
        public event Action<CardGemSlot, CardGem> onAddGem;

        /// <summary>
        /// 插槽中的宝石被移除。
        /// </summary>
        public event Action<CardGemSlot> onRemoveGem;
    }

    public class CardGemSlotGroup {
        CardGemSlot [] _slots;
        int _effectIndex;
        public CardGemSlotGroup(int effectIndex, int count) {
            _effectIndex = effectIndex;
            _slots = new CardGemSlot[count];
        }

        /// <summary>
        /// The previous slot is unhooked before the new one is hooked, so a replaced slot no longer
        /// feeds this group's events. The index must be below the count given to the constructor,
        /// or the array access throws.
        /// </summary>
        public void setSlotAt(int index, CardGemSlot slot) {
            var oldSlot = _slots [index];
            if (oldSlot != null) {
                oldSlot.onAddGem -= onAddGemCallback;
                oldSlot.onRemoveGem -= onRemoveGemCallback;
            }
            _slots [index] = slot;
            if (slot != null) {
                slot.onAddGem += onAddGemCallback;
                slot.onRemoveGem += onRemoveGemCallback;
            }
        }

        public CardGemSlot getSlotAt(int index) {
            return _slots [index];
        }

        void onAddGemCallback(CardGemSlot slot, CardGem gem) {
            // The position is found with Array.IndexOf rather than taken from the slot's own
            // index, so if one slot sits at two positions, the first is reported.
            onAddGem?.Invoke(this, Array.IndexOf(_slots, slot), gem);
        }

        void onRemoveGemCallback(CardGemSlot slot) {
            onRemoveGem?.Invoke(this, Array.IndexOf(_slots, slot));
        }

        public CardGemSlot[] slots => _slots;

        /// <summary>
        /// 整组插槽尝试附加效果的index。
        /// </summary>
        public int effectIndex => _effectIndex;

        /// <summary>
        /// 插槽被宝石放入。
        /// </summary>
        public event Action<CardGemSlotGroup, int, CardGem> onAddGem;

        /// <summary>
        /// 插槽中的宝石被移除。
        /// </summary>
        public event Action<CardGemSlotGroup, int> onRemoveGem;
    }
}
