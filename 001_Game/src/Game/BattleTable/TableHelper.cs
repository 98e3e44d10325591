/*
 * Extension methods that fill a TableCard from game data: a placeholder for unknown cards, a
 * static card definition resolved through either the CardManager with a skin or the
 * BattleTableManager, and a live CardDescriptor whose current cost, attack and life are colored
 * against the definition's base values. Each async fill sets all text and numbers first, then
 * clears the image and awaits the art load, so the old picture is not shown while it loads.
 */
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UI;
using UnityEngine;

namespace Game.BattleTable
{
internal static class TableHelper
{
	public static void setUnknownCard(this TableCard ui, CardManager cardManager)
	{
		ui.setImageSprite(cardManager.getDefaultSprite());
		// Fixed placeholder name; the servant face with zero stats and the default sprite stands
		// in for the hidden card.
		ui.setName("未知卡牌");
		ui.setSubname(string.Empty);
		ui.setDesc(string.Empty);
		ui.setHighlightColor(CardHighlightColor.None);
		ui.setCostVisible(true);
		ui.setCost(0);
		ui.setType("Servant");
		ui.setAttack(0);
		ui.setLife(0);
	}

	public static Task setCardDefine(this TableCard ui, CardDefine card, CardManager cardManager)
	{
		CardSkinData skin = cardManager.getCardSkin(card);
		// Resolves the card's skin, then delegates to the skin overload.
		return ui.setCardDefine(card, skin, cardManager);
	}

	public static async Task setCardDefine(this TableCard ui, CardDefine card, CardSkinData skin, CardManager cardManager)
	{
		ICardPoolReference cardPool = cardManager.getCardPoolReferenceOfCard(card);
		string name = cardManager.getLocalizedString(cardPool, skin.nameKey);
		string subname = cardManager.getLocalizedString(cardPool, skin.subnameKey);
		string desc = cardManager.getLocalizedString(cardPool, skin.descKey);
		ui.setName(name);
		ui.setSubname(subname);
		ui.setDesc(desc);
		// Cards with the unplayable keyword hide their cost number; definition fills leave the
		// usable flag untouched.
		ui.setCostVisible(!CardDefineHelper.hasKeyword(card, "unplayable"));
		ui.setCost(CardDefineHelper.getCost(card));
		ui.setAttack(CardDefineHelper.getAttack(card));
		ui.setLife(CardDefineHelper.getLife(card));
		ui.setCostColor(PropertyNumberColor.White);
		ui.setAttackColor(PropertyNumberColor.White);
		ui.setLifeColor(PropertyNumberColor.White);
		ui.setType(card.type);
		// Only the first tag is shown, translated when the CardManager knows it.
		ui.setTranslatedTag(cardManager, CardDefineHelper.getTags(card).FirstOrDefault());
		ui.setImageSprite(null);
		ui.setImageSprite(await cardManager.loadCardImage(cardPool, skin, true));
	}

	public static async Task setCardDefine(this TableCard ui, CardDefine card, BattleTableManager table)
	{
		string name = table.getCardName(card);
		string subname = table.getCardSubname(card);
		string desc = table.getCardDesc(card, false);
		ui.setName(name);
		ui.setSubname(subname);
		ui.setDesc(desc);
		ui.setCostVisible(!CardDefineHelper.hasKeyword(card, "unplayable"));
		ui.setCost(CardDefineHelper.getCost(card));
		ui.setAttack(CardDefineHelper.getAttack(card));
		ui.setLife(CardDefineHelper.getLife(card));
		ui.setCostColor(PropertyNumberColor.White);
		ui.setAttackColor(PropertyNumberColor.White);
		ui.setLifeColor(PropertyNumberColor.White);
		ui.setType(card.type);
		ui.setTranslatedTag(table.cardManager, CardDefineHelper.getTags(card).FirstOrDefault());
		ui.setImageSprite(null);
		ui.setImageSprite(await table.loadCardImage(card));
	}

	public static async Task setCard(this TableCard ui, CardDescriptor desc, BattleTableManager table)
	{
		CardDefine define = desc.define;
		string name = table.getCardName(define);
		string subname = table.getCardSubname(define);
		// The description comes from the live card in the current game, unlike the definition
		// overloads.
		string desc2 = table.getCardDesc(table.game, desc.card);
		ui.setName(name);
		ui.setSubname(subname);
		ui.setDesc(desc2);
		int cost = desc.getCost();
		int attack = desc.getAttack();
		int currentLife = desc.getCurrentLife();
		PropertyNumberColor costColor = desc.getCostColor();
		PropertyNumberColor attackColor = desc.getAttackColor();
		PropertyNumberColor lifeColor = desc.getLifeColor();
		// Usable follows modified unplayability, while cost visibility still follows the
		// definition's keyword.
		ui.setUsable(!desc.isModifiedUnplayable);
		ui.setCostVisible(!CardDefineHelper.hasKeyword(desc.define, "unplayable"));
		ui.setCost(cost);
		ui.setAttack(attack);
		ui.setLife(currentLife);
		ui.setCostColor(costColor);
		ui.setAttackColor(attackColor);
		ui.setLifeColor(lifeColor);
		ui.setType(desc.define.type);
		ui.setTranslatedTag(table.cardManager, desc.getTags().FirstOrDefault());
		ui.setImageSprite(null);
		ui.setImageSprite(await table.loadCardImage(define));
	}

	public static PropertyNumberColor getCostColor(this CardDescriptor card)
	{
		int cost = card.getCost();
		int cost2 = CardDefineHelper.getCost(card.define);
		// Example: base cost 3, current 2 gives green, current 5 gives red.
		if (cost < cost2)
		{
			return PropertyNumberColor.Green;
		}
		if (cost > cost2)
		{
			return PropertyNumberColor.Red;
		}
		return PropertyNumberColor.White;
	}

	public static PropertyNumberColor getAttackColor(this CardDescriptor card)
	{
		int attack = card.getAttack();
		int attack2 = CardDefineHelper.getAttack(card.define);
		// Lowered attack stays white; only an increase over the base is highlighted.
		if (attack > attack2)
		{
			return PropertyNumberColor.Green;
		}
		return PropertyNumberColor.White;
	}

	public static PropertyNumberColor getLifeColor(this CardDescriptor card)
	{
		int currentLife = card.getCurrentLife();
		int life = card.getLife();
		int life2 = CardDefineHelper.getLife(card.define);
		// Damage takes priority: current 3 of max 5 with base 4 is red even though max life was
		// raised; undamaged 5 of 5 over base 4 is green.
		if (currentLife < life)
		{
			return PropertyNumberColor.Red;
		}
		if (life > life2)
		{
			return PropertyNumberColor.Green;
		}
		return PropertyNumberColor.White;
	}

	public static void setTranslatedTag(this TableCard ui, CardManager cardManager, string tag)
	{
		string value = tag;
		// A null tag or one with no translation is passed to setTag unchanged.
		if (tag != null && cardManager.tryGetTranslatedTag(tag, out var translatedTag))
		{
			value = translatedTag;
		}
		ui.setTag(value);
	}
}
}
