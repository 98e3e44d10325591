using System;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The base of the editors of one card-pool object (card, buff, action, rule): the page it
    /// shows, its unsaved flag, the graph editor, the effect list, the card-pool environment of the
    /// edited pool, and a card selection panel whose chosen card comes back through onCardSelected.
    /// </summary>
    internal abstract class CardPoolEditor : Controllers.GameObjectCtrl<Controllers.MainSceneCtrl>
    {
        [SerializeField]
        protected GraphEditorPanelCtrl _graphEditor;
        [SerializeField]
        protected Controllers.EffectEditorCtrl _effectEditorCtrl;
        [SerializeField]
        private GameObject _cardSelectPanelObj;
        [SerializeField]
        private Controllers.CardPoolViewPanelCtrl _cardSelectPanel;

        /// <summary>
        /// What the open card selection is for.
        /// </summary>
        private ICardSelectSource _cardSelectSource;

        /// <summary>
        /// The page shown; its unsaved flag follows the editor's.
        /// </summary>
        protected CardPoolDisplayPage displayInfo;

        public bool hasUnsavedChanges { get; private set; }

        /// <summary>
        /// Shows a page of the editor's kind.
        /// </summary>
        public abstract Task display(CardPoolDisplayPage info);

        public virtual void hide()
        {
            gameObject.SetActive(false);
        }

        public virtual void markUnsaved()
        {
            hasUnsavedChanges = true;
            if (displayInfo != null)
                displayInfo.unsaved = true;
        }

        public virtual void clearUnsaved()
        {
            hasUnsavedChanges = false;
            if (displayInfo != null)
                displayInfo.unsaved = false;
        }

        protected virtual void Awake()
        {
            if (_cardSelectPanel != null)
            {
                _cardSelectPanel.onClickCard += onClickCardSelectPanelCardCallback;
            }
        }

        /// <summary>
        /// Shows the effect list with the effect open in the effect editor marked active.
        /// </summary>
        protected void updateEffectList(GeneratedEffect[] effects)
        {
            var names = effects.Select(e => e.name).ToArray();
            var activeIndex = Array.IndexOf(effects, _effectEditorCtrl.getCurrentEffect());
            setUIEffects(names, activeIndex);
        }

        /// <summary>
        /// The name a new effect gets: from its kind and its 1-based position among the effects.
        /// </summary>
        protected string getEffectDefaultName(GeneratedEffect effect, int number)
        {
            return game.card.getEffectNames()[game.card.getEffectTypeIndex(effect)] + number;
        }

        /// <summary>
        /// Shows the effect names, activeIndex being the open one (-1 for none).
        /// </summary>
        protected abstract void setUIEffects(string[] names, int activeIndex);

        /// <summary>
        /// The card pools the edited pool sees: itself and its dependencies.
        /// </summary>
        protected ICardPoolReference[] getCardPoolReferenceEnv()
        {
            return game.editor.getEnvCardPoolRefs();
        }

        protected ICardPoolReference getCardPoolReference(long cardPoolId)
        {
            return game.editor.getCardPoolReference(cardPoolId);
        }

        protected ICardPoolReference getCurrentCardPoolRef()
        {
            return getCardPoolReference(game.editor.currentCardPoolId);
        }

        /// <summary>
        /// Opens the card selection panel on the local pools of the environment; the card chosen
        /// goes to onCardSelected with the source.
        /// </summary>
        protected async Task displayCardSelectPanel(ICardSelectSource source, long[] cardPoolFiltersId = null, DefineReference[] characterRefs = null, Predicate<CardDefine> cardFilter = null)
        {
            _cardSelectSource = source;
            var cardPoolIds = getCardPoolReferenceEnv()
                .Where(poolRef => game.card.isLocalCardPoolRefExists(poolRef))
                .Select(r => r.CardPoolID)
                .ToArray();
            await _cardSelectPanel.display(cardPoolIds, cardPoolFiltersId, characterRefs, cardFilter);
            _cardSelectPanelObj.SetActive(true);
        }

        /// <summary>
        /// A card was chosen in the card selection panel; the base closes the panel.
        /// </summary>
        protected virtual void onCardSelected(ICardSelectSource source, CardDefine cardDefine)
        {
            _cardSelectSource = null;
            _cardSelectPanelObj.SetActive(false);
        }

        private void onClickCardSelectPanelCardCallback(CardDefine cardDefine)
        {
            onCardSelected(_cardSelectSource, cardDefine);
        }
    }
}
