/*
 * Game-specific UI controller that owns the dialog, main UI, a language-name map and an offscreen
 * card-render rig. The enterDeckListItem overloads all resolve a card reference and then share one
 * path: show the deck list's preview card at the row and register a popup for it with the scene.
 * cardshot draws one card through a dedicated camera into a render texture, crops it, encodes it
 * as PNG and exports it under a name built from the card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BJSYGameCore;
using Game.BattleTable;
using TouhouHeartstone;
using Random = UnityEngine.Random;
using System.Threading.Tasks;
using Controllers;
using UberLogger;
using UnityEngine;
using BJSYGameCore.UI;
using System.IO;
using Logger = UberLogger.Logger;
using MukioI18n;
using UI;
using TouhouCardEngine;
using TouhouCardEngine.Shared;

namespace Game
{
    public class UIManager : BJSYGameCore.UI.UIManager
    {
        [SerializeField]
        MainManager _game;

        [SerializeField]
        Canvas _canvas;

        [SerializeField]
        UI.Main _main;
        [SerializeField]
        UI.UIDialog _dialog;
        public UI.UIDialog dialog { get { return _dialog; } }
        
        public UI.Main mainUI { get { return _main; } }
        
        [SerializeField]
        List<LanguageTranslateNamePair> _languageTranslateNameMapList;

        [SerializeField]
        GameObject _cardshotRoot;

        [SerializeField]
        TableCard _shotcard;

        [SerializeField]
        Camera _cardshotCamera;

        /// <summary>
        /// Looked up through InstanceFinder on each access, while cardshot goes through the
        /// serialized _game field instead.
        /// </summary>
        MainManager main { get { return InstanceFinder.findInstance<MainManager>(this); } }

        MainSceneCtrl scene { get { return InstanceFinder.findInstance<MainSceneCtrl>(this); } }

        public async Task enterDeckListItem(DeckCardList deckList, Deck deck, int index,
            IEnumerable<ICardPoolReference> poolSet)
        {
            // Resolves the card at the deck position through the deck manager, then continues with
            // the DefineReference overload.
            var cardRef = await main.deck.getDeckCardReferenceByIndex(deck, index, poolSet);
            await enterDeckListItem(deckList, cardRef, index, poolSet);
        }

        public Task enterDeckListItem(DeckCardList deckList, DeckItem[] deckItems, int index, IEnumerable<ICardPoolReference> poolSet)
        {
            // A null entry in deckItems yields a null reference passed straight on.
            var cardRef = deckItems[index]?.cardRef;
            return enterDeckListItem(deckList, cardRef, index, poolSet);
        }

        public async Task enterDeckListItem(DeckCardList deckList, DefineReference cardRef, int index,
            IEnumerable<ICardPoolReference> poolSet)
        {
            var card = main.card;
            // The pool is resolved against poolSet, so the same reference can point to different
            // pools depending on the environment given.
            var poolRef = card.getCardPoolReferenceInEnv(cardRef.cardPoolId, poolSet);
            var cardDefine = card.getCardDefine(poolRef, cardRef.defineId);
            var cardSkin = card.getCardSkin(poolRef, cardRef.defineId);

            DeckCardListItem item = deckList.getListItem(index);

            await showDeckCardListPreview(deckList, cardRef, index, poolSet);
            // The popup is registered after the preview has been filled, using the preview card
            // object that exitDeckListItem later removes.
            scene.addCardPopup(deckList.previewCard, cardDefine, poolSet);
        }

        public void exitDeckListItem(DeckCardList deckList)
        {
            deckList.hidePreviewCard();
            scene.removeCardPopup(deckList.previewCard);
        }

        public async Task showDeckCardListPreview(DeckCardList deckView, DefineReference defRef, int index, IEnumerable<ICardPoolReference> poolSet)
        {
            var cardManager = this.main.card;
            var poolRef = cardManager.getCardPoolReferenceInEnv(defRef.cardPoolId, poolSet);
            var cardDefine = cardManager.getCardDefine(poolRef, defRef.defineId);

            deckView.setPreviewCardVisible(true);
            deckView.setPreviewCardPosition(index);
            // When the define cannot be found, the preview stays visible and at its position but
            // shows the unknown-card look instead of card data.
            if (cardDefine == null)
            {
                UIHelper.setUnknownCard(deckView.previewCard, true);
                return;
            }

            await UIHelper.setCardDefine(deckView.previewCard, cardDefine, cardManager, true);
        }

        [Serializable]
        class LanguageTranslateNamePair
        {
            public string languageName;
            public string translateName;
        }

        /// <summary>
        /// Returns the first matching pair's translate name, or the language name itself when no
        /// entry matches.
        /// </summary>
        public string getTranslateNameForLanguage(string languageName)
        {
            LanguageTranslateNamePair pair =
                _languageTranslateNameMapList.Find(m => m.languageName == languageName);
            
            if (pair != null) return pair.translateName;
            return languageName;
        }

        /// <summary>
        /// Returns true when exportAnyFile gives back a file name, false when it returns null.
        /// </summary>
        public async Task<bool> cardshot(CardDefine cardDefine, CardSkinData cardSkin)
        {
            _cardshotRoot.gameObject.SetActive(true);
            TableHelper.setCardDefine(_shotcard, cardDefine, cardSkin, _game.card);
            var poolRef = _game.card.getLocalCardPoolReference(cardDefine.cardPoolId);
            var image = await _game.card.loadCardImage(poolRef, cardDefine.id, true);
            _shotcard.setImageSprite(image);
            var renderTexture = new RenderTexture(1024, 1024, 24);
            renderTexture.antiAliasing = 2;
            _cardshotCamera.targetTexture = renderTexture;
            // The camera is disabled so it draws only on the explicit Render call below, not every
            // frame.
            _cardshotCamera.enabled = false;
            _cardshotCamera.Render();
            int textureWidth = 800;
            // Crops a centred 800-pixel-wide strip of full height; with the 1024 texture this
            // starts at x = (1024 - 800) / 2 = 112.
            int positionX = (renderTexture.width - textureWidth) / 2;
            int positionY = 0;
            Texture2D tex = new Texture2D(textureWidth, renderTexture.height, TextureFormat.RGBA32, false);
            // ReadPixels copies from the active render texture, so it must be set first and
            // cleared afterwards.
            RenderTexture.active = renderTexture;
            tex.ReadPixels(new Rect(positionX, positionY, textureWidth, renderTexture.height), 0, 0);
            tex.Apply();
            RenderTexture.active = null;
            _cardshotCamera.targetTexture = null;
            renderTexture.Release();
            byte[] data = tex.EncodeToPNG();
            Destroy(tex);
            Destroy(renderTexture);
            _cardshotRoot.gameObject.SetActive(false);
            var cardname = _game.card.getCardName(poolRef, cardSkin);
            if (string.IsNullOrEmpty(cardname))
            {
                // Falls back to a name built from the id, for example "card42" for a card with id
                // 42.
                cardname = $"card{cardDefine.id}";
            }

            // Every character that is not allowed in a file name is replaced with an underscore
            // before exporting.
            var invalidFileNameChars = Path.GetInvalidFileNameChars();
            foreach (var c in invalidFileNameChars)
            {
                cardname = cardname.Replace(c, '_');
            }

            var fileName = await _game.card.exportAnyFile(data, cardname, "png");
            return fileName != null;
        }
    }
}
