/*
 * Runs the main menu scene's panel switching, its two card pool picker dialogs and a delayed card
 * popup. Start fills in any panel reference left empty in the inspector and then leaves only the
 * main menu active. The display methods store a Game.CardPoolSelectSource, set the dialog title
 * and build the items from the source's full and selected pool lists. Item clicks call select or
 * deselect on the source, and the dialog closes only when Confirm returns true. For the popup,
 * addCardPopup records a target and restarts a timer; Update shows the popup once the timer
 * expires and keeps it on the target.
 */
using BJSYGameCore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Controllers
{
    class MainSceneCtrl : SceneCtrl
    {
        /// <summary>
        /// Any of these panel references can be left empty in the inspector, because Start looks up
        /// each missing one in this scene.
        /// </summary>
        [SerializeField] private MainMenuCtrl _menu;
        [SerializeField] private RoomCtrl _room;
        [SerializeField] private BuildCtrl _build;
        [SerializeField] private PVERoomCtrl _pveRoom;
        [SerializeField] private EditorCtrl _editor;
        [SerializeField] private CardEditorCtrl _cardEditor;
        [SerializeField] private ActionEditorCtrl _actionEditor;
        [SerializeField] private RuleEditorCtrl _ruleEditor;
        [SerializeField] private BuffEditorCtrl _buffEditor;
        [SerializeField] private ChatCtrl _chatCtrl;
        [SerializeField] private LANPanelCtrl _lanCtrl;
        [SerializeField] private ReplaySelectPanelCtrl _replayCtrl;
        [SerializeField] private GuideTipCtrl _guideCtrl;
        [SerializeField] private WorkshopCtrl _workshop;
        [SerializeField] private UI.WaitingBlocker _waitingBlocker;
        [Header("卡池单选")]
        [SerializeField] private GameObject _singleSelectCardPoolDialogObj;
        [SerializeField] private Text _singleSelectCardPoolDialogTitle;
        [SerializeField] private UI.DeckViewPanel _singleSelectCardPoolDialog;
        [SerializeField] private Button _singleSelectCardPoolCancelButton;
        [Header("卡池多选")]
        [SerializeField] private GameObject _multiSelectCardPoolDialogObj;
        [SerializeField] private Text _multiSelectCardPoolDialogTitle;
        [SerializeField] private UI.DeckViewPanel _multiSelectCardPoolDialog;
        [SerializeField] private Button _multiSelectCardPoolConfirmButton;
        [SerializeField] private Button _multiSelectCardPoolCancelButton;

        /// <summary>
        /// Selection source for whichever card pool dialog is open, shared by both dialogs. It is
        /// null until a dialog is displayed and again after either hide method runs.
        /// </summary>
        private Game.CardPoolSelectSource cardPoolSelectSource = null;

        /// <summary>
        /// Hover delay for the popup. addCardPopup resets and starts it, and updateCardPopup shows
        /// the popup once isExpired reports true.
        /// </summary>
        private Timer _cardPopupTimer = new Timer()
        {
            duration = 0.5f
        };
        /// <summary>
        /// Set by showCardPopup and cleared by hideCardPopup, so each of them acts only once per
        /// change between shown and hidden.
        /// </summary>
        private bool isShowingCardPopup = false;
        /// <summary>
        /// Target, pool environment, card and token recorded by addCardPopup and read each frame by
        /// updateCardPopup.
        /// </summary>
        private Transform _cardPopupTarget = null;
        private IEnumerable<ICardPoolReference> _cardPopupEnv = null;
        private CardDefine _cardPopupDefine = null;
        private CardDefine _cardPopupTokenDefine = null;
        [SerializeField] private UI.CardPopUpUI _cardPopup;

        /// <summary>
        /// The source is stored before the update because the update reads both pool lists through
        /// cardPoolSelectSource. The returned task finishes only after every item image has loaded.
        /// </summary>
        public async Task displayCardPoolSingleSelectPanel(Game.CardPoolSelectSource source)
        {
            cardPoolSelectSource = source;
            _singleSelectCardPoolDialogTitle.text = source.title;
            _singleSelectCardPoolDialogObj.SetActive(true);
            await updateSingleSelectCardPoolDialog();
        }
        /// <summary>
        /// Same order as the single-select panel, but the items are built in the selectable mode.
        /// </summary>
        public async Task displayCardPoolMultiSelectPanel(Game.CardPoolSelectSource source)
        {
            cardPoolSelectSource = source;
            _multiSelectCardPoolDialogTitle.text = source.title;
            _multiSelectCardPoolDialogObj.SetActive(true);
            await updateMultiSelectCardPoolDialog();
        }
        public void hideCardPoolSingleSelectPanel()
        {
            cardPoolSelectSource = null;
            _singleSelectCardPoolDialogObj.SetActive(false);
        }
        public void hideCardPoolMultiSelectPanel()
        {
            cardPoolSelectSource = null;
            _multiSelectCardPoolDialogObj.SetActive(false);
        }
        /// <summary>
        /// Registers the dialog handlers once. In the multi-select dialog, an item button click and
        /// a toggle change are handled alike. The toggle's new value is ignored, and the callback
        /// reads the current selection from the source instead.
        /// </summary>
        private void Awake()
        {
            _multiSelectCardPoolDialog.onClickItemButton += onClickMultiSelectCardPoolItemCallback;
            _multiSelectCardPoolDialog.onItemToggleValueChanged += (index, value) => onClickMultiSelectCardPoolItemCallback(index);
            _multiSelectCardPoolConfirmButton.onClick.AddListener(onClickMultiSelectCardPoolConfirmButtonCallback);
            _multiSelectCardPoolCancelButton.onClick.AddListener(() => hideCardPoolMultiSelectPanel());
            _singleSelectCardPoolDialog.onClickItemButton += onClickSingleSelectCardPoolItemCallback;
            _singleSelectCardPoolCancelButton.onClick.AddListener(() => hideCardPoolSingleSelectPanel());
        }
        /// <summary>
        /// Every lookup has to finish before the SetActive calls, because those calls use each
        /// field directly.
        /// </summary>
        protected override void Start()
        {
            if (_menu == null) _menu = TransformHelper.findComponentInScene<MainMenuCtrl>(gameObject.scene);
            if (_room == null) _room = TransformHelper.findComponentInScene<RoomCtrl>(gameObject.scene);
            if(_build == null) _build = TransformHelper.findComponentInScene<BuildCtrl>(gameObject.scene);
            if(_pveRoom == null) _pveRoom = TransformHelper.findComponentInScene<PVERoomCtrl>(gameObject.scene);
            if(_editor == null) _editor = TransformHelper.findComponentInScene<EditorCtrl>(gameObject.scene);
            if(_cardEditor == null) _cardEditor = TransformHelper.findComponentInScene<CardEditorCtrl>(gameObject.scene);
            if(_buffEditor == null) _buffEditor = TransformHelper.findComponentInScene<BuffEditorCtrl>(gameObject.scene);
            if(_actionEditor == null) _actionEditor = TransformHelper.findComponentInScene<ActionEditorCtrl>(gameObject.scene);
            if(_ruleEditor == null) _ruleEditor = TransformHelper.findComponentInScene<RuleEditorCtrl>(gameObject.scene);
            if(_chatCtrl == null) _chatCtrl = TransformHelper.findComponentInScene<ChatCtrl>(gameObject.scene);
            if (_lanCtrl == null) _lanCtrl = TransformHelper.findComponentInScene<LANPanelCtrl>(gameObject.scene);
            if (_replayCtrl == null) _replayCtrl = TransformHelper.findComponentInScene<ReplaySelectPanelCtrl>(gameObject.scene);
            if(_guideCtrl == null) _guideCtrl = TransformHelper.findComponentInScene<GuideTipCtrl>(gameObject.scene);
            if (_workshop == null) _workshop = TransformHelper.findComponentInScene<WorkshopCtrl>(gameObject.scene);
            if (_waitingBlocker == null) _waitingBlocker = TransformHelper.findComponentInScene<UI.WaitingBlocker>(gameObject.scene);
            if(_cardPopup == null) _cardPopup = TransformHelper.findComponentInScene<UI.CardPopUpUI>(gameObject.scene);
            _menu.gameObject.SetActive(true);
            _room.gameObject.SetActive(false);
            _build.gameObject.SetActive(false);
            _pveRoom.gameObject.SetActive(false);
            _editor.gameObject.SetActive(false);
            _cardEditor.gameObject.SetActive(false);
            _buffEditor.gameObject.SetActive(false);
            _actionEditor.gameObject.SetActive(false);
            _ruleEditor.gameObject.SetActive(false);
            _chatCtrl.gameObject.SetActive(false);
            _lanCtrl.gameObject.SetActive(false);
            _replayCtrl.gameObject.SetActive(false);
            _guideCtrl.gameObject.SetActive(false);
            _workshop.gameObject.SetActive(false);
            _waitingBlocker.gameObject.SetActive(false);
            _cardPopup.gameObject.SetActive(false);
        }
        /// <summary>
        /// Starts a popup update every frame. Because showCardPopup sets isShowingCardPopup before
        /// its first await, a show that is still loading is not started again on a later frame.
        /// </summary>
        private async void Update()
        {
            await updateCardPopup();
        }
        /// <summary>
        /// The index refers to the source's full pool array, in the same order the dialog items
        /// were built. The panel closes only if Confirm returns true. Otherwise it stays open, and
        /// the items are not rebuilt here.
        /// </summary>
        private void onClickSingleSelectCardPoolItemCallback(int index)
        {
            var cardPools = getAllSelectingCardPools();
            ICardPoolReference cardPool = cardPools[index];
            cardPoolSelectSource.select(cardPool);
            if (cardPoolSelectSource.Confirm())
            {
                hideCardPoolSingleSelectPanel();
            }
        }
        private Task updateSingleSelectCardPoolDialog()
        {
            return updateSingleSelectCardPoolDialog(getAllSelectingCardPools(), getSelectedCardPools());
        }
        /// <summary>
        /// Builds one item per pool reference in order, so an item's index matches the array index
        /// the click callbacks use. An item is marked selected only when the selected list is not
        /// null and contains that reference. Images load one after another because the await sits
        /// inside the loop.
        /// </summary>
        private async Task updateSingleSelectCardPoolDialog(IEnumerable<ICardPoolReference> cardPoolRefs, IEnumerable<ICardPoolReference> selected = null)
        {
            var viewDatas = new UI.DeckListItemViewData[cardPoolRefs.Count()];
            for (int i = 0; i < viewDatas.Length; ++i)
            {
                ICardPoolReference cardPoolRef = cardPoolRefs.ElementAt(i);
                CardPoolInfo cardPoolInfo = game.card.getCardPoolInfo(cardPoolRef);
                string name = game.card.getCardPoolName(cardPoolInfo);
                viewDatas[i] = new UI.DeckListItemViewData()
                {
                    name = name,
                    image = await game.card.loadCardPoolImage(cardPoolInfo),
                    selected = selected?.Contains(cardPoolRef) == true,
                    mode = UI.DeckListItem.Mode.Default
                };
            }
            _singleSelectCardPoolDialog.update(viewDatas);
        }

        /// <summary>
        /// Toggles the clicked pool: it deselects it when already selected and selects it
        /// otherwise. Then it rebuilds the whole dialog so every item shows the source's current
        /// selection.
        /// </summary>
        private async void onClickMultiSelectCardPoolItemCallback(int index)
        {
            var cardPools = getAllSelectingCardPools();
            var selected = getSelectedCardPools();
            ICardPoolReference cardPool = cardPools[index];
            if (selected.Contains(cardPool))
            {
                cardPoolSelectSource.deselect(cardPool);
            }
            else
            {
                cardPoolSelectSource.select(cardPool);
            }
            await updateMultiSelectCardPoolDialog();
        }
        /// <summary>
        /// Whether the dialog closes depends only on Confirm. When it returns false, the panel
        /// stays open with its selection unchanged.
        /// </summary>
        private void onClickMultiSelectCardPoolConfirmButtonCallback()
        {
            if (cardPoolSelectSource.Confirm())
            {
                hideCardPoolMultiSelectPanel();
            }
        }
        private Task updateMultiSelectCardPoolDialog()
        {
            return updateMultiSelectCardPoolDialog(getAllSelectingCardPools(), getSelectedCardPools());
        }
        /// <summary>
        /// Same item construction as the single-select dialog, but in the CanSelect mode.
        /// </summary>
        private async Task updateMultiSelectCardPoolDialog(IEnumerable<ICardPoolReference> cardPoolRefs, IEnumerable<ICardPoolReference> selected = null)
        {
            var viewDatas = new UI.DeckListItemViewData[cardPoolRefs.Count()];
            for(int i = 0; i < viewDatas.Length; ++i) {
                ICardPoolReference cardPoolRef = cardPoolRefs.ElementAt(i);
                CardPoolInfo cardPoolInfo = game.card.getCardPoolInfo(cardPoolRef);
                string name = game.card.getCardPoolName(cardPoolInfo);
                viewDatas[i] = new UI.DeckListItemViewData()
                {
                    name = name,
                    image = await game.card.loadCardPoolImage(cardPoolInfo),
                    selected = selected?.Contains(cardPoolRef) == true,
                    mode = UI.DeckListItem.Mode.CanSelect
                };
            }
            _multiSelectCardPoolDialog.update(viewDatas);
        }
        /// <summary>
        /// Both getters read the shared source, so they can only be called while a dialog is
        /// displayed.
        /// </summary>
        private ICardPoolReference[] getAllSelectingCardPools()
        {
            return cardPoolSelectSource.getAllCardPools();
        }
        private ICardPoolReference[] getSelectedCardPools()
        {
            return cardPoolSelectSource.getSelectedCardPools();
        }
        /// <summary>
        /// Read-only access to the panel references, which are resolved in Start.
        /// </summary>
        public MainMenuCtrl menu => _menu;
        public RoomCtrl room => _room;
        public BuildCtrl build => _build;
        public PVERoomCtrl pveRoom => _pveRoom;
        public EditorCtrl editor => _editor;
        public CardEditorCtrl cardEditor => _cardEditor;
        public BuffEditorCtrl buffEditor => _buffEditor;
        public ActionEditorCtrl actionEditor => _actionEditor;
        public RuleEditorCtrl ruleEditor => _ruleEditor;
        public ChatCtrl chatCtrl => _chatCtrl;

        public LANPanelCtrl lan => _lanCtrl;

        public ReplaySelectPanelCtrl replay => _replayCtrl;

        public GuideTipCtrl guide => _guideCtrl;
        public WorkshopCtrl workshop => _workshop;

        public UI.WaitingBlocker waitingBlocker => _waitingBlocker;

        /// <summary>
        /// Uses the local card pool references as the environment for looking up tokens and skins.
        /// </summary>
        public void addLocalCardPopup(UI.Card card, CardDefine cardDefine)
        {
            addCardPopup(card.centerTransform, cardDefine, game.card.getLocalCardPoolReferences());
        }
        public void addCardPopup(UI.Card card, CardDefine cardDefine, IEnumerable<ICardPoolReference> env)
        {
            addCardPopup(card.centerTransform, cardDefine, env);
        }
        /// <summary>
        /// Uses the first token that evaluateCardTokens returns for the card, or null when it
        /// returns none.
        /// </summary>
        public void addCardPopup(Transform targetTransform, CardDefine cardDefine, IEnumerable<ICardPoolReference> env)
        {
            CardDefine tokenDefine = game.card.evaluateCardTokens(cardDefine, env).FirstOrDefault();
            game.card.getCardSkin(cardDefine);
            addCardPopup(targetTransform, cardDefine, tokenDefine, env);
        }
        /// <summary>
        /// Restarts the delay and hides any popup that is showing. Moving from one card to another
        /// therefore hides the popup, which reappears for the new card after the delay.
        /// </summary>
        public void addCardPopup(Transform targetTransform, CardDefine card, CardDefine token, IEnumerable<ICardPoolReference> env)
        {
            _cardPopupTimer.reset();
            _cardPopupTimer.start();
            _cardPopupTarget = targetTransform;
            _cardPopupEnv = env;
            _cardPopupDefine = card;
            _cardPopupTokenDefine = token;
            hideCardPopup();
        }
        public void removeCardPopup(UI.Card card)
        {
            removeCardPopup(card.centerTransform);
        }
        /// <summary>
        /// Ignores a request for a transform that is not the current target, so a late removal from
        /// an earlier card cannot cancel the newer popup. The environment field is left as it is.
        /// </summary>
        public void removeCardPopup(Transform targetTransform)
        {
            if (targetTransform != _cardPopupTarget)
                return;
            _cardPopupTimer.reset();
            hideCardPopup();
            _cardPopupTarget = null;
            _cardPopupTokenDefine = null;
            _cardPopupDefine = null;
        }
        /// <summary>
        /// The check uses Unity's object comparison, so a destroyed target counts as missing, as
        /// does a target that is inactive in the hierarchy. In that case the popup is hidden and
        /// the timer reset, but the target is kept. Otherwise the popup is shown once the delay
        /// expires, and while it is showing it follows the target's position every frame.
        /// </summary>
        private async Task updateCardPopup()
        {
            if (!_cardPopupTarget || !_cardPopupTarget.gameObject.activeInHierarchy)
            {
                hideCardPopup();
                _cardPopupTimer.reset();
                return;
            }
            if (_cardPopupTimer.isExpired())
            {
                await showCardPopup(_cardPopupTarget.position, _cardPopupDefine, _cardPopupTokenDefine, _cardPopupEnv);
            }
            if(isShowingCardPopup)
            {
                _cardPopup.setPosition(_cardPopupTarget.position);
            }
        }
        /// <summary>
        /// Resolves the card's pool within the environment, then its skin, then the localized
        /// description, and finally the keywords found in that description. The description is
        /// empty when the card has no skin. The token's skin is looked up only when a token exists
        /// and stays null otherwise.
        /// </summary>
        private async Task showCardPopup(Vector3 position, CardDefine card, CardDefine token, IEnumerable<ICardPoolReference> env)
        {
            if (isShowingCardPopup)
                return;
            isShowingCardPopup = true;
            
            var cardPoolRef = game.card.getCardPoolReferenceInEnv(card.cardPoolId, env);
            var skin = game.card.getCardSkin(cardPoolRef, card.id);
            var desc = skin != null ? game.card.getLocalizedString(cardPoolRef, skin.descKey) : string.Empty;
            var descKeywords = game.card.getKeywordsInDescription(desc);

            UI.CardSkinData skinToken = null;
            if(token != null)
            {
                var tokenCardPoolRef = game.card.getCardPoolReferenceInEnv(token.cardPoolId, env);
                skinToken = game.card.getCardSkin(tokenCardPoolRef, token.id);
            }

            await _cardPopup.show(position, token, skinToken, game.card, game.camera, descKeywords);
        }
        /// <summary>
        /// Does nothing when the popup is already hidden.
        /// </summary>
        private void hideCardPopup()
        {
            if (!isShowingCardPopup)
                return;
            isShowingCardPopup = false;
            _cardPopup.hide();
        }
    }
}
