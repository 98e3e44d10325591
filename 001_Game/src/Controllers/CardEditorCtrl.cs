/*
 * Drives the card editor screen for one card at a time. display loads a card definition and its
 * skins into the panel and fills every selector from game and editor data. It then renders the
 * skin, card face, custom properties, keywords, sounds and effects while a waiting blocker is
 * shown. Awake wires panel and graph editor events to handlers, and most of them change the
 * working CardDefine or the current skin in place, mark the page unsaved and refresh only the
 * affected part of the UI. Edits reach the card pool only through saveCard, which replaces the
 * pool's card and its skins with the working copies. Two nested classes serve selection dialogs:
 * one writes a chosen card pool into a property, the other edits node animation data for the
 * current skin.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UI;
using Game;
using UnityEngine;
using Game.Animations;
using System;
using System.IO;
using MukioI18n;

namespace Controllers
{
    /// <summary>
    /// Holds one working card (_cardDefine), its skin list and the skin on screen. The handlers
    /// below read these fields, so display has to run first and set them.
    /// </summary>
    class CardEditorCtrl : CardPoolEditor
    {
        /// <summary>
        /// 确认要删除这张卡牌吗？
        /// </summary>
        [TranslateMsg("尝试删除卡牌的警告")]
        public const string EDITOR_WARNING_DELETE_CARD = "确认要删除这张卡牌吗？";

        /// <summary>
        /// 卡牌编辑器
        /// </summary>
        [TranslateMsg("卡牌编辑器/标题")]
        public const string CARD_EDITOR_TITLE = "卡牌编辑器";

        /// <summary>
        /// 是否将更改保存到该卡牌中？
        /// </summary>
        [TranslateMsg("尝试退出一张卡牌的编辑页面，但没有保存情况下的警告")]
        public const string CARD_WARNING_UNSAVED_CHANGES = "是否将更改保存到该卡牌中？";

        /// <summary>
        /// 卡牌图片导出成功。
        /// </summary>
        [TranslateMsg("卡牌图片导出成功")]
        public const string CARD_PICTURE_EXPORTED = "卡牌图片导出成功。";

        /// <summary>
        /// 卡牌图片导出失败。
        /// </summary>
        [TranslateMsg("卡牌图片导出失败")]
        public const string CARD_PICTURE_EXPORT_FAILED = "卡牌图片导出失败。";

        /// <summary>
        /// 额外的关键词
        /// </summary>
        public static readonly List<string> cardDefineExtraKeywords = new List<string>
        {
            "spellDamage",
            "damageReduce"
        };

        /// <summary>
        /// 关键词对应的操作
        /// </summary>
        private static readonly Dictionary<string, (Action<CardDefine, object> set, Func<CardDefine, object> get)> keywordActions
            = new Dictionary<string, (Action<CardDefine, object> set, Func<CardDefine, object> get)>
            {
                {
                    "spellDamage",
                    (
                        (card, value) => CardDefineHelper.setSpellDamage(card, (int)value),
                        card => CardDefineHelper.getSpellDamage(card)
                    )
                },
                {
                    "damageReduce",
                    (
                        (card, value) => CardDefineHelper.setDamageReduce(card, (int)value),
                        card => CardDefineHelper.getDamageReduce(card)
                    )
                }
            };

        /// <summary>
        /// 单位类型
        /// </summary>
        private static readonly string[] _races = new[] { null, "Beast", "Demon", "Element", "Fairy", "God", "Machine", "Ghost" };

        /// <summary>
        /// 单位类型的名字
        /// </summary>
        private static readonly string[] _raceNames = new[]
        {
            "",
            "妖兽",
            "恶魔",
            "元素",
            "妖精",
            "神明",
            "机械",
            "幽灵",
        };

        /// <summary>
        /// 所有已占用的属性名
        /// </summary>
        public static readonly string[] takenPropNames = new string[]
        {
            "characterId",
            "life",
            "isToken",
            "cost",
            "attack",
            "spellDamage",
            "damageReduce",
            "keywords",
            "tags",
            "skillId",
            "skillRef",
            "_EDITABLE",
            "_CLONE_SOURCE",
            "isDead",
            "currentLife",
            "armor",
            "silence",
            "isDead",
            "isReady",
            "attackTimes"
        };

        /// <summary>
        /// Can be left unassigned in the inspector; Awake then looks it up among the children.
        /// </summary>
        [SerializeField]
        CardEditorPanel _ui;
        /// <summary>
        /// Working definition being edited. Handlers change it in place, and it reaches the card
        /// pool only when saveCard runs.
        /// </summary>
        private CardDefine _cardDefine;
        /// <summary>
        /// Skin currently shown. Name, subname, description, image and sound edits are written to
        /// this skin, not to the list as a whole.
        /// </summary>
        private CardSkinData _curCardSkin;
        /// <summary>
        /// Working skin list. Its order matches the skin dropdown, and the extra dropdown index
        /// equal to Count means "create a new skin" in onChangeSkin.
        /// </summary>
        private List<CardSkinData> _cardSkins = new();
        /// <summary>
        /// Master cards from every referenced pool. Character dropdown entry i maps to element i -
        /// 1, because entry 0 is the neutral option.
        /// </summary>
        private CardDefine[] _selectableCharacters;
        /// <summary>
        /// Card type ids in the same order as the type-name dropdown, so a dropdown index picks the
        /// type directly.
        /// </summary>
        private string[] _cardTypes;
        /// <summary>
        /// Language key used to read and write the name field. The subname and description fields
        /// have their own keys, so each field can show a different language.
        /// </summary>
        private string _curCardNameLang;
        private string _curCardSubnameLang;
        private string _curCardDescLang;
        /// <summary>
        /// Read from the editor each time instead of cached, so it always names the pool that is
        /// open now.
        /// </summary>
        private long curCardPoolId => game.editor.currentCardPoolId;

        /// <summary>
        /// Loads a card and its skins into the editor. The steps run in a fixed order because the
        /// later refresh steps read _curCardSkin and _cardDefine, which the earlier steps set.
        /// </summary>
        public async Task display(CardDefine cardDefine, CardSkinData[] skins)
        {
            // Every text field starts in the source language, so a freshly opened card shows its
            // untranslated text.
            _curCardNameLang = "SOURCE";
            _curCardSubnameLang = "SOURCE";
            _curCardDescLang = "SOURCE";

            // Awaited before anything else is set, so the character dropdown built further down
            // has its full list.
            _selectableCharacters = await getSelectableCharacters();

            _cardDefine = cardDefine;
            // Clears the list and refills it from the given array. Adding or removing skins in the
            // editor then leaves the caller's array unchanged.
            _cardSkins.Clear();
            _cardSkins.AddRange(skins);
            gameObject.SetActive(true);
            // Shows the waiting blocker for the whole load. The last line of this method removes
            // it again.
            scene.waitingBlocker.addWaitingTask(WaitingTask.CardEditor);

            _ui.reset();
            var typeNames = game.editor.getCardTypeNames();
            _cardTypes = game.editor.getCardTypes();
            _ui.initTypes(typeNames);
            // Short codes are listed in the same order as getLanguagesWithSource.
            // onInputFieldLangaugeChangedCallback relies on that order when it maps a dropdown
            // index back to a language key.
            var languages = game.lang.getLanguagesWithSource().Select(l => game.lang.getLanguageShortCode(l)).ToArray();
            _ui.initLanguages(languages);
            // _raceNames is parallel to _races, so a race dropdown index is also an index into
            // _races. Entry 0 (empty name) pairs with the null race.
            _ui.initTags(_raceNames.Select(n => game.lang._(n)).ToArray());
            _ui.setEffectTypes(game.card.getEffectNames());
            var customPropTypes = EditorManager.getCustomPropTypes();
            var customPropNames = game.editor.getCustomPropNames();
            _ui.setCustomPropertyTypes(customPropTypes, customPropNames);

            var keywords = EditorManager.editorKeywords;
            var cardTags = EditorManager.editorCardTags;
            // Each names array is paired by position with its values array. For example,
            // keywordNames[i] is the display name of keywordValues[i].
            var fieldProperties = new ValueInputFieldProperties
            {
                backText = game.lang._("返回"),
                keywordNames = keywords.Select(k => game.card.getKeywordName(k)).ToArray(),
                keywordValues = keywords.ToArray(),
                cardTagNames = cardTags.Select(t => game.card.getCardTagName(t)).ToArray(),
                cardTagValues = cardTags.ToArray(),
                anyPileName = game.editor.getAnyPileName(),
                pileNames = game.editor.getAllPileNames(),
                pileValues = game.editor.getAllPileValues(),
                buffValues = game.editor.getBuffReferenceRecursions()
            };
            _ui.initValueInputFieldProperties(fieldProperties);

            _ui.setId(cardDefine.id);
            // IndexOf returns -1 when the card's type is not in the list. The raw type string is
            // passed as well, so the panel still has the text.
            _ui.setType(Array.IndexOf(_cardTypes, cardDefine.type), cardDefine.type);
            _ui.setIsToken(cardDefine.isToken());
            _ui.setTags(cardDefine.getTags());

            // Creates a default skin when the list is empty, which guarantees resetSkin below has
            // a skin at index 0.
            updateSkinNames();

            // The translated neutral entry is prepended, so dropdown entry k + 1 shows
            // _selectableCharacters[k].
            var characters = _selectableCharacters.Select(c =>
            {
                var poolRef = getCardPoolReference(c.cardPoolId);
                var cardSkinData = game.card.getCardSkin(poolRef, c.id);
                return game.card.getCardName(poolRef, cardSkinData);
            }).Prepend(game.lang._("中立"));

            // FindIndex returns -1 when no master matches the card's character reference, and
            // adding 1 turns that into entry 0 (neutral). A match at position 2 selects entry 3.
            int charIndex = Array.FindIndex(_selectableCharacters, c =>
            {
                var charRef = cardDefine.getCharacterRef();
                return c.cardPoolId == charRef.cardPoolId && c.id == charRef.defineId;
            }) + 1;

            _ui.setSelectableCharacters(characters.ToArray());
            _ui.setCharacter(charIndex);
            _ui.setCost(cardDefine.getCost().ToString());
            _ui.setAttack(cardDefine.getAttack().ToString());
            _ui.setLife(cardDefine.getLife().ToString());

            // The first tag doubles as the race. A first tag that is not in _races gives -1, which
            // is clamped to 0, but its text is still passed. For example, tags ["Dragon"] give
            // index 0 with "Dragon", while ["Demon"] gives index 2.
            var tags = cardDefine.getTags();
            var raceIndex = 0;
            var race = string.Empty;
            if (tags != null && tags.Length > 0)
            {
                raceIndex = Array.IndexOf(_races, tags[0]);
                race = tags[0];
            }
            if (raceIndex < 0) raceIndex = 0;

            _ui.setRace(raceIndex, race);

            // resetSkin must come first because updateCardType and updateSoundItems read
            // _curCardSkin.
            await resetSkin();
            await updateCardType();
            await updateCustomProperties();
            await updateKeywords();
            await updateSoundItems();

            // Only GeneratedEffect entries are listed and editable here; other effect types stay
            // on the card unchanged. The first listed effect is opened in the graph.
            var effects = cardDefine.getEffects().OfType<GeneratedEffect>().ToArray();
            // Hides the graph first, so a card with no generated effects does not keep showing the
            // previous card's graph.
            _effectEditorCtrl.hideActionGraph();

            if (effects.Length > 0)
            {
                await _effectEditorCtrl.display(effects[0]);
            }

            _effectEditorCtrl.updateEventTriggerTimes();
            updateEffectList(effects);
            _graphEditor.display();
            scene.waitingBlocker.removeWaitingTask(WaitingTask.CardEditor);
        }

        /// <summary>
        /// Opens the card from a display page. A null page is ignored, and a page without a card
        /// only updates displayInfo.
        /// </summary>
        public override async Task display(CardPoolDisplayPage info)
        {
            if (info == null)
            {
                return;
            }

            displayInfo = info;
            var cardDefine = info?.displayObj?.cardDefine;
            if (cardDefine != null)
            {
                // Skins that are not a CardSkinData[] become an empty array. updateSkinNames then
                // creates one default skin.
                var cardSkinDatas = info.skins as CardSkinData[] ?? Array.Empty<CardSkinData>();
                await display(cardDefine, cardSkinDatas);
                // Restored after display so the title reflects the page's own saved state.
                if (info.unsaved)
                {
                    markUnsaved();
                }
                else
                {
                    clearUnsaved();
                }
            }
        }

        /// <summary>
        /// Cleans up loaded visual effects that neither the current skin nor the card's generated
        /// effects still use.
        /// </summary>
        public override void hide()
        {
            base.hide();
            AnimationManager.cleanUnusedVisualEffects(_curCardSkin, _cardDefine.getGeneratedEffects());
        }

        /// <summary>
        /// The base call sets hasUnsavedChanges first, so the title built here already includes the
        /// unsaved mark.
        /// </summary>
        public override void markUnsaved()
        {
            base.markUnsaved();
            _ui.setTitleText(scene.editor.getTitleText(hasUnsavedChanges, game.lang._(CARD_EDITOR_TITLE)));
        }

        public override void clearUnsaved()
        {
            // Same title rebuild as markUnsaved, run after the base has cleared the flag.
            base.clearUnsaved();
            _ui.setTitleText(scene.editor.getTitleText(hasUnsavedChanges, game.lang._(CARD_EDITOR_TITLE)));
        }

        /// <summary>
        /// Subscribes every panel, effect editor and graph editor event to its handler. Each
        /// handler relies on _ui having been resolved here.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (_ui == null) _ui = GetComponentInChildren<CardEditorPanel>();

            _ui.onChangeSkin += onChangeSkin;
            _ui.onChangeSkinName += onChangeSkinName;
            _ui.onClickDeleteSkinButton += onDeleteSkin;
            _ui.onChangeType += onChangeType;
            _ui.onIsTokenToggleValueChanged += onIsTokenToggleValueChanged;
            _ui.onChangeCharacter += onChangeCharacter;
            _ui.onSaveCardFaceToImage += onSaveCardFaceToImage;
            _ui.onChangeCost += onChangeCost;
            _ui.onChangeName += onChangeName;
            _ui.onChangeSubName += onChangeSubName;
            _ui.onNeedSelectImage += onNeedSelectImage;
            _ui.onChangeDesc += onChangeDesc;
            _ui.onChangeAttack += onChangeAttack;
            _ui.onChangeLife += onChangeLife;
            _ui.onChangeRace += onChangeRace;
            _ui.onInputFieldLanguageChanged += onInputFieldLangaugeChangedCallback;
            _ui.onInputFieldDeselect += onInputFieldDeselectCallback;
            _ui.onClickEditEffectButton += onClickEditEffectButton;
            _ui.onClickRemoveEffectButton += onClickRemoveEffectButton;
            _ui.onClickAddEffectMenu += onClickAddEffectMenu;
            _ui.onEffectListItemInputFieldEndEdit += onEffectListItemInputFieldEndEditCallback;

            _effectEditorCtrl.onCreateEffect += onCreateEffect;
            _effectEditorCtrl.OnGraphEdited += onGraphEdited;

            _ui.onClickDeleteButton += onClickDeleteCardButton;
            _ui.onClickCopyCardButton += onClickCopyCardButton;
            _ui.onClickSaveButton += onClickSaveButton;
            _ui.onClickCloseButton += onClickCloseButton;
            _ui.onClickSkillRefButton += onClickSkillRefButton;
            _ui.onSkillRefEditButtonClicked += onSkillRefEditButtonClicked;
            _ui.onChangeTag += onChangeTag;
            _ui.onSoundButtonClicked += onSoundButtonClickedCallback;
            _ui.onConfirmCreateCustomProperty += onConfirmCreateCustomPropertyCallback;
            _ui.onDeleteCustomProperty += onDeleteCustomPropertyCallback;
            _ui.onPropertyValueChanged += onPropertyValueChangedCallback;
            _ui.onClickPropertyButton += onClickPropertyButtonCallback;
            _graphEditor.onOpenNodeAnimationDialog += onOpenNodeAnimationDialogCallback;
        }

        /// <summary>
        /// The index one past the last skin stands for "new skin". With 2 skins, index 2 creates a
        /// skin, appends it at index 2 and then shows it.
        /// </summary>
        async void onChangeSkin(int skinIndex)
        {
            markUnsaved();
            if (skinIndex == _cardSkins.Count)
            {
                _curCardSkin = game.card.createSkin(curCardPoolId, _cardDefine.id);
                // Gives the new skin an empty sound slot for each sound name of the current card
                // type.
                initSkinSoundRefs(_curCardSkin);
                _cardSkins.Add(_curCardSkin);
                updateSkinNames();
            }

            await setSkin(skinIndex);
        }

        /// <summary>
        /// Renames the current skin, refreshes the dropdown and re-shows the skin.
        /// setSkin(CardSkinData) finds the skin's dropdown index by skinId.
        /// </summary>
        async void onChangeSkinName(string skinName)
        {
            markUnsaved();
            _curCardSkin.skinName = skinName;
            updateSkinNames();
            await setSkin(_curCardSkin);
        }

        async void onDeleteSkin()
        {
            this.markUnsaved();
            // A card always keeps at least one skin; the attempt is only logged.
            if (_cardSkins.Count <= 1)
            {
                Debug.LogWarning("你不能删除卡牌的最后一个皮肤");
                return;
            }

            // After the removal, the first remaining skin is shown.
            _cardSkins.Remove(_curCardSkin);
            updateSkinNames();
            await resetSkin();
        }

        /// <summary>
        /// The type decides the card face, whether a skill reference applies and which sound slots
        /// exist, so updateCardType re-runs all three.
        /// </summary>
        async void onChangeType(int typeIndex)
        {
            markUnsaved();
            _cardDefine.type = _cardTypes[typeIndex];
            _ui.setType(typeIndex, _cardTypes[typeIndex]);
            await updateCardType();
        }

        void onIsTokenToggleValueChanged(bool value)
        {
            markUnsaved();
            _cardDefine.setIsToken(value);
        }

        /// <summary>
        /// Entry 0 is neutral and stores DefineReference.Empty. Any other entry is shifted down by
        /// one into _selectableCharacters.
        /// </summary>
        void onChangeCharacter(int characterIndex)
        {
            markUnsaved();
            if (characterIndex < 1)
            {
                _cardDefine.setCharacterRef(DefineReference.Empty);
            }
            else
            {
                _cardDefine.setCharacterRef(new DefineReference(_selectableCharacters[characterIndex - 1].cardPoolId,
                    _selectableCharacters[characterIndex - 1].id));
            }
        }

        /// <summary>
        /// Renders the card face with the current skin to an image. A false result shows nothing.
        /// </summary>
        async void onSaveCardFaceToImage()
        {
            try
            {
                var isSuccessful = await game.ui.cardshot(_cardDefine, _curCardSkin);
                if (isSuccessful)
                {
                    string title = game.lang._("提示"), message = game.lang._(CARD_PICTURE_EXPORTED);
                    game.ui.dialog.ShowConfirm(title, message);
                }
            }
            catch (System.Exception)
            {
                // Shows a failure dialog and then rethrows. Because this is an async void handler,
                // no caller observes the rethrown exception.
                string title = game.lang._("错误"), message = game.lang._(CARD_PICTURE_EXPORT_FAILED);
                game.ui.dialog.ShowConfirm(title, message);

                throw;
            }
        }

        /// <summary>
        /// Text that does not parse as an int is ignored and the card is not marked unsaved. "12"
        /// stores 12, while "1a" changes nothing.
        /// </summary>
        void onChangeCost(string cost)
        {
            if (int.TryParse(cost, out var result))
            {
                markUnsaved();
                _cardDefine.setProp("cost", result);
                _ui.setCost(cost);
            }
        }

        async void onChangeName(string name)
        {
            markUnsaved();
            // Writes the name for the language currently chosen for the name field, leaving other
            // languages untouched.
            game.card.setCardName(getCurrentCardPoolRef(), _curCardSkin, _curCardNameLang, name);
            _ui.setName(name);
            // Re-runs the card-type refresh, which redraws the skill reference and the sound
            // items.
            await updateCardType();
        }

        void onChangeSubName(string subName)
        {
            markUnsaved();
            game.card.setCardSubname(getCurrentCardPoolRef(), _curCardSkin, _curCardSubnameLang, subName);
            _ui.setSubName(subName);
        }

        /// <summary>
        /// Asks for an external image at 512 by 512. A cancelled pick returns null and leaves the
        /// card unmarked.
        /// </summary>
        async Task<Sprite> onNeedSelectImage()
        {
            var sprite = await game.card.selectExternalImage(512, 512);
            if (sprite != null)
            {
                markUnsaved();
                // The image path is always stored under the source language, whatever language the
                // text fields show.
                game.card.setCardImagePath(getCurrentCardPoolRef(), _curCardSkin, "SOURCE", game.card.getResourcePath(sprite));
            }

            return sprite;
        }

        void onChangeDesc(string desc)
        {
            markUnsaved();
            // Writes the description in the language chosen for the description field only.
            game.card.setCardDesc(getCurrentCardPoolRef(), _curCardSkin, _curCardDescLang, desc);
            _ui.setDesc(desc);
        }

        /// <summary>
        /// Same parse rule as onChangeCost: only an int value updates the attack and marks the card
        /// unsaved.
        /// </summary>
        void onChangeAttack(string attack)
        {
            if (int.TryParse(attack, out var result))
            {
                markUnsaved();
                _cardDefine.setProp("attack", result);
                _ui.setAttack(attack);
            }
        }

        /// <summary>
        /// Same parse rule as onChangeCost, applied to life.
        /// </summary>
        void onChangeLife(string life)
        {
            if (int.TryParse(life, out var result))
            {
                markUnsaved();
                _cardDefine.setProp("life", result);
                _ui.setLife(life);
            }
        }

        /// <summary>
        /// The race lives in tags[0]. A card without tags gets a one-slot array so the race can be
        /// placed.
        /// </summary>
        void onChangeRace(int index)
        {
            markUnsaved();
            var tags = _cardDefine.getTags();
            if (tags == null || tags.Length < 1) tags = new string[1];

            if (index >= 0)
            {
                tags[0] = _races[index];
            }
            else
            {
                tags[0] = null;
                index = -1;
            }

            // Null and empty entries are dropped, so choosing the empty race removes the first tag
            // and the next tag moves into slot 0. For example, ["Demon","Elite"] with index 0
            // becomes [null,"Elite"] and then ["Elite"].
            tags = tags.Where(s => !string.IsNullOrEmpty(s)).ToArray();
            _cardDefine.setTags(tags);
            _ui.setTags(tags);
            _ui.setRace(index, tags.Length > 0 ? tags[0] : string.Empty);
        }
        /// <summary>
        /// languageIndex is a position in getLanguagesWithSource, the order used to build the
        /// language dropdown. Only the edited field's language changes, and updateSkin then reloads
        /// that field's text in the new language.
        /// </summary>
        async void onInputFieldLangaugeChangedCallback(int languageIndex, CardEditorPanel.CardInputField field)
        {
            switch (field)
            {
                case CardEditorPanel.CardInputField.Name:
                    _curCardNameLang = game.lang.getLanguagesWithSource()[languageIndex];
                    break;

                case CardEditorPanel.CardInputField.Subname:
                    _curCardSubnameLang = game.lang.getLanguagesWithSource()[languageIndex];
                    break;

                case CardEditorPanel.CardInputField.Description:
                    _curCardDescLang = game.lang.getLanguagesWithSource()[languageIndex];
                    break;
            }

            await updateSkin();
        }

        /// <summary>
        /// Hides the input of the field that lost focus and reloads the skin text from the stored
        /// data.
        /// </summary>
        async void onInputFieldDeselectCallback(CardEditorPanel.CardInputField field)
        {
            switch (field)
            {
                case CardEditorPanel.CardInputField.Name:
                    _ui.setNameInputFieldActive(false);
                    break;

                case CardEditorPanel.CardInputField.Subname:
                    _ui.setSubnameInputFieldActive(false);
                    break;

                case CardEditorPanel.CardInputField.Description:
                    _ui.setDescInputFieldActive(false);
                    break;
            }

            await updateSkin();
        }

        /// <summary>
        /// Sends each sound item button to its handler; the sound index is the position among the
        /// card type's sound names.
        /// </summary>
        void onSoundButtonClickedCallback(int soundIndex, SoundItem.Buttons button)
        {
            switch (button)
            {
                case SoundItem.Buttons.Sound:
                    onSoundSelectButtonClickedCallback(soundIndex);
                    break;

                case SoundItem.Buttons.Play:
                    onSoundPlayButtonClickedCallback(soundIndex);
                    break;

                case SoundItem.Buttons.Delete:
                    onSoundDeleteButtonClickedCallback(soundIndex);
                    break;
            }
        }

        /// <summary>
        /// Makes the item non-interactive while the file dialog and save run, so it cannot be
        /// clicked twice, and makes it interactive again afterwards.
        /// </summary>
        async void onSoundSelectButtonClickedCallback(int soundIndex)
        {
            _ui.setSoundItemInteractable(soundIndex, false);
            await selectSound(soundIndex);
            _ui.setSoundItemInteractable(soundIndex, true);
        }

        async void onSoundPlayButtonClickedCallback(int index)
        {
            // Creates any missing sound slots first, so getCurrentSoundRef finds a ref for every
            // index.
            initSkinSoundRefs(_curCardSkin);
            var skinSoundRef = getCurrentSoundRef(index);
            var clip = await game.card.loadSound(getCurrentCardPoolRef(), skinSoundRef.path);

            // Plays nothing when no clip could be loaded, for example when the slot has no path.
            if (clip != null)
            {
                game.seManager.playSE(clip);
            }
        }

        async void onSoundDeleteButtonClickedCallback(int index)
        {
            // Clears the slot's path but keeps the slot itself, then redraws the sound items.
            getCurrentSoundRef(index).path = null;
            await updateSoundItems();
        }

        /// <summary>
        /// Opens a selection panel limited to skill cards. It starts in the pool of the existing
        /// skill reference, or in the current pool when the card has none. The chosen card arrives
        /// in onCardSelected with a CardSelectSourceSkill.
        /// </summary>
        async void onClickSkillRefButton()
        {
            var cardPoolId = curCardPoolId;
            var refs = _cardDefine.getSkillRef();
            if (refs != null && refs.defineId != default)
            {
                cardPoolId = refs.cardPoolId;
            }
            await displayCardSelectPanel(new CardSelectSourceSkill(), new[] {cardPoolId}, null,
                card => card.isSkill());
        }

        /// <summary>
        /// Opens the referenced skill card for editing. The callback stores a reference to
        /// whichever card the editor returns.
        /// </summary>
        async void onSkillRefEditButtonClicked()
        {
            DefineReference refs = _cardDefine.getSkillRef();

            await scene.editor.openReferedCard(refs, async cardDefine =>
            {
                markUnsaved();
                await setSkillRef(cardDefine.getDefineRef());
            });
        }

        /// <summary>
        /// Splits on ASCII comma, space and full-width comma and drops empty pieces. For example,
        /// "Demon, Elite" gives ["Demon","Elite"].
        /// </summary>
        void onChangeTag(string text)
        {
            markUnsaved();
            var tags = text.Split(new[] { ',', ' ', '，' });
            tags = tags.Where(s => !string.IsNullOrEmpty(s)).ToArray();
            _cardDefine.setTags(tags);
            _ui.setTags(tags);

            // The first tag is treated as the race. A tag not in _races gives index -1 but keeps
            // its text.
            if (tags.Length > 0)
            {
                var race = tags[0];
                var index = Array.IndexOf(_races, race);
                _ui.setRace(index, race);
            }
            else
            {
                _ui.setRace(-1, string.Empty);
            }
        }

        /// <summary>
        /// Rejects an empty name and a taken name, showing the error in the dialog and keeping the
        /// dialog open.
        /// </summary>
        async void onConfirmCreateCustomPropertyCallback(PropertyItemInfo item)
        {
            if (string.IsNullOrEmpty(item.propertyName))
            {
                var error = game.lang._("请输入名称！");
                _ui.showCustomPropertyDialogError(error);
                return;
            }

            if (isPropertyNameTaken(item.propertyName))
            {
                var error = game.lang._("该名称已被使用！");
                _ui.showCustomPropertyDialogError(error);
                return;
            }

            var value = item.value;
            // A property created without a value gets the default for its chosen type.
            if (value == null)
            {
                value = NodeValueTypeHelper.getDefaultValue(item.type);
            }

            // The value is cloned, so later edits in the dialog do not reach the stored property
            // through a shared object.
            value = ListValueHelper.cloneValue(value);
            setCardProp(true, item.propertyName, value);
            markUnsaved();
            _ui.displayCustomPropertyDialog(false);
            await updateCustomProperties();
        }

        /// <summary>
        /// Clones and stores the edited value, then refreshes only that one item instead of the
        /// whole list.
        /// </summary>
        void onPropertyValueChangedCallback(bool isCustom, string name, object value)
        {
            value = ListValueHelper.cloneValue(value);
            setCardProp(isCustom, name, value);
            markUnsaved();
            updatePropertyItem(isCustom, name);
        }

        /// <summary>
        /// itemIndexes is the path to an element inside a possibly nested list value. It is passed
        /// on to the handler for the clicked button.
        /// </summary>
        void onClickPropertyButtonCallback(bool isCustom, string name, int[] itemIndexes, ValueInputFieldButton button)
        {
            switch (button)
            {
                case ValueInputFieldButton.CardButton:
                    onClickPropertyCardButtonCallback(isCustom, name, itemIndexes);
                    break;

                case ValueInputFieldButton.CardEditButton:
                    onClickPropertyCardEditButtonCallback(isCustom, name, itemIndexes);
                    break;

                case ValueInputFieldButton.BuffEditButton:
                    onClickPropertyBuffEditButtonCallback(isCustom, name, itemIndexes);
                    break;

                case ValueInputFieldButton.CardPoolButton:
                    onClickPropertyCardPoolButtonCallback(name, itemIndexes);
                    break;
            }
        }

        /// <summary>
        /// Does nothing when the property has no value. It opens the card selection panel and
        /// passes the property name and element path. onCardSelected then writes the chosen card
        /// back to that element.
        /// </summary>
        async void onClickPropertyCardButtonCallback(bool isCustom, string name, int[] itemIndexes)
        {
            var oldValue = _cardDefine.getProp<object>(name);
            if (oldValue == null)
            {
                return;
            }

            var cardPoolId = curCardPoolId;
            var oldDefineRef = default(DefineReference);
            // When the element already holds a card reference with a non-default id, the panel
            // starts in that reference's pool.
            if (ListValueHelper.tryGetListElementByIndexes(oldValue, itemIndexes, out oldDefineRef) &&
                oldDefineRef.defineId != default)
            {
                cardPoolId = oldDefineRef.cardPoolId;
            }

            var cardSelectSource = new CardSelectSourceCustomProperty
            {
                propName = name,
				propIndexes = itemIndexes
            };
            await displayCardSelectPanel(cardSelectSource, new[] {cardPoolId}, null, cardDefine => true);
        }

        /// <summary>
        /// Opens the card referenced at the element path. When the editor returns a card, that
        /// element is replaced with a reference to it and the item is redrawn.
        /// </summary>
        async void onClickPropertyCardEditButtonCallback(bool isCustom, string name, int[] itemIndexes)
        {
            var value = _cardDefine.getProp<object>(name);
            if (ListValueHelper.tryGetListElementByIndexes(value, itemIndexes, out DefineReference defineRef))
            {
                await scene.editor.openReferedCard(defineRef, cardDefine =>
                {
                    var cardDefineRef =
                        new DefineReference(cardDefine.cardPoolId, cardDefine.id);
                    if (ListValueHelper.replaceListElementByIndexes(value, itemIndexes, cardDefineRef,
                        out var newValue))
                    {
                        setCardProp(isCustom, name, newValue);
                        markUnsaved();
                        updatePropertyItem(isCustom, name);
                    }
                });
            }
        }

        /// <summary>
        /// Opens the buff editor for the buff referenced at the element path. A path that does not
        /// resolve, or an unknown buff, does nothing.
        /// </summary>
        async void onClickPropertyBuffEditButtonCallback(bool isCustom, string name, int[] itemIndexes)
        {
            var oldValue = _cardDefine.getProp<object>(name);
            if (oldValue == null)
            {
                return;
            }

            if (ListValueHelper.tryGetListElementByIndexes(oldValue, itemIndexes, out DefineReference defineRef))
            {
                var poolRef = getCardPoolReference(defineRef.cardPoolId);
                if (game.card.tryGetBuffDefine(poolRef, defineRef.defineId, out var buffDefine))
                {
                    await scene.editor.openBuffEditor(buffDefine);
                }
            }
        }

        /// <summary>
        /// Opens a single card pool selection. When the user confirms,
        /// CardPoolSelectSourceCustomProperty.Confirm writes the choice through
        /// setCustomPropertyCardPool.
        /// </summary>
        async void onClickPropertyCardPoolButtonCallback(string name, int[] itemIndexes)
        {
            var oldValue = _cardDefine.getProp<object>(name);
            if (oldValue == null)
            {
                return;
            }

            var cardPoolSelectSource = new CardPoolSelectSourceCustomProperty(this, getCardPoolReferenceEnv())
            {
                title = game.lang._("选择卡池"),
                propName = name,
				propIndexes = itemIndexes
            };
            await scene.displayCardPoolSingleSelectPanel(cardPoolSelectSource);
        }

        async void onDeleteCustomPropertyCallback(string name)
        {
            _cardDefine.removeProp(name);
            markUnsaved();
            await updateCustomProperties();
        }

        /// <summary>
        /// Adds a newly created effect to this card. The effect is tied to the card and detached
        /// from any buff.
        /// </summary>
        async void onCreateEffect(GeneratedEffect effect)
        {
            markUnsaved();
            effect.cardDefineRef = _cardDefine.getDefineRef();
            effect.buffDefineRef = null;
            var lastEffects = _cardDefine.getEffects().OfType<GeneratedEffect>();
            // The default name is numbered after the existing generated effects: with 2 of them,
            // the new one gets number 3.
            effect.name = getEffectDefaultName(effect, lastEffects.Count() + 1);
            // effects holds only the generated effects for the list UI, while setEffects receives
            // the full effect list with the new effect at the end.
            var effects = lastEffects.Append(effect).ToArray();
            _cardDefine.setEffects(_cardDefine.getEffects().Append(effect).ToArray());
            await _effectEditorCtrl.display(effect);
            _graphEditor.updateUndoRedoButton();
            updateEffectList(effects);
            // Scrolls the effect list to its end, where the new effect sits.
            _ui.setEffectScrollValue(1f);
        }

        /// <summary>
        /// index is the position among GeneratedEffect entries, the same order updateEffectList
        /// shows. Clicking the effect that is already open starts renaming it; clicking another
        /// effect opens that one in the graph.
        /// </summary>
        async void onClickEditEffectButton(int index)
        {
            var effects = _cardDefine.getEffects().OfType<GeneratedEffect>();
            var clickedEffect = effects.ElementAt(index);

            if (ReferenceEquals(_effectEditorCtrl.getCurrentEffect(), clickedEffect))
            {
                var clickedEffectName = clickedEffect?.name ?? string.Empty;
                _ui.showEffectListItemInputField(index, clickedEffectName);
            }
            else
            {
                await _effectEditorCtrl.display(clickedEffect);
                updateEffectList(effects.ToArray());
                _graphEditor.updateUndoRedoButton();
            }
        }

        /// <summary>
        /// Removes the effect by reference from the card's full list, so other effects keep their
        /// order.
        /// </summary>
        void onClickRemoveEffectButton(int index)
        {
            markUnsaved();
            var effects = _cardDefine.getEffects().OfType<GeneratedEffect>();
            var removedEffect = effects.ElementAt(index);
            var remainEffects = effects.Where(e => !ReferenceEquals(e, removedEffect)).ToArray();
            _cardDefine.setEffects(_cardDefine.getEffects().Where(e => !ReferenceEquals(e, removedEffect)).ToArray());

            // If the removed effect is the one open in the graph, the graph is hidden.
            if (ReferenceEquals(_effectEditorCtrl.getCurrentEffect(), removedEffect))
            {
                _effectEditorCtrl.hideActionGraph();
            }

            updateEffectList(remainEffects);
        }

        void onClickAddEffectMenu(int index)
        {
            _effectEditorCtrl.createEffectByIndex(index);
        }

        /// <summary>
        /// An empty name is ignored and the input field stays open. Otherwise the effect at that
        /// list position is renamed.
        /// </summary>
        void onEffectListItemInputFieldEndEditCallback(int index, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            var effects = _cardDefine.getEffects().OfType<GeneratedEffect>();
            var clickedEffect = effects.ElementAt(index);
            clickedEffect.name = value;
            _ui.hideEffectListItemInputField(index);
            updateEffectList(effects.ToArray());
        }

        /// <summary>
        /// Deletes the card only after the user confirms. It then removes the card from the pool,
        /// marks the pool unsaved, drops the card's display page and closes with forceSave set.
        /// </summary>
        void onClickDeleteCardButton()
        {
            game.ui.dialog.ShowQuestion(
                game.langManager.getString("警告"),
                game.langManager.getString(EDITOR_WARNING_DELETE_CARD),
                async () =>
                {
                    game.card.removeCard(_cardDefine);
                    scene.editor.markCardPoolUnsaved(curCardPoolId);
                    scene.editor.removeDisplayPageOfObject(_cardDefine);
                    await exit(true);
                }
            );
        }

        /// <summary>
        /// Copies a reference to this card through the scene editor and shows a hint on the panel.
        /// </summary>
        public void onClickCopyCardButton()
        {
            scene.editor.copyCard(_cardDefine.getDefineRef());
            _ui.showCopyHint();
        }

        void onClickSaveButton()
        {
            saveCard();
        }

        /// <summary>
        /// When there are unsaved changes, option 0 saves and closes, option 1 drops the page and
        /// closes without saving, and option 2 (cancel) leaves the editor open.
        /// </summary>
        async void onClickCloseButton()
        {
            if (hasUnsavedChanges)
            {
                var title = game.lang._("警告");
                var message = game.lang._(CARD_WARNING_UNSAVED_CHANGES);
                var optionTexts = new string[]
                {
                    game.lang._("保存"),
                    game.lang._("不保存"),
                    game.lang._("取消")
                };
                var onClickOption = new Action<int>(async index =>
                {
                    if (index == 0)
                    {
                        saveCard();
                        await exit();
                    }
                    else if (index == 1)
                    {
                        scene.editor.removeDisplayPageOfObject(_cardDefine);
                        await exit();
                    }
                });
                game.ui.dialog.ShowOptions(title, message, optionTexts, onClickOption);
            }
            else
            {
                await exit();
            }
        }

        void onGraphEdited()
        {
            markUnsaved();
        }

        /// <summary>
        /// Opens the animation dialog for a graph node. The source reads _curCardSkin through a
        /// lambda each time, so switching skins later is reflected in the dialog.
        /// </summary>
        void onOpenNodeAnimationDialogCallback(Node node)
        {
            var names = game.anims.getNodeVisualEffectEventEditorNames(node);
            var viewData = game.anims.getNodeAnimationViewData(node, _curCardSkin);
            var colorViewDatas = game.anims.getAnimationColorViewDataForNode(node, _curCardSkin);
            _graphEditor.displayAnimationDialog(new VFXSelectSourceNode(this, node, () => _curCardSkin));
            _graphEditor.initNodeAnimationDialogEvents(names);
            _graphEditor.updateAnimationDialog(viewData);
            _graphEditor.updateAnimationDialogColors(colorViewDatas);
        }

        /// <summary>
        /// Receives the results of the card selection panels. The source type tells whether a skill
        /// reference or a property element was being chosen.
        /// </summary>
        protected override async void onCardSelected(ICardSelectSource source, CardDefine cardDefine)
        {
            base.onCardSelected(source, cardDefine);
            switch (source)
            {
                case CardSelectSourceSkill _:
                    markUnsaved();
                    await setSkillRef(cardDefine.getDefineRef());
                    break;

                case CardSelectSourceCustomProperty customPropertySource:
                    var propName = customPropertySource.propName;
					var propIndexes = customPropertySource.propIndexes;
                    var oldValue = _cardDefine.getProp<object>(propName);
                    var newRef = cardDefine.getDefineRef();
                    // A property counts as custom unless its name is in takenPropNames.
                    var propIsCustom = !isPropertyNameBuiltin(propName);
                    // The item is redrawn even when the element path does not resolve and the
                    // value is left unchanged.
                    if (ListValueHelper.replaceListElementByIndexes(oldValue, propIndexes, newRef, out var newValue))
                    {
                        setCardProp(propIsCustom, propName, newValue);
                    }

                    updatePropertyItem(propIsCustom, propName);
                    markUnsaved();
                    break;
            }
        }

        /// <summary>
        /// Collects master cards from every pool in the reference environment. A pool that does not
        /// load (null second item) is skipped.
        /// </summary>
        private async Task<CardDefine[]> getSelectableCharacters()
        {
            var cardList = new List<CardDefine>();
            foreach (var cardPoolRef in getCardPoolReferenceEnv())
            {
                var pool = (await game.card.getOrLoadCardPool(cardPoolRef, false)).Item2;
                if (pool != null)
                {
                    cardList.AddRange(pool.cardDefineList.Where(c => c.isMaster()));
                }
            }

            return cardList.ToArray();
        }

        /// <summary>
        /// Spell and skill cards share the spell face, items get the item face, and everything else
        /// uses the servant face.
        /// </summary>
        private async Task updateCardType()
        {
            var cardDefine = _cardDefine;
            var cardFaceType = CardFaceType.Servant;
            if (cardDefine.isSpell() || cardDefine.isSkill())
            {
                //技能卡和法术的展示方式是一样的
                cardFaceType = CardFaceType.Spell;
            }
            else if (cardDefine.isItem())
            {
                cardFaceType = CardFaceType.Item;
            }

            _ui.switchCardFace(cardFaceType);

            // Only master cards have a skill reference. For other cards, both skill properties are
            // removed and the skill display is cleared.
            _ui.setSkillRefVisible(cardDefine.isMaster());
            if (cardDefine.isMaster())
            {
                await setSkillRef(cardDefine.getSkillRef());
            }
            else
            {
                cardDefine.removeProp("skillId");
                cardDefine.removeProp("skillRef");
                await setSkillRef(null);
            }

            // The sound slots depend on the card type, so they are rebuilt after every type
            // refresh.
            await updateSoundItems();
        }

        private void updateSkinNames()
        {
            // Keeps the invariant that the card has at least one skin by creating a default skin
            // when the list is empty.
            if (_cardSkins.Count < 1)
            {
                var skin = game.card.createSkin(curCardPoolId, _cardDefine.id);
                initSkinSoundRefs(skin);
                _cardSkins.Add(skin);
            }
            _ui.setSkinNames(_cardSkins.Select(s => game.card.getCardName(getCurrentCardPoolRef(), s)).ToArray());
        }

        /// <summary>
        /// Always shows the first skin, at dropdown index 0.
        /// </summary>
        Task resetSkin() => setSkin(0, getDefaultSkin());

        Task updateSkin() => setSkin(_curCardSkin);

        /// <summary>
        /// Shows the skin at a dropdown position, which must be a valid index into _cardSkins.
        /// </summary>
        Task setSkin(int index)
        {
            var skin = _cardSkins[index];
            return setSkin(index, skin);
        }

        /// <summary>
        /// Finds the dropdown position by skinId, giving -1 when the skin is no longer in the list.
        /// </summary>
        Task setSkin(CardSkinData skin)
        {
            var index = _cardSkins.FindIndex(s => s.skinId == skin.skinId);
            return setSkin(index, skin);
        }

        /// <summary>
        /// Makes the skin current, then fills each text field in that field's own language. The
        /// image is loaded last because it is awaited.
        /// </summary>
        async Task setSkin(int index, CardSkinData skin)
        {
            _curCardSkin = skin;
            var cardPoolRef = getCurrentCardPoolRef();

            _ui.setSkin(index);
            _ui.setName(game.card.getLocalizedCardName(cardPoolRef, skin, _curCardNameLang));
            _ui.setSubName(game.card.getLocalizedCardSubname(cardPoolRef, skin, _curCardSubnameLang));
            _ui.setDesc(game.card.getLocalizedString(cardPoolRef, skin.descKey, _curCardDescLang));

            var sprite = await game.card.loadCardImage(cardPoolRef, skin, true);
            _ui.setImage(sprite);
        }

        CardSkinData getDefaultSkin()
        {
            return _cardSkins.FirstOrDefault();
        }

        /// <summary>
        /// Looks up a skin by id, returning the default (null for a class) when none matches.
        /// </summary>
        CardSkinData getSkin(int skinId)
        {
            return _cardSkins.FirstOrDefault(s => s.skinId == skinId);
        }

        /// <summary>
        /// A null reference only clears the skill display and leaves the card unchanged. Any other
        /// reference is stored on the card and shown with its image and name.
        /// </summary>
        private async Task setSkillRef(DefineReference defRef)
        {
            if (defRef == null)
            {
                _ui.setSkillRef(null, string.Empty);
            }
            else
            {
                _cardDefine.setSkillRef(defRef);
                var poolRef = getCardPoolReference(defRef.cardPoolId);
                var skinData = game.card.getCardSkin(poolRef, defRef.defineId);
                Sprite sprite;
                string name;
                if (skinData != null)
                {
                    sprite = await game.card.loadCardImage(poolRef, skinData, true);
                    name = game.card.getCardName(poolRef, skinData);
                }
                else
                {
                    // Falls back to the default sprite and a translated "unknown card" label when
                    // the referenced card has no skin in its pool.
                    sprite = game.card.getDefaultSprite();
                    name = game.lang._("未知卡牌");
                }

                _ui.setSkillRef(sprite, name);
            }
        }

        /// <summary>
        /// Reloads buff definitions and the input field options that depend on them.
        /// validatePropertyValue receives it as a callback.
        /// </summary>
        void updateEditorBuffs()
        {
            game.editor.updateBuffDefines();
            var inputProperties = game.editor.getBuffInputProperties();
            _ui.initValueInputFieldProperties(inputProperties);
        }

        /// <summary>
        /// Stores a property value after the editor validates it. Custom names are stored as raw
        /// properties. Built-in names in keywordActions use the typed setter, whose (int) cast
        /// throws for a boxed non-int. All other built-in names are boolean keywords.
        /// </summary>
        void setCardProp(bool isCustom, string name, object value)
        {
            value = game.editor.validatePropertyValue(value, updateEditorBuffs);
            if (isCustom)
            {
                _cardDefine.setProp(name, value);
            }
            else
            {
                if (keywordActions.TryGetValue(name, out var actions))
                {
                    actions.set?.Invoke(_cardDefine, value);
                    return;
                }
                
                string[] keywords = _cardDefine.getKeywords();
                // Only the boxed value true adds the keyword, and any other value removes it. For
                // example, keywords ["a"] become ["a","b"] when b is set to true, and [] when a is
                // set to false.
                if (value is true)
                {
                    if (keywords == null)
                    {
                        keywords = new string[] {name};
                    }
                    else if (!_cardDefine.hasKeyword(name))
                    {
                        keywords = keywords.Append(name).Distinct().ToArray();
                    }
                }
                else if (keywords != null && _cardDefine.hasKeyword(name))
                {
                    var keywordList = new List<string>(keywords);
                    keywordList.Remove(name);
                    keywords = keywordList.ToArray();
                }

                _cardDefine.setKeywords(keywords);
            }
        }
        
        /// <summary>
        /// Pairs items and input fields by position, which assumes updateItems creates exactly one
        /// field per item in the same order.
        /// </summary>
        private async Task updateKeywords()
        {
            var itemInfos = GetCardDefineKeywordItems();
            _ui.keywordsFoldout.updateItems(itemInfos);

            var env = getCardPoolReferenceEnv();
            var fields = _ui.keywordsFoldout.getPropertyItemFields();
            for (var index = 0; index < itemInfos.Length; index++)
            {
                var item = itemInfos[index];
                var field = fields[index];
                await ValueInputFieldHelper.setInputFieldByValue(field.valueInputField, item.value, env, game);
            }
        }

        /// <summary>
        /// Builds one entry per sound name of the card type. A missing ref passes a null path to
        /// the waveform loader.
        /// </summary>
        private async Task updateSoundItems()
        {
            var skinNames = getCurrentSoundRefNames();
            var uiNames = getCurrentSoundRefUINames();
            var viewDatas = new(string, Sprite)[skinNames.Length];

            for (int i = 0; i < skinNames.Length; i++)
            {
                var skinName = skinNames[i];
                var uiName = uiNames[i];
                var soundPath = _curCardSkin.getSoundRef(skinName)?.path;
                viewDatas[i] = (uiName, await game.card.getSoundWaveSprite(getCurrentCardPoolRef(), soundPath));
            }

            _ui.updateSoundItems(viewDatas);
        }

        /// <summary>
        /// Rebuilds the custom property list, then fills each field from its item, paired by
        /// position like updateKeywords.
        /// </summary>
        private async Task updateCustomProperties()
        {
            var itemInfos = GetCardDefineCustomProps();
            _ui.updateCustomProperties(itemInfos);

            var env = getCardPoolReferenceEnv();
            var fields = _ui.getCustomPropertyItemFields();
            for (var index = 0; index < itemInfos.Length; index++)
            {
                var item = itemInfos[index];
                var field = fields[index];
                await ValueInputFieldHelper.setInputFieldByValue(field.valueInputField, item.value, env, game);
            }
        }

        /// <summary>
        /// Refreshes a single property item and its input field. It is async void, so callers
        /// continue before the field is filled.
        /// </summary>
        private async void updatePropertyItem(bool isCustom, string name)
        {
            PropertyItemInfo item;
            PropertyItemField field;
            if (isCustom)
            {
                item = GetCardDefineCustomProperty(name);
                field = _ui.getCustomPropertyItemField(name);
            }
            else
            {
                item = GetCardDefineKeywordItem(name);
                field = _ui.keywordsFoldout.getPropertyItemField(name);
            }

            field.updateItem(item);
            await ValueInputFieldHelper.setInputFieldByValue(field.valueInputField, item.value,
                getCardPoolReferenceEnv(), game);
        }

        /// <summary>
        /// Goes through every property name on the card and keeps only those
        /// GetCardDefineCustomProperty accepts.
        /// </summary>
        private PropertyItemInfo[] GetCardDefineCustomProps()
        {
            var names = _cardDefine.getPropNames();
            var items = new List<PropertyItemInfo>();
            foreach (var name in names)
            {
                var item = GetCardDefineCustomProperty(name);
                if (item != null)
                {
                    items.Add(item);
                }
            }

            return items.ToArray();
        }

        /// <summary>
        /// Returns null for built-in names, null values and value types the editor does not offer
        /// as custom properties, so those stay hidden from the custom list.
        /// </summary>
        private PropertyItemInfo GetCardDefineCustomProperty(string name)
        {
            if (isPropertyNameBuiltin(name))
            {
                return null;
            }

            var value = _cardDefine[name];
            if (value == null)
            {
                return null;
            }

            var valueType = NodeValueTypeHelper.getNodeValueType(value.GetType());
            if (!EditorManager.isTypeCustomProp(valueType.type))
            {
                return null;
            }

            var item = new PropertyItemInfo(name, valueType)
            {
                value = value
            };
            return item;
        }

        /// <summary>
        /// Union removes names that appear in both keyword sources. Names without keyword info are
        /// skipped.
        /// </summary>
        private PropertyItemInfo[] GetCardDefineKeywordItems()
        {
            var items = new List<PropertyItemInfo>();
            var propNames = EditorManager.editorKeywords.Union(cardDefineExtraKeywords);
            foreach (var propName in propNames)
            {
                var item = GetCardDefineKeywordItem(propName);
                if (item != null)
                {
                    items.Add(item);
                }
            }

            return items.ToArray();
        }

        /// <summary>
        /// Returns null for names with no keyword info. The value type defaults to boolean and only
        /// switches to the keyword's declared type when that type maps to a custom-property type.
        /// </summary>
        private PropertyItemInfo GetCardDefineKeywordItem(string name)
        {
            if (!game.card.tryGetKeywordInfo(name, out var keywordInfo))
            {
                return null;
            }

            var type = keywordInfo.type;
            var valueType = new NodeValueType(ActionNodeValueType.boolean);
            if (NodeValueTypeHelper.tryGetValueTypeByType(type, out var nodeValueType))
            {
                if (EditorManager.isTypeCustomProp(nodeValueType.type))
                {
                    valueType = nodeValueType;
                }
            }

            object value;
            // Keywords with a typed getter, such as spellDamage, read their stored number. Other
            // keywords read as present or absent.
            if (keywordActions.TryGetValue(name, out var actions))
            {
                value = actions.get(_cardDefine);
            }
            else
            {
                value = _cardDefine.hasKeyword(name);
            }

            var item = new PropertyItemInfo(name, game.card.getKeywordName(name), valueType)
            {
                value = value
            };
            return item;
        }

        /// <summary>
        /// A name is taken when the card already holds a non-null value for it or when it is built
        /// in. A property left with a null value can be reused.
        /// </summary>
        private bool isPropertyNameTaken(string name)
        {
            if (_cardDefine.hasProp(name) && _cardDefine.getProp<object>(name) != null)
            {
                return true;
            }

            return isPropertyNameBuiltin(name);
        }

        private static bool isPropertyNameBuiltin(string name)
        {
            return takenPropNames.Contains(name);
        }

        protected override void setUIEffects(string[] names, int activeIndex)
        {
            _ui.setEffects(names, activeIndex);
        }

        /// <summary>
        /// Replaces the pool's copy of the card with the working card and the full skin list. The
        /// pool itself is only marked unsaved, so writing it to storage happens elsewhere.
        /// </summary>
        private void saveCard()
        {
            var poolRef = getCurrentCardPoolRef();
            // The old card and all of its skins are removed first, so skins deleted in the editor
            // do not remain in the pool.
            if (game.card.getCardDefine(poolRef, _cardDefine.id) != null)
            {
                game.card.removeCard(curCardPoolId, _cardDefine.id);
                game.card.removeAllCardSkins(curCardPoolId, _cardDefine.id);
            }

            game.card.addCard(curCardPoolId, _cardDefine);
            foreach (var skin in _cardSkins)
            {
                game.card.addCardSkin(curCardPoolId, skin);
            }

            scene.editor.markCardPoolUnsaved(curCardPoolId);
            clearUnsaved();
        }

        /// <summary>
        /// Clears the unsaved flag before closing, so the close does not find pending changes on
        /// this page.
        /// </summary>
        async Task exit(bool forceSave = false)
        {
            clearUnsaved();
            await scene.editor.closeEditor(forceSave);
        }

        /// <summary>
        /// Adds an empty sound slot for each sound name of the card type that the skin lacks.
        /// Existing slots are left untouched.
        /// </summary>
        void initSkinSoundRefs(CardSkinData skin)
        {
            foreach (var name in getCurrentSoundRefNames())
            {
                if (skin.getSoundRef(name) == null)
                {
                    skin.addSoundRef(new SkinSoundRef(name, null));
                }
            }
        }

        /// <summary>
        /// Maps the slot index to a sound name for the card type and creates the slot on the
        /// current skin when it is missing.
        /// </summary>
        SkinSoundRef getCurrentSoundRef(int soundIndex)
        {
            var skinSoundName = getCurrentSoundRefNames()[soundIndex];
            var skinSoundRef = _curCardSkin.getSoundRef(skinSoundName);
            if (skinSoundRef == null)
            {
                skinSoundRef = new SkinSoundRef(skinSoundName, null);
                _curCardSkin.addSoundRef(skinSoundRef);
            }

            return skinSoundRef;
        }

        string[] getCurrentSoundRefNames()
        {
            return CardSkinData.getSoundNamesByType(_cardDefine.type);
        }

        string[] getCurrentSoundRefUINames()
        {
            return getCurrentSoundRefNames().Select(n => game.editor.translateCardSoundName(n)).ToArray();
        }

        /// <summary>
        /// Imports a sound into the chosen slot. The blocker is added only after a clip is picked,
        /// and the finally block removes it on every exit path.
        /// </summary>
        async Task selectSound(int soundIndex)
        {
            AudioClip clip = null;
            try
            {
                clip = await game.card.selectExternalSound();
                if (clip == null)
                {
                    return;
                }

                scene.waitingBlocker.addWaitingTask(WaitingTask.CardEditor, null, false);
                var sourceRelativePath = await game.card.saveSound(game.editor.currentCardPoolId, clip);
                // saveSound returns a path relative to the pool's sound resource folder, which is
                // combined here into an absolute path for the checks.
                var sourceAbsolutePath = Path.Combine(
                    game.card.getCardPoolResourceDirectory(game.card.getLocalCardPoolInfo(game.editor.currentCardPoolId),
                        ResourceType.SOUND), sourceRelativePath);
                if (!File.Exists(sourceAbsolutePath))
                {
                    string title = game.lang._("错误"), message = game.lang._("压缩后的音频文件丢失。");
                    game.ui.dialog.ShowConfirm(title, message);
                    return;
                }

                var fileInfo = new FileInfo(sourceAbsolutePath);
                // Sizes are reported in whole kilobytes using integer division; a 102400-byte
                // limit reads as 100KB. A file over the limit is deleted, and the slot is left
                // unchanged.
                if (fileInfo.Length > game.card.maxSoundSize)
                {
                    string title = game.lang._("错误"),
                        message = game.lang._("音频压缩后的大小长度不能超过{0}KB\n（当前文件为{1}KB）。",
                            game.card.maxSoundSize / 1024, fileInfo.Length / 1024);
                    game.ui.dialog.ShowConfirm(title, message);
                    File.Delete(sourceAbsolutePath);
                    return;
                }

                markUnsaved();
                initSkinSoundRefs(_curCardSkin);
                getCurrentSoundRef(soundIndex).path = sourceRelativePath;
                await updateSoundItems();
            }
            catch (Exception e)
            {
                string title = game.lang._("错误");
                game.ui.dialog.ShowConfirm(title, e.Message);
            }
            finally
            {
                scene.waitingBlocker.removeWaitingTask(WaitingTask.CardEditor);
            }
        }

        /// <summary>
        /// A null pool (nothing selected) is ignored. Otherwise the element at the path is replaced
        /// with a CardPoolIDProxy carrying the pool id, and the item is redrawn.
        /// </summary>
        void setCustomPropertyCardPool(string propName, int[] itemIndexes, CardPoolReference poolRef)
        {
            if (poolRef == null)
            {
                return;
            }

            var oldValue = _cardDefine.getProp<object>(propName);
            var propIsCustom = !isPropertyNameBuiltin(propName);
            if (ListValueHelper.replaceListElementByIndexes(oldValue, itemIndexes,
                new CardPoolIDProxy(poolRef.cardPoolId), out var newValue))
            {
                setCardProp(propIsCustom, propName, newValue);
            }

            updatePropertyItem(propIsCustom, propName);
            markUnsaved();
        }
        
        /// <summary>
        /// 选择卡池
        /// </summary>
        public class CardPoolSelectSourceCustomProperty : CardPoolSelectSource
        {
            /// <summary>
            /// Name of the property whose element receives the chosen pool.
            /// </summary>
            public string propName;
            /// <summary>
            /// Path to that element inside the property's list value.
            /// </summary>
            public int[] propIndexes;
            private CardEditorCtrl _editor;

            public CardPoolSelectSourceCustomProperty(CardEditorCtrl editor,
                IEnumerable<ICardPoolReference> poolRef) : base(poolRef)
            {
                _editor = editor;
            }

            /// <summary>
            /// Uses the first selected pool, or null when none is selected, which
            /// setCustomPropertyCardPool ignores. It always returns true.
            /// </summary>
            public override bool Confirm()
            {
                _editor.setCustomPropertyCardPool(propName, propIndexes, _selectedCardPools.FirstOrDefault()?.ToReference());
                return true;
            }
        }

        /// <summary>
        /// The effects of a node of the graph in the editor's current skin (the buff editor's too);
        /// onRefChanged runs after the node's effect reference changed.
        /// </summary>
        internal class VFXSelectSourceNode : VFXSelectSource
        {
            /// <summary>
            /// Editor that is marked unsaved after each change and that supplies game.
            /// </summary>
            private CardPoolEditor editorCtrl;
            private Node node;
            /// <summary>
            /// Called on every access, so the dialog always works on the skin the editor shows now.
            /// </summary>
            private Func<ISkin> skin;
            private Action onRefChanged;

            public VFXSelectSourceNode(CardPoolEditor editor, Node node, Func<ISkin> skin, Action onRefChanged = null)
            {
                this.editorCtrl = editor;
                this.node = node;
                this.skin = skin;
                this.onRefChanged = onRefChanged;
            }

            private Game.MainManager game => editorCtrl.game;

            private ISkin cardSkin => skin();

            /// <summary>
            /// Stores the new animation reference on the node for the current skin, marks the
            /// editor unsaved and then runs the optional callback.
            /// </summary>
            public override void changeProp(VisualEffectDialogInfo info)
            {
                game.anims.updateNodeAnimRef(
                    node,
                    cardSkin,
                    info
                );

                editorCtrl.markUnsaved();
                onRefChanged?.Invoke();
            }

            public override string[] getAnimationNames() => game.anims.getAnimationEditorNamesForNode();

            public override VisualEffectDialogViewData getAnimationViewData()
            {
                return game.anims.getNodeAnimationViewData(node, cardSkin);
            }

            public override ColorModifyViewData[] getColorViewDatas()
            {
                return game.anims.getAnimationColorViewDataForNode(node, cardSkin);
            }

            /// <summary>
            /// Resets the node's animation colors for the current skin and marks the editor
            /// unsaved.
            /// </summary>
            public override void resetColors()
            {
                game.anims.resetNodeAnimColor(node, cardSkin);
                editorCtrl.markUnsaved();
            }

            public override Color getAnimationColor(int index)
            {
                return game.anims.getAnimationColorForNode(node, cardSkin, index);
            }

            public override void setAnimationColor(int index, Color color)
            {
                game.anims.setNodeAnimColor(node, cardSkin, index, color);
                editorCtrl.markUnsaved();
            }
            
            /// <summary>
            /// Returns the default value when the node has no animation reference in the current
            /// skin. Otherwise it copies the animation, colors and positions from that reference.
            /// </summary>
            public override VFXPreviewData getPreviewData()
            {
                if (SkinAnimationHelper.getNodeAnimationRef(node, cardSkin) is not { } refe)
                    return default;
                return new VFXPreviewData
                {
                    animDefine = game.anims.findAnimationDefineForNode(refe.animRef),
                    colorModifies = refe.getColorModifies(),
                    sourcePosition = refe.sourcePosition,
                    targetPosition = refe.targetPosition,
                };
            }
        }
    }
}
