using System;
using System.Linq;
using System.Threading.Tasks;
using BJSYGameCore;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using UI;
using UnityEngine;
using Game.BattleTable;

namespace Game
{
    /// <summary>
    /// Helpers that fill the card view (UI.Card) from a card define, a battle card or view data.
    /// Not BJSYGameCore.UI.UIHelper, which manages lists of items.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Shows a card define on the view, with its skin, name, texts and image from the card
        /// manager. With useDefaultIfNotInCacheAndNotLoaded the default image is shown at once
        /// when the card image is neither cached nor loaded.
        /// </summary>
        public static Task setCardDefine(UI.Card card, CardDefine define, CardManager cardManager, bool useDefaultIfNotInCacheAndNotLoaded = false)
        {
            ICardPoolReference pool = cardManager.getCardPoolReferenceOfCard(define);
            CardSkinData skin = cardManager.getCardSkin(define);
            setTexts(card, define, cardManager,
                cardManager.getLocalizedString(pool, skin?.nameKey),
                cardManager.getLocalizedString(pool, skin?.subnameKey),
                cardManager.getLocalizedString(pool, skin?.descKey));
            setCostVisible(card, define);
            card.setCost(CardDefineHelper.getCost(define).ToString());
            card.setAttack(CardDefineHelper.getAttack(define).ToString());
            card.setLife(CardDefineHelper.getLife(define).ToString());
            card.setTag(translateTag(cardManager, CardDefineHelper.getTags(define).FirstOrDefault()));
            string imagePath = pool != null && skin != null ? cardManager.getCardImagePath(pool, skin) : null;
            return setImage(card, imagePath == null ? null : cardManager.getResourceFromCache<Sprite>(imagePath),
                cardManager.getDefaultSprite(), useDefaultIfNotInCacheAndNotLoaded, () => cardManager.loadCardImage(pool, skin, true));
        }

        /// <summary>
        /// Shows a card define on the view as the battle table presents it.
        /// </summary>
        public static Task setCardDefine(UI.Card card, CardDefine define, BattleTableManager tableManager, bool useDefaultIfNotInCacheAndNotLoaded = false)
        {
            CardManager cardManager = tableManager.cardManager;
            setTexts(card, define, cardManager, tableManager.getCardName(define), tableManager.getCardSubname(define), tableManager.getCardDesc(define, false));
            setCostVisible(card, define);
            card.setCost(CardDefineHelper.getCost(define).ToString());
            card.setAttack(CardDefineHelper.getAttack(define).ToString());
            card.setLife(CardDefineHelper.getLife(define).ToString());
            card.setTag(translateTag(cardManager, CardDefineHelper.getTags(define).FirstOrDefault()));
            return setTableImage(card, define, tableManager, useDefaultIfNotInCacheAndNotLoaded);
        }

        /// <summary>
        /// Shows a battle card, through its descriptor, on the view.
        /// </summary>
        public static Task setCard(UI.Card card, CardDescriptor descriptor, BattleTableManager tableManager, bool useDefaultIfNotInCacheAndNotLoaded = false)
        {
            CardDefine define = descriptor.define;
            CardManager cardManager = tableManager.cardManager;
            setTexts(card, define, cardManager, tableManager.getCardName(define), tableManager.getCardSubname(define),
                tableManager.getCardDesc(tableManager.game, descriptor.card));
            setCostVisible(card, define);
            card.setCost(descriptor.getCost().ToString());
            card.setAttack(descriptor.getAttack().ToString());
            card.setLife(descriptor.getCurrentLife().ToString());
            card.setCostColor(descriptor.getCostColor());
            card.setAttackColor(descriptor.getAttackColor());
            card.setLifeColor(descriptor.getLifeColor());
            card.setTag(translateTag(cardManager, descriptor.getTags().FirstOrDefault()));
            return setTableImage(card, define, tableManager, useDefaultIfNotInCacheAndNotLoaded);
        }

        /// <summary>
        /// Shows the view as an unknown card. With useDefaultImage the default card image is set too.
        /// </summary>
        public static void setUnknownCard(UI.Card card, bool useDefaultImage = false)
        {
            card.setTypeByName("Servant");
            card.setFaceUp(true);
            card.setName("未知卡牌");
            card.setSubname(string.Empty);
            card.setDesc(string.Empty);
            card.setTag(string.Empty);
            card.setCostVisible(true);
            card.setCost("0");
            card.setAttack("0");
            card.setLife("0");
            card.setCostColor(PropertyNumberColor.White);
            card.setAttackColor(PropertyNumberColor.White);
            card.setLifeColor(PropertyNumberColor.White);
            if (useDefaultImage)
                card.setImage(InstanceFinder.findInstance<CardManager>(card)?.getDefaultSprite());
        }

        public static void setImage(UI.Card card, Sprite sprite)
        {
            card.setImage(sprite);
        }

        /// <summary>
        /// Type, face, names and white numbers shared by every shown define.
        /// </summary>
        static void setTexts(UI.Card card, CardDefine define, CardManager cardManager, string name, string subname, string desc)
        {
            card.setTypeByName(define.type);
            card.setFaceUp(true);
            card.setName(name);
            card.setSubname(subname);
            card.setDesc(desc);
            card.setCostColor(PropertyNumberColor.White);
            card.setAttackColor(PropertyNumberColor.White);
            card.setLifeColor(PropertyNumberColor.White);
        }

        static void setCostVisible(UI.Card card, CardDefine define)
        {
            card.setCostVisible(!CardDefineHelper.hasKeyword(define, "unplayable"));
        }

        static string translateTag(CardManager cardManager, string tag)
        {
            return tag != null && cardManager.tryGetTranslatedTag(tag, out var translated) ? translated : tag;
        }

        static Task setTableImage(UI.Card card, CardDefine define, BattleTableManager tableManager, bool useDefault)
        {
            CardManager cardManager = tableManager.cardManager;
            string imagePath = tableManager.getCardImagePath(define);
            return setImage(card, imagePath == null ? null : cardManager.getResourceFromCache<Sprite>(imagePath),
                cardManager.getDefaultSprite(), useDefault, () => tableManager.loadCardImage(define));
        }

        /// <summary>
        /// A cached image is shown at once. Otherwise the image is loaded, and while it loads the
        /// view shows the default image when useDefault is set, else keeps its old image.
        /// </summary>
        static async Task setImage(UI.Card card, Sprite cached, Sprite defaultSprite, bool useDefault, Func<Task<Sprite>> load)
        {
            if (cached != null)
            {
                card.setImage(cached);
                return;
            }
            if (useDefault)
                card.setImage(defaultSprite);
            card.setImage(await load());
        }

        /// <summary>
        /// Writes every field of the view data to the view.
        /// </summary>
        public static void updateCard(UI.Card card, UI.UICardViewData viewData)
        {
            card.setTypeByName(viewData.type.ToString());
            card.setFaceUp(viewData.isFaceUp);
            card.setCostVisible(viewData.costVisible);
            card.setCost(viewData.cost);
            card.setAttack(viewData.attack);
            card.setLife(viewData.life);
            card.setCostColor(viewData.costColor);
            card.setAttackColor(viewData.attackColor);
            card.setLifeColor(viewData.lifeColor);
            card.setTag(viewData.tag);
            card.setName(viewData.name);
            card.setSubname(viewData.subname);
            card.setDesc(viewData.desc);
        }
    }
}
