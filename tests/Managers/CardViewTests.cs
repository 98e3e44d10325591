using System.Linq;
using Controllers;
using Game;
using TouhouCardEngine;
using UnityEngine;
using Xunit;

namespace Tests.Managers
{
    /// <summary>
    /// The card view (of the menus and the table's card popup) shows a card define of the local
    /// pools, or the unknown card.
    /// </summary>
    public class CardViewTests
    {
        [Fact]
        public void CardViewShowsDefineThenUnknownCard()
        {
            using (var scene = new ManagersScene())
            {
                CardManager cards = scene.main.card;
                cards.createCardPool(out CardPoolInfo info, out CardPool pool);
                var poolRef = cards.getLocalCardPoolReference(info.cardPoolId);
                cards.createCard(poolRef, out CardDefine define, out var skin);
                define.type = "Spell";
                define.setProp("cost", 3);
                cards.addCard(info.cardPoolId, define);
                cards.addCardSkin(info.cardPoolId, skin);
                cards.setCardName(poolRef, skin, "SOURCE", "火球");
                // The card view of the battle table's card popup.
                UI.Card view = scene.buildTable().GetComponentsInChildren<UI.Card>(true).Single();

                ManagersScene.wait(UIHelper.setCardDefine(view, define, cards));
                Assert.Equal("火球", view.getName());
                Assert.True(view.spellCardFace.gameObject.activeSelf);
                Assert.False(view.servantCardFace.gameObject.activeSelf);
                Assert.Equal("3", view.spellCardFace.costPropNumber.text.text);

                UIHelper.setUnknownCard(view, true);
                Assert.Equal("未知卡牌", view.getName());
                Assert.True(view.servantCardFace.gameObject.activeSelf);
                Assert.Equal("0", view.servantCardFace.costPropNumber.text.text);
            }
        }
    }
}
