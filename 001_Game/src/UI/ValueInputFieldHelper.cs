/*
 * Pushes a stored value into a ValueInputField's card and card-pool displays: setInputFieldByValue
 * runs the card pass to completion and then the card-pool pass. Each pass recurses through lists,
 * matching element i to the field's item i, and through pairs via the key and value sub-fields. At
 * a leaf it resolves the card or pool through the game's card manager, loading the pool first,
 * then calls setCard or setCardPool.
 */
using System.Collections;
using System.Threading.Tasks;
using Game;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using UnityEngine;

namespace UI
{
    public static class ValueInputFieldHelper
    {
        /// <summary>
        /// The card-pool pass starts only after every await of the card pass has finished.
        /// </summary>
        public static async Task setInputFieldByValue(this ValueInputField inputField, object value, System.Collections.Generic.IEnumerable<ICardPoolReference> env, MainManager game)
        {
            await inputField.setInputFieldCardByValue(value, env, game);
            await inputField.setInputFieldCardPoolByValue(value, env, game);
        }

        /// <summary>
        /// 若传入的值为一张卡牌，则设置对应的显示
        /// </summary>
        public static async Task setInputFieldCardByValue(this ValueInputField inputField, object value, System.Collections.Generic.IEnumerable<ICardPoolReference> env, MainManager game)
        {
            if (value is DefineReference cref)
            {
                await inputField.setInputFieldCard(cref, env, game);
            }
            else if (value is IList list)
            {
                // An element is skipped when getItemAt gives null or an item without a valueField.
                for (int i = 0; i < list.Count; i++)
                {
                    var itemValue = list[i];
                    var item = inputField.getItemAt(i)?.valueField;
                    if (item == null)
                    {
                        continue;
                    }
                    // Recursion goes through setInputFieldByValue, so each element gets both the
                    // card and the card-pool pass.
                    await item.setInputFieldByValue(itemValue, env, game);
                }
            }
            else if (value is Pair pair)
            {
                await inputField.keyField.setInputFieldByValue(pair.key, env, game);
                await inputField.valueField.setInputFieldByValue(pair.value, env, game);
            }
        }
        public static async Task setInputFieldCard(this ValueInputField inputField, DefineReference cardReference, System.Collections.Generic.IEnumerable<ICardPoolReference> env, MainManager game)
        {
            // Unity's overloaded bool check makes this return for a null or destroyed field.
            if (!inputField)
            {
                return;
            }
            // With a null or Empty reference these defaults are kept, so the field is cleared to
            // an empty name and no image.
            string cardName = string.Empty;
            Sprite cardImage = null;
            if (cardReference != null && cardReference != DefineReference.Empty)
            {
                // The pool id is resolved against env, and the pool is fetched or loaded before
                // the define is read from it.
                var localRef = game.card.getCardPoolReferenceInEnv(cardReference.cardPoolId, env);
                await game.card.getOrLoadCardPool(localRef, true);
                var card = game.card.getCardDefine(localRef, cardReference.defineId);
                if (card != null)
                {
                    // Falls back to the localized placeholder text when the name lookup returns
                    // null.
                    cardName = game.card.getCardName(localRef, cardReference.defineId) ?? game.lang._("未知卡牌");
                    cardImage = await game.card.loadCardImage(card, true);
                }
                else
                {
                    // The define is not in the loaded pool, so a localized placeholder name and
                    // the default sprite are shown.
                    cardName = game.lang._("未知卡牌");
                    cardImage = game.card.getDefaultSprite();
                }
            }
            inputField.setCard(cardName, cardImage);
        }
        /// <summary>
        /// 设置该输入项对应卡池的属性和对象
        /// </summary>
        public static async Task setInputFieldCardPoolByValue(this ValueInputField inputField, object value, System.Collections.Generic.IEnumerable<ICardPoolReference> env, MainManager game)
        {
            if (value is Game.CardPoolIDProxy poolID)
            {
                await inputField.setInputFieldCardPool(poolID, env, game);
            }
            else if (value is IList list)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    var itemValue = list[i];
                    var item = inputField.getItemAt(i)?.valueField;
                    if (item == null)
                    {
                        continue;
                    }
                    await item.setInputFieldCardPoolByValue(itemValue, env, game);
                }
            }
            else if (value is Pair pair)
            {
                await inputField.keyField.setInputFieldCardPoolByValue(pair.key, env, game);
                await inputField.valueField.setInputFieldCardPoolByValue(pair.value, env, game);
            }
        }
        public static async Task setInputFieldCardPool(this ValueInputField inputField, Game.CardPoolIDProxy cardPoolID, System.Collections.Generic.IEnumerable<ICardPoolReference> env, MainManager game)
        {
            if (!inputField)
            {
                return;
            }
            string poolName = string.Empty;
            Sprite poolImage = null;
            // Only a null id clears the display; an id that does not resolve in env gets the
            // placeholder name and the default sprite.
            if (cardPoolID != null)
            {
                var cardPoolRef = game.card.getCardPoolReferenceInEnv(cardPoolID.value, env);
                if (cardPoolRef != null)
                {
                    await game.card.getOrLoadCardPool(cardPoolRef, true);
                    // Same fallback as for cards: localized placeholder text when the pool has no
                    // name.
                    poolName = game.card.getCardPoolName(cardPoolRef) ?? game.lang._("未知卡池");
                    poolImage = await game.card.loadCardPoolImage(cardPoolRef);
                }
                else
                {
                    poolName = game.lang._("未知卡池");
                    poolImage = game.card.getDefaultSprite();
                }
            }
            inputField.setCardPool(poolName, poolImage);
        }
    }
}
