/*
 * Drives the PVE room screen in two phases. The pre-start phase holds character selection and a
 * player info panel. The in-run phase holds the enemy info panel, card selection, the game page
 * and the card editor. Public set, switch and open methods show or hide panels, and every child
 * event is re-raised as a room-level event so one listener can drive the flow. Inside the in-run
 * phase, two pairs stay mutually exclusive: game page or card editor, and enemy info or card
 * selection.
 */
using System;
using Game;
using TouhouCardEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI {
    public class PVERoomPanel : MonoBehaviour {
        /// <summary>
        /// Tags which deck list a hover event came from. getDeckCardList maps the tag back to the
        /// list.
        /// </summary>
        public enum DeckList {
            PlayerInfoPanel,
            EnemyInfoPanel,
            YourDeck
        }
        
        [Header("选择玩家页面")]
        [SerializeField] private GameObject _preStartPanelObj = default;
        [SerializeField] private Button _quitButton = default;
        [SerializeField] private CharacterSelectPanel _playerSelectPanel = default;
        [SerializeField] private GameObject _playerInfoPanelObj = default;
        [SerializeField] private PVECharacterInfoPanel _playerInfoPanel = default;
        [SerializeField] private Button _cancelPlayerSelectButton = default;
        
        [Header("游戏内页面")]
        [SerializeField] private GameObject _inRunPanelObj = default;
        [SerializeField] private GameObject _enemyInfoPanelObj = default;
        [SerializeField] private GameObject _selectCardPanelObj = default;
        [SerializeField] private GameObject _gamePageObj = default;
        [SerializeField] private GameObject _cardEditorPageObj = default;
        [SerializeField] private PVECharacterInfoPanel _enemyInfoPanel = default;
        [SerializeField] private PVESelectCardPanel _cardSelectPanel = default;
        [SerializeField] private DeckCardList _yourDeckView = default;

        public event Action<int> onPlayerSelectItemClicked;
        public event Action onCancelSelectPlayer;
        public event Action onQuitButtonClicked;
        public event Action onGameStartClicked;
        public event Action onFightClicked;
        public event Action onGiveUpClicked;
        public event Action onInRunQuitButtonClicked;
        public event Action onInventoryButtonClicked;
        public event Action<int> onSelectCardChoiceClicked;
        public event Action onConfirmSelectCardClicked;
        public event Action onSkipSelectCardClicked;
        public event Action<int, DeckList> onDeckItemPointerEnter;
        public event Action<int, DeckList> onDeckItemPointerExit;

        /// <summary>
        /// The pre-start and in-run objects are toggled separately. Showing one here does not hide
        /// the other.
        /// </summary>
        public void setPreStartPanelVisible(bool visible) {
            _preStartPanelObj.SetActive(visible);
        }

        public void updatePlayerSelectPanel(CharacterViewData[] viewDatas) {
            _playerSelectPanel.update(viewDatas);
        }

        public void setPlayerInfoPanelVisible(bool visible) {
            _playerInfoPanelObj.SetActive(visible);
        }

        public void updatePlayerInfoPanel(string playerName, Sprite playerSprite, string desc) {
            _playerInfoPanel.update(playerName, playerSprite, desc);
        }

        public void updatePlayerInfoPanelDeck(DeckCardViewData[] viewDatas) {
            _playerInfoPanel.updateDeck(viewDatas);
        }

        public void setInRunPanelVisible(bool visible) {
            _inRunPanelObj.SetActive(visible);
        }

        /// <summary>
        /// Shows the game page and hides the card editor. The enemy info and card selection panels
        /// are not touched.
        /// </summary>
        public void openInRunGamePage() {
            switchInRunPage(_gamePageObj);
        }

        public void switchToEnemyInfoPanel() {
            switchGamePanel(_enemyInfoPanelObj);
        }

        public void updateEnemyInfoPanel(string name, Sprite sprite, string desc) {
            _enemyInfoPanel.update(name, sprite, desc);
        }

        public void updateEnemyInfoPanelDeck(DeckCardViewData[] viewDatas) {
            _enemyInfoPanel.updateDeck(viewDatas);
        }

        public void switchToSelectCardPanel() {
            switchGamePanel(_selectCardPanelObj);
        }

        public void updateSelectCardPanel(CardDefine[] defines, CardManager cardManager) {
            _cardSelectPanel.updateCards(defines, cardManager);
        }

        public void openCardEditorPage() {
            switchInRunPage(_cardEditorPageObj);
        }
        
        public void updateYourDeck(DeckCardViewData[] viewDatas) {
            _yourDeckView.update(viewDatas);
        }

        /// <summary>
        /// Any value outside the three members, such as an int cast to DeckList, falls through and
        /// returns null.
        /// </summary>
        public DeckCardList getDeckCardList(DeckList deck) {
            switch (deck) {
                case DeckList.PlayerInfoPanel:
                    return _playerInfoPanel.deckCardList;
                case DeckList.EnemyInfoPanel:
                    return _enemyInfoPanel.deckCardList;
                case DeckList.YourDeck:
                    return _yourDeckView;
            }
            return null;
        }
        
        /// <summary>
        /// Child events are subscribed once here and are not removed.
        /// </summary>
        private void Awake() {
            _playerSelectPanel.onItemClicked += onPlayerSelectedCallback;
            _playerInfoPanel.onConfirmClicked += onGameStartClickedCallback;
            // The child's pointer data is dropped. Only the item index and the tag of the source
            // deck list reach listeners.
            _playerInfoPanel.onDeckItemPointerEnter += (i, data) => 
                onDeckItemPointerEnter?.Invoke(i, DeckList.PlayerInfoPanel);
            _playerInfoPanel.onDeckItemPointerExit += (i, data) => 
                onDeckItemPointerExit?.Invoke(i, DeckList.PlayerInfoPanel);
            _cancelPlayerSelectButton.onClick.AddListener(onCancelSelectPlayerCallback);
            
            // The enemy panel's confirm raises onFightClicked, while the player panel's confirm
            // raises onGameStartClicked.
            _enemyInfoPanel.onConfirmClicked += onFightClickedCallback;
            _enemyInfoPanel.onGiveUpClicked += onGiveUpClickedCallback;
            // Quit on the enemy panel and quit on the card selection panel both raise
            // onInRunQuitButtonClicked, so a listener cannot tell the two apart.
            _enemyInfoPanel.onQuitClicked += onInRunQuitButtonClickedCallback;
            _enemyInfoPanel.onInventoryClicked += onInRunInventoryButtonClickedCallback;
            _enemyInfoPanel.onDeckItemPointerEnter += (i, data) => 
                onDeckItemPointerEnter?.Invoke(i, DeckList.EnemyInfoPanel);
            _enemyInfoPanel.onDeckItemPointerExit += (i, data) => 
                onDeckItemPointerExit?.Invoke(i, DeckList.EnemyInfoPanel);

            _cardSelectPanel.onChoiceClicked += onSelectCardChoiceClickedCallback;
            _cardSelectPanel.onConfirmClicked += onConfirmSelectCardClickedCallback;
            _cardSelectPanel.onSkipClicked += onSkipSelectCardClickedCallback;
            _cardSelectPanel.onQuitClicked += onInRunQuitButtonClickedCallback;
            
            _yourDeckView.onDeckItemPointerEnter += (i, data) => 
                onDeckItemPointerEnter?.Invoke(i, DeckList.YourDeck);
            _yourDeckView.onDeckItemPointerExit += (i, data) => 
                onDeckItemPointerExit?.Invoke(i, DeckList.YourDeck);

            // This quit button is one of the pre-start fields and raises onQuitButtonClicked,
            // which is separate from the in-run quit event.
            _quitButton.onClick.AddListener(onClickQuitButtonCallback);
        }
        

        private void onPlayerSelectedCallback(int index) {
            onPlayerSelectItemClicked?.Invoke(index);
        }

        private void onCancelSelectPlayerCallback() {
            onCancelSelectPlayer?.Invoke();
        }

        private void onGameStartClickedCallback() {
            onGameStartClicked?.Invoke();
        }

        private void onClickQuitButtonCallback() {
            onQuitButtonClicked?.Invoke();
        }

        private void onFightClickedCallback() {
            onFightClicked?.Invoke();
        }

        private void onGiveUpClickedCallback() {
            onGiveUpClicked?.Invoke();
        }

        private void onInRunQuitButtonClickedCallback() {
            onInRunQuitButtonClicked?.Invoke();
        }
        
        private void onInRunInventoryButtonClickedCallback() {
            onInventoryButtonClicked?.Invoke();
        }

        private void onSelectCardChoiceClickedCallback(int index) {
            onSelectCardChoiceClicked?.Invoke(index);
        }

        private void onConfirmSelectCardClickedCallback() {
            onConfirmSelectCardClicked?.Invoke();
        }

        private void onSkipSelectCardClickedCallback() {
            onSkipSelectCardClicked?.Invoke();
        }

        /// <summary>
        /// Only the enemy info and card selection objects are considered. Passing any other object
        /// hides both of them.
        /// </summary>
        private void switchGamePanel(GameObject switchTo) {
            setInRunPage(_enemyInfoPanelObj, switchTo);
            setInRunPage(_selectCardPanelObj, switchTo);
        }
        
        /// <summary>
        /// openInRunGamePage passes _gamePageObj, so the game page turns on and the card editor
        /// turns off. openCardEditorPage does the reverse.
        /// </summary>
        private void switchInRunPage(GameObject switchTo) {
            setInRunPage(_gamePageObj, switchTo);
            setInRunPage(_cardEditorPageObj, switchTo);
        }
        
        private void setInRunPage(GameObject page, GameObject switchTo) {
            // Compares by reference, so a page is active exactly when it is the target.
            page.SetActive(page == switchTo);
        }

        public CharacterSelectPanel playerSelectPanel => _playerSelectPanel;

        public PVECharacterInfoPanel playerInfoPanel => _playerInfoPanel;

        public PVECharacterInfoPanel enemyInfoPanel => _enemyInfoPanel;
    }
}
