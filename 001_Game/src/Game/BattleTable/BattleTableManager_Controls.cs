/*
 * Maps engine cards to their table visuals and keeps those visuals in sync. Registries by card id
 * hold servants, secrets, hand items, moving cards and mulligan items, while masters, skills and
 * items are found by comparing ids with the players' current cards. updateCardBySnapshot tries
 * each kind in turn to route a snapshot to the visual showing it. The create, set and remove
 * methods build UI objects, fill them from cached descriptors and mark highlights dirty for
 * Update. Deck and grave id lists change only through the add and remove methods here, which also
 * refresh an open pile panel and deck tip.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI;
using TouhouCardEngine;
using Card = TouhouCardEngine.Card;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
    public partial class BattleTableManager
    {
        #region Card Highlight

        /// <summary>
        /// Dirty flags let many changes in one frame cost a single highlight pass in Update; a full
        /// refresh replaces the per-card set.
        /// </summary>
        private bool _allControlDirty;
        private HashSet<int> _controlDirtyCards = new HashSet<int>();

        public void setAllCardHighlightDirty()
        {
            _allControlDirty = true;
        }

        public void setCardHighlightDirty(ICardData card)
        {
            if (card == null)
            {
                return;
            }

            setCardHighlightDirty(card.id);
        }

        public void setCardHighlightDirty(int cardId)
        {
            _controlDirtyCards.Add(cardId);
        }

        #endregion

        /// <summary>
        /// Card id mapped to visual; getCard for servants, hands, secrets and mulligan items
        /// searches these linearly by value.
        /// </summary>
        private Dictionary<int, Servant> cardServantDic = new Dictionary<int, Servant>();
        private Dictionary<int, Secret> cardSecretDic = new Dictionary<int, Secret>();
        private Dictionary<int, HandItem> cardHandDic = new Dictionary<int, HandItem>();
        /// <summary>
        /// Card id mapped to mulligan dialog item; setInitCard overwrites an existing mapping.
        /// </summary>
        private Dictionary<int, CardUIItem> initDic = new Dictionary<int, CardUIItem>();

        /// <summary>
        /// Routes a snapshot to the first visual that currently shows the card, in this order:
        /// servant, master, secret, item, skill, hand, moving card. A card only in a deck or grave
        /// just refreshes its descriptor and an open pile panel; a card with no visual is ignored.
        /// </summary>
        public void updateCardBySnapshot(CardSnapshot card)
        {
            if (tryGetServant(card, out Servant servant))
            {
                setServant(servant, card);
                return;
            }

            if (tryGetMaster(card, out Master master))
            {
                setMaster(master, card);
                return;
            }

            if (tryGetSecret(card, out Secret secret))
            {
                setSecret(secret, card);
                return;
            }

            if (tryGetItem(card, out Item item))
            {
                setItem(item, card);
                return;
            }

            if (tryGetSkill(card, out Skill skill))
            {
                setSkill(skill, card);
                return;
            }

            if (tryGetHand(card, out HandItem handItem))
            {
                setCard(handItem.card, card);
                return;
            }

            if (tryGetMovingCard(card, out TableCard movingCard))
            {
                setCard(movingCard, card);
                return;
            }

            // Deck and grave cards have no visual of their own, so only their descriptor and the
            // panel listing them change.
            if (tryGetDeckOfCard(card, out Deck deck))
            {
                updateCardDescriptor(card);
                updateDeckPanel(deck);
            }
            else if (tryGetGraveOfCard(card, out Deck grave))
            {
                updateCardDescriptor(card);
                updateDeckPanel(grave);
            }
        }

        #region Controls

        public void startLocalTurn()
        {
            isLocalTurn = true;
            setAllCardHighlightDirty();
        }

        /// <summary>
        /// Ending the local turn cancels any card use or target selection in progress.
        /// </summary>
        public void endLocalTurn()
        {
            isLocalTurn = false;
            resetUse();
        }

        public void completeMulligan()
        {
            _mulliganFinished = true;
        }
        
        public void initMaster(Master master)
        {
            master.setLifeColor(PropertyNumberColor.White);
            master.setShackle(false);
            master.setStealth(false);
            master.setHighlight(false);
            master.setAttackDisplay(false);
            master.setAttack(0);
            master.setArmorDisplay(false);
            master.reset();
        }

        /// <summary>
        /// A null card is looked up as id 0.
        /// </summary>
        public bool tryGetMaster(ICardData card, out Master master)
        {
            return tryGetMaster(card != null ? card.id : 0, out master);
        }

        /// <summary>
        /// Compares against both players' current master cards, so it follows a master change
        /// without any registry.
        /// </summary>
        public bool tryGetMaster(int cardId, out Master master)
        {
            if (THHPlayer.getMaster(player).id == cardId)
            {
                master = table.SelfMaster;
                return true;
            }

            if (THHPlayer.getMaster(THHGame.getOpponent(game, player)).id == cardId)
            {
                master = table.EnemyMaster;
                return true;
            }

            master = null;
            return false;
        }

        public int getMasterItemAttack(ICardData card)
        {
            return getMasterItemAttack(card.id);
        }

        public int getMasterItemAttack(int cardId)
        {
            return getMasterItemAttack(getCardDescriptor(cardId));
        }

        /// <summary>
        /// The equipped item's attack counts toward the master's base only while the master's owner
        /// is the current animation player; otherwise the bonus is 0. Example: a master with base
        /// attack 0 and a 2-attack item shows 2 in white on its owner's turn.
        /// </summary>
        public int getMasterItemAttack(CardDescriptor masterDesc)
        {
            Player owner = masterDesc.getOwner();

            if (currentAnimPlayer == owner)
            {
                var itemDesc = (owner == player)
                    ? _selfItemDesc
                    : _enemyItemDesc;
                if (itemDesc == null)
                {
                    return 0;
                }

                return itemDesc.getAttack();
            }

            return 0;
        }

        public void setMaster(Master master, CardSnapshot card)
        {
            setMaster(master, updateCardDescriptor(card));
        }

        /// <summary>
        /// async void: numbers and flags update at once, the image once the sprite has loaded, and
        /// only then is the highlight marked dirty.
        /// </summary>
        public async void setMaster(Master master, CardDescriptor desc)
        {
            int life = desc.getCurrentLife();
            int maxLife = desc.getLife();
            master.setLife(life);

            // Life colour: red when damaged, green when max life is above the define's base life,
            // otherwise white. Example: 25 of 30 is red even if 30 is above base.
            PropertyNumberColor lifeColor = life < maxLife
                ? PropertyNumberColor.Red
                : (maxLife > CardDefineHelper.getLife(desc.define)
                    ? PropertyNumberColor.Green
                    : PropertyNumberColor.White);
            master.setLifeColor(lifeColor);

            int attack = desc.getAttack();
            master.setAttackDisplay(attack > 0);
            master.setAttack(attack);

            PropertyNumberColor attackColor = attack > CardDefineHelper.getAttack(desc.define) + getMasterItemAttack(desc)
                ? PropertyNumberColor.Green
                : PropertyNumberColor.White;
            master.setAttackColor(attackColor);

            int armor = desc.getArmor();
            master.setArmorDisplay(armor > 0);
            master.setArmor(armor);
            master.setShield(desc.hasShield);
            master.setStealth(desc.isStealth);
            master.setShackle(desc.isFrozen);

            Sprite sprite = await loadCardImage(desc);
            master.setImageSprite(sprite);

            setCardHighlightDirty(desc.id);
        }

        public Card getCard(Master master)
        {
            if (master == table.SelfMaster)
            {
                return THHPlayer.getMaster(player);
            }

            return THHPlayer.getMaster(THHGame.getOpponent(game, player));
        }

        public bool tryGetSkill(ICardData card, out Skill skill)
        {
            return tryGetSkill(card != null ? card.id : 0, out skill);
        }

        public bool tryGetSkill(int cardId, out Skill skill)
        {
            // ?. covers a player without a skill; the resulting null never equals cardId.
            if (cardId == THHPlayer.getSkill(player)?.id)
            {
                skill = table.SelfSkill;
                return true;
            }

            if (cardId == THHPlayer.getSkill(THHGame.getOpponent(game, player))?.id)
            {
                skill = table.EnemySkill;
                return true;
            }

            skill = null;
            return false;
        }

        public void setSkill(Skill skill, CardSnapshot card)
        {
            setSkill(skill, updateCardDescriptor(card));
        }

        /// <summary>
        /// Cost colour: red above the define's cost, green below it, white when equal.
        /// </summary>
        public async void setSkill(Skill skill, CardDescriptor desc)
        {
            skill.setOpen(!desc.isUsed);
            int cost = desc.getCost();
            int initCost = CardDefineHelper.getCost(desc.define);
            PropertyNumberColor color = cost > initCost
                ? PropertyNumberColor.Red
                : (cost < initCost
                    ? PropertyNumberColor.Green
                    : PropertyNumberColor.White);
            skill.setCost(cost);
            // The cost number is hidden for defines with the unplayable keyword, while usability
            // follows the descriptor's modified state.
            skill.setCostVisible(!CardDefineHelper.hasKeyword(desc.define, "unplayable"));
            skill.setUsable(!desc.isModifiedUnplayable);
            skill.costNumber.setTextColor(color);

            Sprite sprite = await loadCardImage(desc);
            skill.setImageSprite(sprite);

            setCardHighlightDirty(desc.id);
        }

        public Card getSkillCard(Skill skill)
        {
            if (skill == table.SelfSkill)
            {
                return THHPlayer.getSkill(player);
            }
            else if (skill == table.EnemySkill)
            {
                return THHPlayer.getSkill(THHGame.getOpponent(game, player));
            }

            return null;
        }

        public bool tryGetItem(ICardData card, out Item item)
        {
            return tryGetItem(card != null ? card.id : 0, out item);
        }

        /// <summary>
        /// Items are tracked through the descriptor currently shown on each side rather than
        /// through a registry.
        /// </summary>
        public bool tryGetItem(int cardId, out Item item)
        {
            if (_selfItemDesc?.id == cardId)
            {
                item = table.SelfItem;
                return true;
            }

            if (_enemyItemDesc?.id == cardId)
            {
                item = table.EnemyItem;
                return true;
            }

            item = null;
            return false;
        }

        public void setItem(Item item, CardSnapshot card)
        {
            setItem(item, updateCardDescriptor(card));
        }

        /// <summary>
        /// Remembers the descriptor for the slot's side, then sets flags, numbers and the image.
        /// </summary>
        public async void setItem(Item item, CardDescriptor desc)
        {
            if (desc == null)
            {
                removeItem(desc.id);
                return;
            }

            item.setExist(true);

            bool isSelf = item == table.SelfItem;
            bool isEnemy = item == table.EnemyItem;
            if (isSelf)
            {
                _selfItemDesc = desc;
            }
            else if (isEnemy)
            {
                _enemyItemDesc = desc;
            }

            // The item is shown open only when its owner is the current animation player.
            item.setOpen(desc.getOwner() == currentAnimPlayer);
            item.setLethal(desc.isLethal);
            item.setLifeDrain(desc.isDrain);
            item.setLastword(desc.hasDeathRattle);

            int attack = desc.getAttack();
            item.setAttack(attack);
            // Attack is green above base; life is red when damaged, else green above base life,
            // else white.
            item.setAttackColor(attack > CardDefineHelper.getAttack(desc.define)
                ? PropertyNumberColor.Green
                : PropertyNumberColor.White);

            int life = desc.getCurrentLife();
            item.setLife(life);
            item.setLifeColor(life == desc.getLife()
                ? (life > CardDefineHelper.getLife(desc.define)
                    ? PropertyNumberColor.Green
                    : PropertyNumberColor.White)
                : PropertyNumberColor.Red);

            Sprite sprite = await loadCardImage(desc);
            item.setImageSprite(sprite);
        }

        public bool removeItem(ICardData card)
        {
            return removeItem(card.id);
        }

        /// <summary>
        /// Hides the item slot and forgets its descriptor; false when the id is on neither side.
        /// </summary>
        public bool removeItem(int id)
        {
            if (tryGetItem(id, out Item item))
            {
                item.setExist(false);
                if (item == table.SelfItem)
                {
                    _selfItemDesc = null;
                }
                else if (item == table.EnemyItem)
                {
                    _enemyItemDesc = null;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// A null pile, or any pile not owned by the local player, maps to the enemy slot.
        /// </summary>
        public Item getItem(Pile pile)
        {
            if (pile?.owner != player)
            {
                return table.EnemyItem;
            }

            return table.SelfItem;
        }

        public Item[] getAllItems()
        {
            return new Item[] { table.SelfItem, table.EnemyItem };
        }

        public Card getCardByItem(Item item)
        {
            if (item == table.SelfItem)
            {
                if (_selfItemDesc != null)
                {
                    return game.getCard(_selfItemDesc.id);
                }
            }
            else if (item == table.EnemyItem)
            {
                if (_enemyItemDesc != null)
                {
                    return game.getCard(_enemyItemDesc.id);
                }
            }

            return null;
        }

        public HandItem createHand(ICardData card, int position = -1)
        {
            return createHand(updateCardDescriptor(card), position);
        }

        public HandItem createHand(CardDescriptor desc, int position = -1)
        {
            return createHand(desc, desc.getOwner(), position);
        }

        /// <summary>
        /// A card that already has a hand item keeps it: an error is logged and the existing item
        /// returned. position &lt; 0 appends, otherwise the item is inserted at that index.
        /// </summary>
        public HandItem createHand(CardDescriptor desc, Player owner, int position = -1)
        {
            if (tryGetHand(desc.id, out HandItem hand))
            {
                UberDebug.LogErrorChannel("UI", $"手牌中已经存在{desc}对应UI{hand}");
                return hand;
            }

            UberDebug.LogTraceChannel("UI", $"创建手牌UI：{desc}");

            HandItem handItem;
            bool isSelf = owner == player;
            HandList list = isSelf
                ? table.SelfHandList
                : table.EnemyHandList;
            if (position < 0)
            {
                handItem = list.addHand();
            }
            else
            {
                handItem = list.insertHand(position);
            }

            // Only own hand items can be dragged, and the face shows only if this player can see
            // the card.
            handItem.isDraggable = isSelf;

            setCardDesc(handItem.card, desc);
            handItem.card.setFaceup(canSeeCard(desc), true);

            string cardName = getCardName(desc.define);
            // The object name combines the card name and id for finding it in the scene, with Hand
            // used when no name came back.
            handItem.name = $"{cardName ?? "Hand"}<{desc.id}>";

            cardHandDic.Add(desc.id, handItem);
            return handItem;
        }

        public HandItem getHand(ICardData card)
        {
            return getHand(card.id);
        }

        public bool tryGetHand(ICardData card, out HandItem hand)
        {
            return tryGetHand(card != null ? card.id : 0, out hand);
        }

        public bool removeHand(ICardData card)
        {
            return removeHand(card.id);
        }

        /// <summary>
        /// Throws ActorNotFoundException for an unregistered card; tryGetHand is the variant for
        /// when absence is expected.
        /// </summary>
        public HandItem getHand(int cardId)
        {
            if (cardHandDic.ContainsKey(cardId))
            {
                return cardHandDic[cardId];
            }

            throw new ActorNotFoundException(game.getCard(cardId));
        }

        /// <summary>
        /// An entry whose value compares equal to null, as a destroyed Unity object does, is
        /// removed and reported as missing.
        /// </summary>
        public bool tryGetHand(int id, out HandItem hand)
        {
            if (cardHandDic.ContainsKey(id))
            {
                if (cardHandDic[id] != null)
                {
                    hand = cardHandDic[id];
                    return true;
                }
                else
                {
                    cardHandDic.Remove(id);
                }
            }

            hand = null;
            return false;
        }

        /// <summary>
        /// Both hand lists are tried because the registry does not store the owner.
        /// </summary>
        public bool removeHand(int id)
        {
            if (cardHandDic.ContainsKey(id))
            {
                HandItem hand = cardHandDic[id];
                cardHandDic.Remove(id);

                bool removedSelf = table.SelfHandList.removeHand(hand, true);
                bool removedEnemy = table.EnemyHandList.removeHand(hand, true);
                return removedSelf || removedEnemy;
            }

            return false;
        }

        /// <summary>
        /// Restores a hand card to its resting look: visible, not spell-ready, face up, unit scale,
        /// zero local offset and back under hand alignment.
        /// </summary>
        public void resetHand(ICardData handCard)
        {
            if (tryGetHand(handCard, out HandItem hand))
            {
                hand.card.setVisible(true);
                hand.setSpellReady(false);
                CardDescriptor desc = updateCardDescriptor(handCard);
                setCardDesc(hand.card, desc);
                hand.card.setFaceup(true, true);
                hand.card.transform.localScale = Vector3.one;
                hand.card.transform.localPosition = Vector3.zero;
                hand.ignoreAlign = false;
            }
        }

        public Card getCard(HandItem item)
        {
            foreach (KeyValuePair<int, HandItem> pair in cardHandDic)
            {
                if (pair.Value == item)
                {
                    return game.getCard(pair.Key);
                }
            }

            return null;
        }

        public HandList getHandList(Pile pile)
        {
            if (pile?.owner != player)
            {
                return table.EnemyHandList;
            }

            return table.SelfHandList;
        }

        public Servant createServant(ICardData card, int position)
        {
            return createServant(updateCardDescriptor(card), position);
        }

        public Servant createServant(CardDescriptor desc, int position)
        {
            return createServant(desc, desc.getOwner(), position);
        }

        /// <summary>
        /// Same position rule as createHand. The servant is filled before it is registered, and a
        /// second servant for the same card id throws from Dictionary.Add.
        /// </summary>
        public Servant createServant(CardDescriptor desc, Player owner, int position)
        {
            bool isSelf = owner == player;
            Field field = isSelf
                ? table.SelfField
                : table.EnemyField;
            Servant servant;
            if (position < 0)
            {
                servant = field.addServant();
            }
            else
            {
                servant = field.insertServant(position);
            }

            string cardName = getCardName(desc.define);
            servant.name = $"{cardName ?? "Card"}<{desc.id}>";
            UberDebug.LogChannel(servant, "UI", $"为{desc.id}创建{servant}");

            setServant(servant, desc);

            cardServantDic.Add(desc.id, servant);
            setCardHighlightDirty(desc.id);

            return servant;
        }

        public void setServant(Servant servant, CardSnapshot card)
        {
            setServant(servant, updateCardDescriptor(card));
        }

        /// <summary>
        /// Attack is green only above the define's base attack.
        /// </summary>
        public async void setServant(Servant servant, CardDescriptor desc)
        {
            servant.setAttack(desc.getAttack());
            servant.setLife(desc.getCurrentLife());

            PropertyNumberColor attackColor = desc.getAttack() > CardDefineHelper.getAttack(desc.define)
                ? PropertyNumberColor.Green
                : PropertyNumberColor.White;
            // Same life colour rule as the master.
            PropertyNumberColor lifeColor = desc.getCurrentLife() < desc.getLife()
                ? PropertyNumberColor.Red
                : (desc.getLife() > CardDefineHelper.getLife(desc.define)
                    ? PropertyNumberColor.Green
                    : PropertyNumberColor.White);

            servant.attackNumber.setTextColor(attackColor);
            servant.lifeNumber.setTextColor(lifeColor);

            servant.setTaunt(desc.isTaunt);
            servant.setShield(desc.hasShield);
            servant.setStealth(desc.isStealth);
            servant.setLastword(desc.hasDeathRattle);
            servant.setLethal(desc.isLethal);
            servant.setLifeDrain(desc.isDrain);
            servant.setShackle(desc.isFrozen);
            servant.setSealed(desc.isSilenced);

            Sprite sprite = await loadCardImage(desc);
            servant.setImageSprite(sprite);

            setCardHighlightDirty(desc.id);
        }

        public Servant getServant(ICardData card)
        {
            return getServant(card.id);
        }

        public Servant getServant(int id)
        {
            if (cardServantDic.ContainsKey(id))
            {
                return cardServantDic[id];
            }

            throw new ActorNotFoundException(game.getCard(id));
        }

        public bool tryGetServant(ICardData card, out Servant servant)
        {
            return tryGetServant(card != null ? card.id : 0, out servant);
        }

        /// <summary>
        /// Like tryGetHand, drops an entry whose servant compares equal to null.
        /// </summary>
        public bool tryGetServant(int id, out Servant servant)
        {
            if (cardServantDic.ContainsKey(id))
            {
                if (cardServantDic[id] != null)
                {
                    servant = cardServantDic[id];
                    return true;
                }
                else
                {
                    cardServantDic.Remove(id);
                    servant = null;
                    return false;
                }
            }

            servant = null;
            return false;
        }

        public Card getCard(Servant servant)
        {
            foreach (KeyValuePair<int, Servant> pair in cardServantDic)
            {
                if (pair.Value == servant)
                {
                    return game.getCard(pair.Key);
                }
            }

            return null;
        }

        public bool removeServant(ICardData card)
        {
            return removeServant(card.id);
        }

        /// <summary>
        /// Removes the servant from the registry and from whichever field holds it, then destroys
        /// it.
        /// </summary>
        public bool removeServant(int id)
        {
            if (cardServantDic.ContainsKey(id))
            {
                Servant servant = cardServantDic[id];
                UberDebug.LogChannel(servant, "UI", $"移除ID为{id}的仆从{servant}");
                cardServantDic.Remove(id);
                table.SelfField.removeServant(servant, true);
                table.EnemyField.removeServant(servant, true);
                servant.destroy();
                return true;
            }

            return false;
        }

        public Field getField(Pile pile)
        {
            if (pile == THHPlayer.getField(player))
            {
                return table.SelfField;
            }
            else if (pile == THHPlayer.getField(THHGame.getOpponent(game, player)))
            {
                return table.EnemyField;
            }

            return null;
        }

        public Field getFieldOfServant(Servant servant)
        {
            if (table.SelfField.Contains(servant))
            {
                return table.SelfField;
            }

            if (table.EnemyField.Contains(servant))
            {
                return table.EnemyField;
            }

            return null;
        }

        public Pile getFieldPile(Field field)
        {
            if (field == table.SelfField)
            {
                return THHPlayer.getField(player);
            }

            if (field == table.EnemyField)
            {
                return THHPlayer.getField(THHGame.getOpponent(game, player));
            }

            return null;
        }

        /// <summary>
        /// A pile named Grave goes to the grave list, anything else, including a null pile, to the
        /// deck list; a null owner is treated as the enemy side.
        /// </summary>
        public void addCardToDeckOrGrave(Pile pile, int cardId)
        {
            if (pile?.name == "Grave")
            {
                addCardToGrave(pile?.owner, cardId);
            }
            else
            {
                addCardToDeck(pile?.owner, cardId);
            }
        }

        public void addCardToDeck(ICardData card)
        {
            addCardToDeck(card.owner, card.id);
        }

        /// <summary>
        /// Appends to the side's list, then refreshes the pile panel if it shows that pile and the
        /// tip if it shows a deck or grave.
        /// </summary>
        public void addCardToDeck(Player owner, int cardId)
        {
            List<int> set = owner == player
                ? _selfDeckList
                : _enemyDeckList;
            set.Add(cardId);
            updateDeckPanel(owner, "Deck");
            updateDeckTipbox();
        }

        public bool removeCardFromDeck(ICardData card)
        {
            return removeCardFromDeck(card.id);
        }

        /// <summary>
        /// Removes the id from whichever side holds it; false when neither does.
        /// </summary>
        public bool removeCardFromDeck(int cardId)
        {
            if (_selfDeckList.Remove(cardId))
            {
                updateDeckPanel(player, "Deck");
                updateDeckTipbox();
                return true;
            }

            if (_enemyDeckList.Remove(cardId))
            {
                updateDeckPanel(THHGame.getOpponent(game, player), "Deck");
                updateDeckTipbox();
                return true;
            }

            return false;
        }

        public Deck getDeckOfCard(ICardData card)
        {
            return getDeckOfCard(card.id);
        }

        /// <summary>
        /// Throws when the id is in neither deck list.
        /// </summary>
        public Deck getDeckOfCard(int cardId)
        {
            if (_selfDeckList.Contains(cardId))
            {
                return table.SelfDeck;
            }

            if (_enemyDeckList.Contains(cardId))
            {
                return table.EnemyDeck;
            }

            throw new ActorNotFoundException(game.getCard(cardId));
        }

        public bool tryGetDeckOfCard(ICardData card, out Deck deck)
        {
            return tryGetDeckOfCard(card != null ? card.id : 0, out deck);
        }

        public bool tryGetDeckOfCard(int id, out Deck deck)
        {
            if (_selfDeckList.Contains(id))
            {
                deck = table.SelfDeck;
                return true;
            }

            if (_enemyDeckList.Contains(id))
            {
                deck = table.EnemyDeck;
                return true;
            }

            deck = null;
            return false;
        }

        /// <summary>
        /// Grave piles map by owner to a grave UI, any other pile by owner to a deck UI.
        /// </summary>
        public Deck getDeckUI(Pile pile)
        {
            if (pile?.name == "Grave")
            {
                if (pile.owner != player)
                {
                    return table.EnemyGrave;
                }

                return table.SelfGrave;
            }

            if (pile.owner != player)
            {
                return table.EnemyDeck;
            }

            return table.SelfDeck;
        }

        public void addCardToGrave(ICardData card)
        {
            addCardToGrave(card.owner, card.id);
        }

        public void addCardToGrave(Player owner, int cardId)
        {
            List<int> set = owner == player
                ? _selfGraveList
                : _enemyGraveList;
            set.Add(cardId);
            updateDeckPanel(owner, "Grave");
            updateDeckTipbox();
        }

        public bool removeCardFromGrave(ICardData card)
        {
            return removeCardFromGrave(card.id);
        }

        public bool removeCardFromGrave(int cardId)
        {
            if (_selfGraveList.Remove(cardId))
            {
                updateDeckPanel(player, "Grave");
                updateDeckTipbox();
                return true;
            }

            if (_enemyGraveList.Remove(cardId))
            {
                updateDeckPanel(THHGame.getOpponent(game, player), "Grave");
                updateDeckTipbox();
                return true;
            }

            return false;
        }

        public Deck getGraveOfCard(ICardData card)
        {
            return getGraveOfCard(card.id);
        }

        public Deck getGraveOfCard(int cardId)
        {
            if (_selfGraveList.Contains(cardId))
            {
                return table.SelfGrave;
            }

            if (_enemyGraveList.Contains(cardId))
            {
                return table.EnemyGrave;
            }


            throw new ActorNotFoundException(game.getCard(cardId));
        }

        public bool tryGetGraveOfCard(ICardData card, out Deck deck)
        {
            return tryGetGraveOfCard(card != null ? card.id : 0, out deck);
        }

        public bool tryGetGraveOfCard(int id, out Deck deck)
        {
            if (_selfGraveList.Contains(id))
            {
                deck = table.SelfGrave;
                return true;
            }

            if (_enemyGraveList.Contains(id))
            {
                deck = table.EnemyGrave;
                return true;
            }

            deck = null;
            return false;
        }

        public TableCard createInvokeCard(ICardData card, Vector3 position, float height = -1)
        {
            return createInvokeCard(updateCardDescriptor(card), position, height);
        }

        /// <summary>
        /// Invoke cards are parented to the invoke display parent and removed all together by
        /// DestroyInvokeCard. A negative height keeps the template scale; otherwise scale is height
        /// / _cardHeight. Example: height 6 with _cardHeight 3 doubles the card.
        /// </summary>
        public TableCard createInvokeCard(CardDescriptor desc, Vector3 position, float height = -1)
        {
            var worldPos = TableToWorldPosition(position);

            var invokeCard = Instantiate(table.CardTemplate, worldPos, Quaternion.identity, table.InvokeDisplayParent)
                .GetComponent<TableCard>();
            invokeCard.transform.localRotation = Quaternion.identity;
            setCardDesc(invokeCard, desc);

            if (height < 0)
            {
                return invokeCard;
            }

            invokeCard.transform.localScale = Vector3.one * (height / _cardHeight);

            return invokeCard;
        }

        public TableCard createInvokeCard(
            CardDefine define,
            Vector3 position,
            float height = -1)
        {
            var worldPos = TableToWorldPosition(position);

            var invokeCard = Instantiate(table.CardTemplate, worldPos, Quaternion.identity, table.InvokeDisplayParent)
                .GetComponent<TableCard>();
            invokeCard.transform.localRotation = Quaternion.identity;
            setCardDefine(invokeCard, define);

            if (height < 0)
            {
                return invokeCard;
            }

            invokeCard.transform.localScale = Vector3.one * (height / _cardHeight);

            return invokeCard;
        }

        /// <summary>
        /// GetComponentsInChildren lists the parent's own transform first, so the loop starts at 1
        /// to keep the parent.
        /// </summary>
        public void DestroyInvokeCard()
        {
            var transArray = table.InvokeDisplayParent.GetComponentsInChildren<Transform>();
            for (int i = 1; i < transArray.Length; i++)
            {
                Destroy(transArray[i].gameObject);
            }
        }

        public TableCard createMovingCard(ICardData card, Vector3 position, float height = -1)
        {
            return createMovingCard(updateCardDescriptor(card), position, height);
        }

        /// <summary>
        /// The moving card is registered by id; a second moving card for the same id throws from
        /// Dictionary.Add.
        /// </summary>
        public TableCard createMovingCard(CardDescriptor desc, Vector3 position, float height = -1)
        {
            TableCard movingCard = createCard(desc, position, height);
            _movingCardDic.Add(desc.id, movingCard);
            return movingCard;
        }

        public bool removeMovingCard(ICardData card)
        {
            return removeMovingCard(card.id);
        }

        public bool removeMovingCard(CardDescriptor desc)
        {
            return removeMovingCard(desc.id);
        }

        /// <summary>
        /// Destroys the visual and unregisters it.
        /// </summary>
        public bool removeMovingCard(int cardId)
        {
            if (_movingCardDic.TryGetValue(cardId, out TableCard card))
            {
                card.destroy();
                return _movingCardDic.Remove(cardId);
            }

            return false;
        }

        public bool tryGetMovingCard(ICardData card, out TableCard uiCard)
        {
            return tryGetMovingCard(card.id, out uiCard);
        }

        /// <summary>
        /// Destroyed entries, which test false, are pruned on lookup.
        /// </summary>
        public bool tryGetMovingCard(int cardId, out TableCard card)
        {
            if (_movingCardDic.TryGetValue(cardId, out card))
            {
                if (!card)
                {
                    _movingCardDic.Remove(cardId);
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Define-mode discover: the references are stored so onCardChooseCallback can answer with
        /// the chosen one by item index; null references get no item.
        /// </summary>
        public void displayDiscoverDialog(DefineReference[] cardRefs, string title)
        {
            table.Discover.setActive(true);
            table.Discover.setTitleText(string.IsNullOrEmpty(title)
                ? lang._("选择一张卡牌")
                : title);
            table.Discover.clearChoices();
            _cardChooseMode = CardChooseMode.CardDefine;
            _choosingCardDefineRefs = cardRefs;
            foreach (DefineReference cardRef in cardRefs)
            {
                if (cardRef == null)
                {
                    continue;
                }

                CardDefine def = game.getDefine(cardRef.cardPoolId, (int)cardRef.defineId);
                DiscoverItem item = table.Discover.addChoice();
                setCardDefine(item.card, def);
            }
        }

        /// <summary>
        /// Card-mode discover: each card is shown from a fresh snapshot, and ids with no engine
        /// card get no item.
        /// </summary>
        public void displayDiscoverDialog(int[] cardIds, string title)
        {
            table.Discover.setActive(true);
            table.Discover.setTitleText(string.IsNullOrEmpty(title)
                ? lang._("选择一张卡牌")
                : title);
            table.Discover.clearChoices();
            _cardChooseMode = CardChooseMode.Card;
            _choosingCards = cardIds;
            foreach (int cardId in cardIds)
            {
                Card card = game.getCard(cardId);
                if (card == null)
                {
                    continue;
                }

                DiscoverItem item = table.Discover.addChoice();
                setCard(item.card, newSnapshot(card));
            }
        }

        public void closeDiscoverDialog()
        {
            table.Discover.setActive(false);
        }

        public Secret createSecret(ICardData card)
        {
            return createSecret(updateCardDescriptor(card));
        }

        public Secret createSecret(CardDescriptor desc)
        {
            return createSecret(desc, desc.getOwner());
        }

        /// <summary>
        /// Secrets are head-slot items on the owner's master; setSecret then fills them.
        /// </summary>
        public Secret createSecret(CardDescriptor desc, Player owner)
        {
            bool isSelf = owner == player;
            var headSlots = isSelf
                ? table.SelfMaster.HeadSlots
                : table.EnemyMaster.HeadSlots;
            var item = headSlots.createItem();
            headSlots.addItem(item);
            cardSecretDic.Add(desc.id, item);
            setSecret(item, desc);
            return item;
        }

        public bool tryGetSecret(ICardData card, out Secret secret)
        {
            return tryGetSecret(card != null ? card.id : 0, out secret);
        }

        public bool tryGetSecret(int id, out Secret secret)
        {
            if (cardSecretDic.TryGetValue(id, out secret))
            {
                if (!secret)
                {
                    secret = null;
                    return false;
                }

                return true;
            }

            return false;
        }

        public void setSecret(Secret secret, ICardData card)
        {
            setSecret(secret, updateCardDescriptor(card));
        }

        /// <summary>
        /// A secret is shown open when its owner is not the current animation player, and marked as
        /// a mission when its define has the mission keyword.
        /// </summary>
        public void setSecret(Secret secret, CardDescriptor desc)
        {
            Player owner = desc.getOwner();

            secret.setSecretOpen(currentAnimPlayer != owner);
            secret.setMission(CardDefineHelper.hasKeyword(desc.define, "mission"));
        }

        public bool removeSecret(ICardData card)
        {
            return removeSecret(card.id);
        }

        public bool removeSecret(CardDescriptor desc)
        {
            return removeSecret(desc.id);
        }

        /// <summary>
        /// Removed from both masters' slots because the owner is not stored.
        /// </summary>
        public bool removeSecret(int cardId)
        {
            if (tryGetSecret(cardId, out Secret secret))
            {
                cardSecretDic.Remove(cardId);
                table.SelfMaster.HeadSlots.removeItem(secret);
                table.EnemyMaster.HeadSlots.removeItem(secret);
                secret.destroy();
                return true;
            }

            return false;
        }

        public Card getCardBySecret(Secret secret)
        {
            foreach (KeyValuePair<int, Secret> pair in cardSecretDic)
            {
                if (pair.Value == secret)
                {
                    return game.getCard(pair.Key);
                }
            }

            return null;
        }

        public Secret[] getAllSecrets()
        {
            return cardSecretDic.Values.ToArray();
        }

        public HeadSlots getHeadSlots(Pile pile)
        {
            if (pile?.owner != player)
            {
                return table.EnemyMaster.HeadSlots;
            }

            return table.SelfMaster.HeadSlots;
        }

        public Game.Animations.TableEffect createEffect(DefineReference defRef, Game.Animations.VisualEffectInfo info)
        {
            var animDef = getAnimationDefine(defRef);

            return createEffect(animDef, info);
        }

        /// <summary>
        /// Returns null when no animation define is found; a created effect is initialised with
        /// this table and the info.
        /// </summary>
        public Game.Animations.TableEffect createEffect(Game.Animations.AnimationDefine animDef,
            Game.Animations.VisualEffectInfo info)
        {
            if (animDef == null)
            {
                return null;
            }

            var effect = animDef.createEffect(table.EffectsParent);

            if (effect)
            {
                effect.init(this, animDef, info);
            }

            return effect;
        }

        public bool removeEffect(Game.Animations.TableEffect effect)
        {
            if (effect && effect.gameObject)
            {
                Destroy(effect.gameObject);
                return true;
            }

            return false;
        }

        public Card getInitCard(CardUIItem init)
        {
            foreach (KeyValuePair<int, CardUIItem> pair in initDic)
            {
                if (pair.Value == init)
                {
                    return game.getCard(pair.Key);
                }
            }

            return null;
        }

        public void setInitCard(CardUIItem init, int cardID)
        {
            if (initDic.ContainsKey(cardID))
            {
                initDic[cardID] = init;
                return;
            }

            initDic.Add(cardID, init);
        }

        /// <summary>
        /// Does nothing if the dialog is already showing. In homebrew mode with opponent custom
        /// cards it lists them in _opponentCustomCards order, then adds one mulligan item per
        /// initial card and registers each for lookup by card id.
        /// </summary>
        public void showStartDialog(InitReplaceRequest request)
        {
            var startDialog = ui.StartDialog;
            if (startDialog.isShowing)
            {
                return;
            }

            startDialog.clearChoices();

            if (isHomebrewMode() && _opponentCustomCards.Length > 0)
            {
                // opp custom card mode
                startDialog.setHomebrewMode();
                CardUIList customCards = startDialog.getOpponentCustomCards();
                customCards.clear();
                foreach (CardDefine description in _opponentCustomCards)
                {
                    CardUIItem item = customCards.add();
                    setCardDefine(item.card, description);
                    item.card.setFaceup(true, true);
                }
            }
            else
            {
                startDialog.setCustomMode();
            }

            MulliganDialog dialog = startDialog.getMulliganDialog();
            foreach (Card initCard in THHPlayer.getInit(player))
            {
                CardSnapshot card = newSnapshot(initCard);
                MulliganCardItem item = dialog.addChoice();
                item.setMarkVisible(false);
                setCard(item.card, card);
                item.card.setFaceup(true, true);
                setInitCard(item, initCard.id);
            }

            dialog.setWaiting(false);
            startDialog.setActive(true);
        }

        public bool cardHasCustomSound(CardDefine define, string soundName)
        {
            if (define == null)
            {
                return false;
            }

            CardSkinData skin = getCardSkin(define).Item2;
            if (skin == null)
            {
                return false;
            }

            SkinSoundRef soundRef = skin.getSoundRef(soundName);
            if (soundRef == null || string.IsNullOrEmpty(soundRef.path))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads and plays the skin's named sound through the clone-aware skin key, so a clone
        /// plays its source's sounds. Returns false when the define, skin, sound reference or path
        /// is missing, or the clip fails to load.
        /// </summary>
        public async Task<bool> playCustomSound(CardDefine define, string soundName)
        {
            if (define == null)
            {
                return false;
            }

            var ks = getCardSkinKey(define);
            CardSkinData skin = ks.skin;

            if (skin == null)
            {
                return false;
            }

            SkinSoundRef soundRef = skin.getSoundRef(soundName);
            if (soundRef == null || string.IsNullOrEmpty(soundRef.path))
            {
                return false;
            }

            var clip = await loadSound(ks.poolRef.CardPoolID, soundRef.path);

            if (!clip)
            {
                return false;
            }
            
            _main.seManager.playCustomSE(clip);

            return true;
        }

        public Transform getCardTransform(Card card)
        {
            return getCardTransform(card.id);
        }

        /// <summary>
        /// Where a card is shown now, in priority order: master, item, hand, secret, skill, moving
        /// card, servant, dead-card anchor, then deck or grave unless ignoreDeck is set. A card
        /// present in several places resolves to the earliest; null when none applies.
        /// </summary>
        public Transform getCardTransform(int cardId, bool ignoreDeck = false)
        {
            if (tryGetMaster(cardId, out Master master))
            {
                return master.positionLerp.transform;
            }

            if (tryGetItem(cardId, out Item item))
            {
                return item.positionLerp.transform;
            }

            if (tryGetHand(cardId, out HandItem hand))
            {
                return hand.card.positionLerp.transform;
            }

            if (tryGetSecret(cardId, out Secret secret))
            {
                return secret.positionLerp.transform;
            }

            if (tryGetSkill(cardId, out Skill skill))
            {
                return skill.positionLerp.transform;
            }

            if (tryGetMovingCard(cardId, out TableCard movingCard))
            {
                return movingCard.positionLerp.transform;
            }

            if (tryGetServant(cardId, out Servant servant))
            {
                return servant.positionLerp.transform;
            }

            if (tryGetDeadCardAnchor(cardId, out Transform anchor))
            {
                return anchor;
            }

            if (!ignoreDeck)
            {
                if (tryGetDeckOfCard(cardId, out Deck deck))
                {
                    return deck.transform;
                }

                if (tryGetGraveOfCard(cardId, out Deck grave))
                {
                    return grave.transform;
                }
            }

            return null;
        }

        public Transform getAreaTransform(Game.Animations.TableArea area)
        {
            switch (area)
            {
                case Game.Animations.TableArea.AllField:
                    return table.AllFieldAreaTransform;
                case Game.Animations.TableArea.SelfField:
                    return table.SelfFieldAreaTransform;
                case Game.Animations.TableArea.EnemyField:
                    return table.EnemyFieldAreaTransform;
                default:
                    return null;
            }
        }

        public TableCard createCard(ICardData card, Vector3 position, float height = -1)
        {
            return createCard(updateCardDescriptor(card), position, height);
        }

        /// <summary>
        /// Same scaling rule as createInvokeCard, but parented to the displayer cards parent.
        /// </summary>
        public TableCard createCard(CardDescriptor desc, Vector3 position, float height = -1)
        {
            var worldPos = TableToWorldPosition(position);

            var instanceCard = Instantiate(table.CardTemplate, worldPos, Quaternion.identity, table.DisplayerCardsParent)
                .GetComponent<TableCard>();
            instanceCard.transform.localEulerAngles = Vector3.zero;

            setCardDesc(instanceCard, desc);

            if (height >= 0)
            {
                instanceCard.transform.localScale = Vector3.one * (height / _cardHeight);
            }

            return instanceCard;
        }

        public TableCard createCard(
            CardDefine define,
            Vector3 position,
            float height = -1)
        {
            var worldPos = TableToWorldPosition(position);

            var instanceCard = Instantiate(table.CardTemplate, worldPos, Quaternion.identity, table.DisplayerCardsParent)
                .GetComponent<TableCard>();
            instanceCard.transform.localEulerAngles = Vector3.zero;

            setCardDefine(instanceCard, define);

            if (height >= 0)
            {
                instanceCard.transform.localScale = Vector3.one * (height / _cardHeight);
            }

            return instanceCard;
        }

        public void setCard(TableCard table, CardSnapshot card)
        {
            setCardDesc(table, updateCardDescriptor(card));
        }

        /// <summary>
        /// async void: the descriptor is written to the cache only after the card has been filled.
        /// </summary>
        public async void setCardDesc(TableCard card, CardDescriptor desc)
        {
            await TableHelper.setCard(card, desc, this);
            _descriptors[desc.id] = desc;
        }

        public async void setCardDefine(TableCard card, CardDefine define)
        {
            await TableHelper.setCardDefine(card, define, this);
        }

        /// <summary>
        /// Shows the translated error tip and restarts the tip timer; Update hides the text once
        /// the timer expires.
        /// </summary>
        public void showErrorTip(string tip)
        {
            ui.ErrorTipText.gameObject.SetActive(true);
            ui.ErrorTipText.text = lang._(tip);
            ui.ErrorTipText.color = Color.white;
            _tipTimer.start();
        }

        /// <summary>
        /// Midpoint of a card move: x halfway, y at the centre display height, z halfway and then
        /// pulled 20% toward the centre z. Example: start z 0, target z 400 and centre z 300 give
        /// 200 - (200 - 300) * 0.2 = 220.
        /// </summary>
        public Vector3 getCardMoveMiddlePosition(Vector3 startTablePos, Vector3 targetTablePos)
        {
            var center = WorldToTablePosition(table.CenterDisplayTransform.position);
            float x = (startTablePos.x + targetTablePos.x) / 2;
            float y = center.y;
            float targetZ = (startTablePos.z + targetTablePos.z) / 2;
            float z = targetZ - (targetZ - center.z) * 0.2f;
            return new Vector3(x, y, z);
        }

        public Vector3 getCardMoveMiddleWorldPosition(Vector3 startWorldPosition, Vector3 targetWorldPosition)
        {
            Vector3 startTablePos = WorldToTablePosition(startWorldPosition);
            Vector3 targetTablePos = WorldToTablePosition(targetWorldPosition);
            Vector3 tablePos = getCardMoveMiddlePosition(startTablePos, targetTablePos);
            return TableToWorldPosition(tablePos);
        }

        #endregion
    }
}
