/*
 * Lets the player fit gems from a save's inventory into the gem slots of a deck card, and take
 * them out again, by dragging. display loads the deck list and the inventory. Picking a deck card
 * that has slots fills _card and _slotGroups. Starting a drag creates a floating gem that follows
 * the pointer, and ending it drops the gem onto the slot under the pointer or onto empty space.
 * Each change updates the save's record of used gems and the gem set on the card definition, then
 * saves the data and the generated card pool and redraws the inventory and slots.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using TouhouCardEngine;
using Game.PVE;
using UI;

namespace Controllers
{
    /// <summary>
    /// 闯关模式的卡牌编辑Controller（PVECardEditor）：把宝石镶嵌到存档中卡牌的宝石槽里。
    /// </summary>
    internal class PVECardEditorCtrl : GameObjectCtrl<MainSceneCtrl>
    {
        [SerializeField]
        private PVECardEditor _ui;
        private string _dataName;
        /// <summary>
        /// dropGem changes this object in place before saving it under _dataName.
        /// </summary>
        private SaveData _saveData;
        /// <summary>
        /// 正在编辑的卡，它的宝石槽分组
        /// </summary>
        private CardDefine _card;
        /// <summary>
        /// Group indices reported by the UI callbacks index into this array; updateSlots rebuilds
        /// it after each change.
        /// </summary>
        private Game.PVE.CardGemSlotGroup[] _slotGroups;
        /// <summary>
        /// Null whenever no drag is in progress.
        /// </summary>
        private DraggingCardGem _draggingGem;

        /// <summary>
        /// 显示存档dataName（saveData）的卡牌编辑页。
        /// </summary>
        public async Task display(string dataName, SaveData saveData)
        {
            gameObject.SetActive(true);
            _dataName = dataName;
            _saveData = saveData;
            // With no card picked, dropGem returns early, so gems cannot be placed until
            // selectCard succeeds.
            _card = null;
            _ui.setCardSelected(false);
            _ui.updateDeck(await DeckCardViewData.fromDeck(saveData.deck, game));
            await updateInventory();
            _ui.displayDeckPage();
        }

        protected void Awake()
        {
            _ui.onCloseClicked += () =>
            {
                gameObject.SetActive(false);
                scene.pveRoom.openGamePage();
            };
            _ui.onDeckItemClicked += async (index, _) => await selectCard(index);
            _ui.onDeckItemPointerEnter += async (index, _) =>
                await game.ui.enterDeckListItem(_ui.deckCardList, _saveData.deck, index, game.card.getLocalCardPoolReferences());
            _ui.onDeckItemPointerExit += (index, _) => game.ui.exitDeckListItem(_ui.deckCardList);
            // The index is looked up in the save's current inventory when the drag starts, and its
            // view data is awaited before the floating gem appears.
            _ui.onInventoryGemBeginDrag += async (index, pointer) =>
                startDrag(_ui.getInventoryGem(index), await getGemViewData(_saveData.getInventoryGems()[index]), pointer);
            _ui.onSlotGemBeginDrag += async (group, index, pointer) =>
            {
                // Dragging an empty slot starts nothing.
                var gem = _slotGroups[group].getSlotAt(index).gem;
                if (gem != null)
                    startDrag(_ui.getSlotGem(group, index), await getGemViewData(gem), pointer);
            };
            _ui.onInventoryGemDrag += (index, pointer) => _draggingGem?.move(pointer.position);
            _ui.onSlotGemDrag += (group, index, pointer) => _draggingGem?.move(pointer.position);
            // A drag from the inventory has no source slot, so null is passed as fromSlot.
            _ui.onInventoryGemEndDrag += async (index, pointer) =>
                await dropGem(_saveData.getInventoryGems()[index], null, pointer);
            _ui.onSlotGemEndDrag += async (group, index, pointer) =>
                await dropGem(_slotGroups[group].getSlotAt(index).gem, _slotGroups[group].getSlotAt(index), pointer);
        }

        private async Task selectCard(int index)
        {
            // The clicked index is looked up in the deck items as ordered by
            // orderDeckItemsByLocalPools.
            var item = (await game.card.orderDeckItemsByLocalPools(_saveData.deck.cardList))[index];
            var card = game.card.getLocalCardDefine(item.cardRef);
            // Cards that are not found, or that have no slots, are ignored, and the current
            // selection stays.
            if (card == null || !PVEManager.cardDefineHasSlots(card))
                return;
            _card = card;
            await _ui.setCard(card, game.card);
            _ui.setCardSelected(true);
            await updateSlots();
            _ui.displayCardPage();
        }

        private void startDrag(UI.CardGem source, CardGemViewData viewData, PointerEventData pointer)
        {
            _draggingGem = _ui.createDraggingGem(viewData);
            _draggingGem.startDrag(source);
            _draggingGem.move(pointer.position);
        }

        /// <summary>
        /// 放下拖动的宝石：放到标签相符的宝石槽里（原来的宝石回到背包），从宝石槽拖到空处则取下。
        /// </summary>
        private async Task dropGem(Game.PVE.CardGem gem, Game.PVE.CardGemSlot fromSlot, PointerEventData pointer)
        {
            // The floating gem is released before any checks, so it disappears even when the drop
            // is refused.
            _draggingGem?.release();
            _draggingGem = null;
            if (gem == null || _card == null)
                return;
            var (group, index) = _ui.getHoveredGemSlotIndex(pointer);
            var toSlot = group >= 0 ? _slotGroups[group].getSlotAt(index) : null;
            // A drop onto its own slot is refused. So is a slot whose tags do not include every
            // tag of the gem; a gem with null tags has none and fits any slot. For example, gem
            // tags {a} fit slot tags {a, b}, but {a, c} do not.
            if (toSlot == fromSlot || (toSlot != null && !(gem.tags ?? new string[0]).All(t => toSlot.tags.Contains(t))))
                return;
            // The source slot is emptied first, then the target is filled; a gem already in the
            // target has its used mark removed by setSlotGem. If both slots are null, nothing
            // changes, but the data is still saved and redrawn.
            if (fromSlot != null)
                setSlotGem(fromSlot, null);
            if (toSlot != null)
                setSlotGem(toSlot, gem);
            _ui.resetDragging();
            // Saves the data first, then the generated card pool for the same dataName.
            await game.pve.saveData(_dataName, _saveData);
            await game.pve.saveGeneratedCardPool(_dataName);
            await updateInventory();
            await updateSlots();
        }

        private void setSlotGem(Game.PVE.CardGemSlot slot, Game.PVE.CardGem gem)
        {
            // Keeps the save's used-gem record in step with the slot: the old gem's id is removed
            // and the new gem's id is added.
            if (slot.gem != null)
                _saveData.removeUsedGem(slot.gem.id);
            if (gem != null)
                _saveData.addUsedGem(gem.id);
            slot.setGem(gem);
            // Also writes the gem onto the card definition at the slot's index.
            PVEManager.setCardDefineInsertedGem(_card, slot.index, gem);
        }

        private async Task updateInventory()
        {
            var gems = _saveData.getInventoryGems();
            var viewDatas = new CardGemViewData[gems.Length];
            for (int i = 0; i < gems.Length; i++)
                viewDatas[i] = await getGemViewData(gems[i]);
            _ui.updateGemInventory(viewDatas);
        }

        private async Task updateSlots()
        {
            // A card with no slot data gets an empty array, so the loops and callbacks see zero
            // groups.
            _slotGroups = PVEManager.getCardDefineSlots(_saveData, _card) ?? new Game.PVE.CardGemSlotGroup[0];
            var viewDatas = new CardGemSlotGroupViewData[_slotGroups.Length];
            for (int i = 0; i < _slotGroups.Length; i++)
            {
                var slots = _slotGroups[i].slots;
                var slotViewDatas = new CardGemSlotViewData[slots.Length];
                for (int j = 0; j < slots.Length; j++)
                    slotViewDatas[j] = new CardGemSlotViewData { gemViewData = await getGemViewData(slots[j].gem) };
                viewDatas[i] = new CardGemSlotGroupViewData { slotsViewData = slotViewDatas };
            }
            _ui.updateGemSlot(viewDatas);
        }

        /// <summary>
        /// 宝石显示为它的卡牌的名字与图片，没有宝石则为空。
        /// </summary>
        private async Task<CardGemViewData> getGemViewData(Game.PVE.CardGem gem)
        {
            if (gem == null)
                return new CardGemViewData { isEmpty = true };
            var poolRef = game.card.getLocalCardPoolReference(gem.cardRef.cardPoolId);
            return new CardGemViewData
            {
                name = game.card.getCardName(poolRef, gem.cardRef.defineId),
                image = await game.card.loadCardImage(poolRef, gem.cardRef.defineId),
            };
        }
    }
}
