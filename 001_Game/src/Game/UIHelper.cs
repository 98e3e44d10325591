using System;
using System.Threading.Tasks;
using TouhouCardEngine;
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
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shows a card define on the view as the battle table presents it.
        /// </summary>
        public static Task setCardDefine(UI.Card card, CardDefine define, BattleTableManager tableManager, bool useDefaultIfNotInCacheAndNotLoaded = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shows a battle card, through its descriptor, on the view.
        /// </summary>
        public static Task setCard(UI.Card card, CardDescriptor descriptor, BattleTableManager tableManager, bool useDefaultIfNotInCacheAndNotLoaded = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shows the view as an unknown card. With useDefaultImage the default card image is set too.
        /// </summary>
        public static void setUnknownCard(UI.Card card, bool useDefaultImage = false)
        {
            throw new NotImplementedException();
        }

        public static void setImage(UI.Card card, Sprite sprite)
        {
            card.setImage(sprite);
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
