/*
 * Connects a card engine game and its local player to the 3D battle table and its UI. It also
 * turns card and buff definitions into skins, names, descriptions, images and sounds. setGame must
 * run first: it resets the table, rebinds the engine's before/after event hooks and stores the
 * main manager that most lookups read through. init then fills masters, skills, decks and graves
 * and collects the opponent's custom cards, which drive the homebrew rating flow that
 * showGameResult finishes after the game ends. Visibility checks go through cached card
 * descriptors, and skin lookups follow a card's clone source when it has one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Game.Animations;
using Game.BattleTable.UI;
using TouhouCardEngine;
using Card = TouhouCardEngine.Card;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UI;
using UnityEngine;

namespace Game.BattleTable
{
    public partial class BattleTableManager : MonoBehaviour, IVFXTable
    {
        /// <summary>
        /// Hover tips, the error tip and the card displayer are drawn through this UI object.
        /// </summary>
        [UnityEngine.SerializeField] private UI.TableUI _ui;
        [UnityEngine.SerializeField] private BattleTable _table;
        /// <summary>
        /// Table-space offset added to a hovered position before it is converted to world space, so
        /// the tip box is drawn shifted away from the pointer.
        /// </summary>
        [UnityEngine.SerializeField] private Vector3 _tipBoxOffset = new Vector3(20, 20, -20);

        /// <summary>
        /// Pending fetch of this player's existing ratings for the opponent's custom cards. It is
        /// started once when the game-end event completes in homebrew mode, and showGameResult
        /// awaits it before marking rating items as already rated.
        /// </summary>
        private Task getAlreadyRatedCardsTask;
        private MainManager _main;
        /// <summary>
        /// Object whose hover opened the current tip box. Only that same object can close the box
        /// through hideTipBoxFromObject, and Update hides the box whenever this is null or
        /// destroyed.
        /// </summary>
        private GameObject _tipboxSource;
        /// <summary>
        /// Distinct opponent start-deck cards that are not masters and not from an innate card
        /// pool. Start-dialog and rating-dialog items are created in this array's order, and hover
        /// and vote callbacks map an item index straight back into it.
        /// </summary>
        private CardDefine[] _opponentCustomCards;

        public UI.TableUI ui => _ui;

        public BattleTable table => _table;

        public CardEngine game { get; private set; }

        public Player player { get; private set; }

        /// <summary>
        /// These accessors all read through _main, so they only work after setGame has stored the
        /// main manager.
        /// </summary>
        public CardManager cardManager => _main.card;

        public LangManager lang => _main.lang;

        public GameManager gameManager => _main.game;

        public EventManager eventManager => _main.eventManager;

        public AnimationManager animManager => _main.anims;

        public SEManager sounds => _main.seManager;

        public BJSYGameCore.THHResourceManager resources => _main.getManager<BJSYGameCore.THHResourceManager>();

        /// <summary>
        /// When set, canSeeCard treats every card that has a descriptor as visible. The opponent's
        /// deck and grave panels can then be opened, and deck panels keep list order instead of
        /// sorting by cost.
        /// </summary>
        public bool canSeeAllCards { get; set; }

        /// <summary>
        /// Opening-hand cards the player has marked for replacement. Mulligan item clicks toggle
        /// entries, and the whole list is sent as one command when the mulligan is accepted.
        /// </summary>
        private List<Card> _mulliganedCards = new List<Card>();

        public void setGame(MainManager main, CardEngine game, Player player)
        {
            // reset runs before the new references are stored, clearing table UI and per-game
            // caches left over from any previous game.
            reset();

            _main = main;
            this.player = player;

            // The previous engine is unhooked first so its events stop reaching this table;
            // without this, both the old and the new game would deliver events.
            if (this.game != null)
            {
                this.game.triggers.onEventBefore -= onEventBefore;
                this.game.triggers.onEventAfter -= onEventAfter;
            }

            this.game = game;

            // A null game leaves the table unbound: no event hooks, and Update returns early after
            // its timer-driven UI work.
            if (game != null)
            {
                game.triggers.onEventBefore += onEventBefore;
                game.triggers.onEventAfter += onEventAfter;
            }

            ui.LogCtrl.setGame(game, main, this, player);
            ui.LogCtrl.reset();
        }

        public void init()
        {
            // The mulligan light starts dimmed at 0.1; Update raises it by 1 per unit of
            // deltaTime, clamped at 1, once completeMulligan sets _mulliganFinished.
            table.MulliganLightFactor.targetIntensity = 0.1f;
            _mulliganFinished = false;

            initMaster(table.SelfMaster);
            initMaster(table.EnemyMaster);
            // Masters and skills are drawn from fresh engine snapshots, which also create or
            // refresh their cached descriptors.
            setMaster(table.SelfMaster, newSnapshot(THHPlayer.getMaster(player)));
            setSkill(table.SelfSkill, newSnapshot(THHPlayer.getSkill(player)));
            Player opponent = THHGame.getOpponent(game, player);
            setMaster(table.EnemyMaster, newSnapshot(THHPlayer.getMaster(opponent)));
            setSkill(table.EnemySkill, newSnapshot(THHPlayer.getSkill(opponent)));
            // Rebuilds the four deck and grave id lists from the engine's piles, so it needs game
            // and player from setGame.
            initDecksAndGraves();
            CardDefine[] opponentStartDeck = THHPlayer.getStartDeck(THHGame.getOpponent(game, player));
            // Example: a start deck with a master, two copies of one custom card and one
            // innate-pool card yields a one-entry array, provided both copies refer to the same
            // define object, since Distinct relies on the defines' equality.
            _opponentCustomCards = opponentStartDeck
                .Where(d => !CardDefineHelper.isMaster(d) && !cardManager.isInnateCardPool(d.cardPoolId))
                .Distinct()
                .ToArray();
        }

        public void showTurnTipImage(bool friendly)
        {
            var turnTipImage = ui.TurnTipImage;
            turnTipImage.setFriendly(friendly);
            turnTipImage.play();
        }

        public void hideTurnTipImage()
        {
            ui.TurnTipImage.setActive(false);
        }

        public bool isTurnTipImageActive()
        {
            return ui.TurnTipImage.gameObject.activeSelf;
        }

        public void showTipBox(string tip, GameObject source)
        {
            ui.TipBox.display(tip);
            // Remembers the requester, so an exit event from some other object later leaves this
            // tip showing.
            _tipboxSource = source;
        }

        public void setTipboxPosition(Vector3 tablePos)
        {
            // tablePos is in table space; the offset is added there before the conversion to world
            // space.
            Vector3 world = table.TableToWorldPosition(tablePos + _tipBoxOffset);
            ui.TipBox.setPosition(world);
        }

        public void hideTipBoxFromObject(GameObject source)
        {
            // Reference check: an exit from an object that no longer owns the tip box is ignored.
            if (_tipboxSource == source)
            {
                _tipboxSource = null;
                ui.TipBox.hide();
            }
        }

        public bool isHomebrewMode()
        {
            // Without game options this is never homebrew mode; with options, only the rule-mode
            // value 1 selects it.
            HearthstoneOption option = THHGame.getOption(game);
            if (option == null)
            {
                return false;
            }

            return option.gameRuleMode == 1;
        }

        /// <summary>
        /// async void, so callers cannot await it. A homebrew game with at least one opponent
        /// custom card shows the rating dialog and hides the normal buttons; every other case shows
        /// only the buttons.
        /// </summary>
        public async void showGameResult(bool result)
        {
            var dialog = ui.GameResultDialog;
            var isHomebrew = isHomebrewMode() && _opponentCustomCards.Length > 0;
            dialog.setRatingDialogVisible(isHomebrew);
            dialog.setButtonGroupVisible(!isHomebrew);

            if (isHomebrew)
            {
                // The rated-cards fetch may still be running if the game has only just ended;
                // awaiting it keeps the already-rated marks accurate. The task is dropped
                // afterwards so a later call does not wait on it again.
                if (getAlreadyRatedCardsTask != null)
                {
                    if (!getAlreadyRatedCardsTask.IsCompleted)
                    {
                        await getAlreadyRatedCardsTask;
                    }

                    getAlreadyRatedCardsTask = null;
                }
                // Rating items are appended in _opponentCustomCards order, which
                // onRatingItemVoteCallback and the pop-up code rely on when they map an item index
                // back to a define.
                foreach (CardDefine customCard in _opponentCustomCards)
                {
                    RatingCardItem card = dialog.ratingDialog.addChoice();
                    await TableHelper.setCardDefine(card.card, customCard, this);
                    card.setAlreadyRated(alreadyRatedCards.Contains(customCard));
                }
            }

            dialog.ShowGameResult(result);

            // Clears any hover display that was open when the result dialog appeared.
            stopHover();
        }

        public void setOpponentWaiting(bool waiting)
        {
            ui.OpponentWaitingObj.SetActive(waiting);
        }

        public void setCanControl(bool value)
        {
            canControl = value;
        }

        /// <summary>
        /// A null card is treated as hidden.
        /// </summary>
        public bool canSeeCard(ICardData cardData)
        {
            if (cardData == null)
            {
                return false;
            }

            return canSeeCard(cardData.id);
        }

        public bool canSeeCard(int cardId)
        {
            CardDescriptor cardDesc = getCardDescriptor(cardId);
            return canSeeCard(cardDesc);
        }

        /// <summary>
        /// Order of checks: no descriptor means hidden, canSeeAllCards overrides everything else,
        /// and otherwise the descriptor decides for the local player.
        /// </summary>
        public bool canSeeCard(CardDescriptor cardDesc)
        {
            if (cardDesc == null)
            {
                return false;
            }

            if (canSeeAllCards)
            {
                return true;
            }

            return cardDesc.isVisibleTo(player);
        }

        public Vector3 WorldToTablePosition(Vector3 worldPos)
        {
            return table.WorldToTablePosition(worldPos);
        }

        public Vector3 WorldToTableScale(Vector3 worldScale)
        {
            return table.WorldToTableScale(worldScale);
        }

        public float WorldToTableDistance(float worldDis)
        {
            return table.WorldToTableDistance(worldDis);
        }

        public Vector3 TableToWorldPosition(Vector3 tablePos)
        {
            return table.TableToWorldPosition(tablePos);
        }

        public Vector3 TableToWorldScale(Vector3 tableScale)
        {
            return table.TableToWorldScale(tableScale);
        }

        public float TableToWorldDistance(float tableDis)
        {
            return table.TableToWorldDistance(tableDis);
        }

        public Vector3 ScreenToWorldPosition(Vector3 screenPos)
        {
            return table.Camera.ScreenToWorldPoint(screenPos);
        }

        /// <summary>
        /// Screen to world to table: the two conversions every pointer handler needs.
        /// </summary>
        public Vector3 ScreenToTablePosition(Vector3 screenPos)
        {
            return WorldToTablePosition(ScreenToWorldPosition(screenPos));
        }

        public IEnumerable<ICardPoolReference> getCardPoolSet()
        {
            return THHGame.getOption(game).cardPools;
        }

        /// <summary>
        /// Resolves a pool id against the card pools listed in this game's options.
        /// </summary>
        public ICardPoolReference getCardPoolReference(long cardPoolId)
        {
            var set = getCardPoolSet();
            return cardManager.getCardPoolReferenceInEnv(cardPoolId, set);
        }

        public CardDefine getCardDefine(DefineReference defRef)
        {
            if (defRef == null)
            {
                return null;
            }

            return getCardDefine(defRef.cardPoolId, defRef.defineId);
        }

        public CardDefine getCardDefine(long cardPoolId, int id)
        {
            return game.getDefine(cardPoolId, (int) id);
        }

        /// <summary>
        /// Returns the pool reference and skin used to draw a card. A define with a clone source is
        /// drawn with the source card's pool and skin, and that branch builds no fallback, so its
        /// skin may be null.
        /// </summary>
        public (ICardPoolReference, CardSkinData) getCardSkin(CardDefine define)
        {
            if (define == null)
            {
                return (null, null);
            }

            ICardPoolReference poolRef;
            CardSkinData skin;

            DefineReference cloneSource = CardDefineHelper.getCloneSource(define);
            if (cloneSource != null)
            {
                poolRef = getCardPoolReference(cloneSource.cardPoolId);
                skin = cardManager.getCardSkin(poolRef, cloneSource.defineId);
                return (poolRef, skin);
            }

            poolRef = getCardPoolReference(define.cardPoolId);
            skin = cardManager.getCardSkin(poolRef, define.id);

            if (skin != null)
            {
                return (poolRef, skin);
            }

            // Error handling: log missing skin
            game.logger.logError($"没有找到{define}对应的皮肤");

            // Create fallback skin
            skin = new CardSkinData
            {
                id = define.id,
                descKey = $"{define}（这张卡随时可能爆炸！）",
                imagePathKey = cardManager.getDefaultImagePath(),
                nameKey = define.GetType().Name
            };

            // The fallback skin gets the default sound set for the define's type, so type-based
            // sound lookups still find entries.
            string[] soundNames = CardSkinData.getSoundNamesByType(define.type);
            foreach (string soundName in soundNames)
            {
                skin.addSoundRef(new SkinSoundRef(soundName));
            }

            // A null pool marks the fallback: getCardName then shows its generic text instead of
            // resolving nameKey, while getCardSubname and getCardDesc pass the null pool on to
            // getLocalizedString.
            return (null, skin);
        }

        /// <summary>
        /// The localized name is used only when both a pool and a skin were found; a fallback skin
        /// always comes back with a null pool, so it always takes the generic text.
        /// </summary>
        public string getCardName(CardDefine define)
        {
            var (pool, skin) = getCardSkin(define);
            if (pool != null && skin != null)
            {
                return cardManager.getLocalizedString(pool, skin.nameKey);
            }

            return _main.lang._("未知卡牌");
        }

        public string getCardSubname(CardDefine define)
        {
            if (define == null)
            {
                return string.Empty;
            }

            var (pool, skin) = getCardSkin(define);

            return cardManager.getLocalizedString(pool, skin.subnameKey);
        }

        /// <summary>
        /// Builds a define's description: its own text, then each conjoined card's formatted
        /// description appended in order, then placeholder substitution unless ignoreFormat is set.
        /// </summary>
        public string getCardDesc(CardDefine define, bool ignoreFormat = false)
        {
            if (define == null)
            {
                return string.Empty;
            }

            var (pool, skin) = getCardSkin(define);
            string baseResult = cardManager.getLocalizedString(pool, skin.descKey);

            // Conjoined definitions recurse through this method with formatting on, so their
            // placeholders are resolved against the conjoined define rather than this one.
            DefineReference[] conjoinedCards = CardDefineHelper.getConjoinedCards(define);
            if (conjoinedCards != null && conjoinedCards.Length > 0)
            {
                foreach (DefineReference conjoined in conjoinedCards)
                {
                    CardDefine conjoinedDef = getCardDefine(conjoined);
                    string conjoinedResult = getCardDesc(conjoinedDef, false);
                    if (!string.IsNullOrEmpty(conjoinedResult))
                    {
                        baseResult += conjoinedResult;
                    }
                }
            }

            // Placeholders have the form {target:prop}. Here only the target card, in any letter
            // case, is resolved, from the define's static properties: "{card:X}" becomes the value
            // of property X, while an unknown property or any other target becomes "?".
            if (!ignoreFormat && !string.IsNullOrEmpty(baseResult))
            {
                baseResult = Regex.Replace(baseResult, "{(?<target>\\w+):(?<prop>\\w+)}", match =>
                {
                    string target = match.Groups["target"].Value;
                    string propName = match.Groups["prop"].Value;
                    if (target.ToLower() == "card")
                    {
                        object value = define.getProp<object>(propName);
                        if (value != null)
                        {
                            return getPropStringForFormat(value);
                        }
                    }

                    return "?";
                });
            }

            return baseResult;
        }

        /// <summary>
        /// Runtime variant: it takes the raw text with this define's placeholders left in
        /// (conjoined parts already formatted) and resolves card, player and game targets from live
        /// data, so changed values show instead of define values.
        /// </summary>
        public string getCardDesc(
            CardEngine game,
            ICardData card)
        {
            if (card == null || card.define == null)
            {
                return string.Empty;
            }

            // ignoreFormat true keeps this define's placeholders intact for the switch below.
            string baseResult = getCardDesc(card.define, true);

            if (!string.IsNullOrEmpty(baseResult))
            {
                baseResult = Regex.Replace(baseResult, "{(?<target>\\w+):(?<prop>\\w+)}", match =>
                {
                    string target = match.Groups["target"].Value;
                    string propName = match.Groups["prop"].Value;
                    switch (target.ToLower())
                    {
                        case "card":
                            object cardValue = card.getProp<object>(game, propName);
                            if (cardValue != null)
                            {
                                return getPropStringForFormat(cardValue);
                            }

                            break;
                        // Player values come from the card's current owner; a card without an
                        // owner leaves "?".
                        case "player":
                            Player owner = card.owner;
                            if (owner != null)
                            {
                                object playerValue = owner.getProp(propName);
                                if (playerValue != null)
                                {
                                    return getPropStringForFormat(playerValue);
                                }
                            }

                            break;
                        // Game-wide values; a null game argument leaves "?".
                        case "game":
                            if (game != null)
                            {
                                object gameValue = game.getProp(propName);
                                if (gameValue != null)
                                {
                                    return getPropStringForFormat(gameValue);
                                }
                            }

                            break;
                    }

                    return "?";
                });
            }

            return baseResult;
        }

        /// <summary>
        /// Uses the clone-aware skin key; a define without a skin passes a null skin on to the card
        /// manager.
        /// </summary>
        public string getCardImagePath(CardDefine define)
        {
            if (define == null)
            {
                return null;
            }

            var ks = getCardSkinKey(define);
            return cardManager.getCardImagePath(ks.poolRef, ks.skin);
        }

        public BuffSkin getBuffSkin(BuffDefine define)
        {
            if (define == null)
            {
                return null;
            }

            var poolRef = getCardPoolReference(define.cardPoolId);

            return cardManager.getBuffSkin(poolRef, define.id);
        }

        public BuffSkin getBuffSkin(DefineReference defineRef)
        {
            if (defineRef == null)
            {
                return null;
            }

            var poolRef = getCardPoolReference(defineRef.cardPoolId);

            return cardManager.getBuffSkin(poolRef, defineRef.defineId);
        }

        public string getBuffName(BuffDefine define)
        {
            if (define == null)
            {
                return $"{define}";
            }

            var pool = getCardPoolReference(define.cardPoolId);
            var skin = getBuffSkin(define);
            return cardManager.getBuffName(pool, skin);
        }

        public string getBuffDescription(BuffDefine define)
        {
            if (define == null)
            {
                return $"{define}";
            }

            var pool = getCardPoolReference(define.cardPoolId);
            var skin = getBuffSkin(define);
            return cardManager.getBuffDesc(pool, skin);
        }

        public string getBuffImagePath(BuffDefine define)
        {
            if (define == null)
            {
                return $"{define}";
            }

            var pool = getCardPoolReference(define.cardPoolId);
            var skin = getBuffSkin(define);
            return cardManager.getBuffImagePath(pool, skin);
        }

        public Task<Sprite> loadCardImage(CardDescriptor desc)
        {
            return loadCardImage(desc.define);
        }

        /// <summary>
        /// A null define resolves at once to the default sprite without any skin lookup.
        /// </summary>
        public Task<Sprite> loadCardImage(CardDefine define)
        {
            if (define == null)
            {
                return Task.FromResult(cardManager.getDefaultSprite());
            }

            var ks = getCardSkinKey(define);

            return cardManager.loadCardImage(ks.poolRef, ks.skin, true);
        }

        public Task<Sprite> loadBuffImage(BuffDefine define)
        {
            var pool = getCardPoolReference(define.cardPoolId);
            var skin = getBuffSkin(define);
            return cardManager.loadBuffImage(pool, skin, true);
        }

        public Task<AudioClip> loadSound(long cardPoolId, string path)
        {
            return cardManager.loadSound(getCardPoolReference(cardPoolId), path);
        }

        /// <summary>
        /// Same clone-source redirection as getCardSkin but without the logged fallback, so skin
        /// can be null here.
        /// </summary>
        public PoolCardSkinKey getCardSkinKey(CardDefine define)
        {
            DefineReference cloneSource = CardDefineHelper.getCloneSource(define);
            ICardPoolReference poolRef;
            CardSkinData skin;
            if (cloneSource != null)
            {
                poolRef = getCardPoolReference(cloneSource.cardPoolId);
                skin = cardManager.getCardSkin(poolRef, cloneSource.defineId);
            }
            else
            {
                poolRef = getCardPoolReference(define.cardPoolId);
                skin = cardManager.getCardSkin(poolRef, define.id);
            }

            return new PoolCardSkinKey(poolRef, skin);
        }

        /// <summary>
        /// Token definitions are computed once per define against this game's pools and memoized;
        /// later calls return the same array instance until reset clears the cache.
        /// </summary>
        public CardDefine[] getCardTokens(CardDefine card)
        {
            CardDefine[] result;
            if (this._cardTokenDict.TryGetValue(card, out result))
            {
                return result;
            }

            result = this.cardManager.evaluateCardTokens(card, this.getCardPoolSet());
            this._cardTokenDict.Add(card, result);
            return result;
        }

        /// <summary>
        /// Keywords are extracted from the formatted static description, with placeholders already
        /// replaced, and cached per define.
        /// </summary>
        public string[] getCardDefineReferedKeywords(CardDefine card)
        {
            string[] result;
            if (this._cardKeywordsDict.TryGetValue(card, out result))
            {
                return result;
            }

            string text = this.getCardDesc(card, false);
            result = this.cardManager.getKeywordsInDescription(text);
            this._cardKeywordsDict.Add(card, result);
            return result;
        }
    }
}
