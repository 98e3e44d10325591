/*
 * Extension methods that read and write a card define's common values through its getProp and
 * setProp under fixed string keys, and test its type string. Getters fall back to getProp's
 * default when a property is missing or holds another type: 0 for numbers, false for flags, null
 * for references, while the keyword, tag and conjoined-card getters give an empty array instead of
 * null. Setters overwrite any earlier value under the same key.
 */
using System;
using System.Linq;

namespace TouhouCardEngine
{
    /// <summary>
    /// 读写卡牌定义的常用属性。
    /// </summary>
    public static class CardDefineHelper
    {
        /// <summary>
        /// These keys name entries in the define's property dictionary, so renaming one makes
        /// values already stored under the old key read as missing.
        /// </summary>
        internal const string PROP_COST = "cost";
        internal const string PROP_ATTACK = "attack";
        internal const string PROP_LIFE = "life";
        internal const string PROP_SPELL_DAMAGE = "spellDamage";
        internal const string PROP_DAMAGE_REDUCE = "damageReduce";
        internal const string PROP_KEYWORDS = "keywords";
        internal const string PROP_TAGS = "tags";
        internal const string PROP_IS_TOKEN = "isToken";
        internal const string PROP_CHARACTER = "characterId";
        internal const string PROP_SKILL = "skillRef";
        /// <summary>
        /// CardDefine.isEditable reads this flag, so a define without it counts as not editable.
        /// </summary>
        internal const string PROP_EDITABLE = "_EDITABLE";
        internal const string PROP_CLONE_SOURCE = "_CLONE_SOURCE";
        internal const string PROP_CONJOINED_CARDS = "_CONJOINED_CARDS";

        /// <summary>
        /// Compared with CardDefine.type by exact, case-sensitive string equality, so a type of
        /// "servant" matches none of these.
        /// </summary>
        internal const string TYPE_SERVANT = "Servant";
        internal const string TYPE_SPELL = "Spell";
        internal const string TYPE_ITEM = "Item";
        internal const string TYPE_MASTER = "Master";
        internal const string TYPE_SKILL = "Skill";

        #region 数值
        /// <summary>
        /// getProp&lt;int&gt; only accepts a boxed int: a value stored as a long, for example 3L,
        /// fails the type test and reads as 0.
        /// </summary>
        public static int getCost(this CardDefine card) => card.getProp<int>(PROP_COST);
        public static int getAttack(this CardDefine card) => card.getProp<int>(PROP_ATTACK);
        public static int getLife(this CardDefine card) => card.getProp<int>(PROP_LIFE);
        public static int getSpellDamage(this CardDefine card) => card.getProp<int>(PROP_SPELL_DAMAGE);
        /// <summary>
        /// Stores a boxed int, so getSpellDamage reads the same value back.
        /// </summary>
        public static void setSpellDamage(this CardDefine card, int value) => card.setProp(PROP_SPELL_DAMAGE, value);
        public static int getDamageReduce(this CardDefine card) => card.getProp<int>(PROP_DAMAGE_REDUCE);
        public static void setDamageReduce(this CardDefine card, int value) => card.setProp(PROP_DAMAGE_REDUCE, value);
        #endregion

        #region 关键词和标签
        /// <summary>
        /// Never null: a define without keywords gives an empty array.
        /// </summary>
        public static string[] getKeywords(this CardDefine card) => card.getProp<string[]>(PROP_KEYWORDS) ?? Array.Empty<string>();
        public static void setKeywords(this CardDefine card, string[] keywords) => card.setProp(PROP_KEYWORDS, keywords);
        /// <summary>
        /// Exact string match against the keyword array; a define with no keywords gives false, not
        /// an exception.
        /// </summary>
        public static bool hasKeyword(this CardDefine card, string keyword) => card.getKeywords().Contains(keyword);
        /// <summary>
        /// Never null: a define without tags gives an empty array.
        /// </summary>
        public static string[] getTags(this CardDefine card) => card.getProp<string[]>(PROP_TAGS) ?? Array.Empty<string>();
        public static void setTags(this CardDefine card, string[] tags) => card.setProp(PROP_TAGS, tags);
        /// <summary>
        /// Works like hasKeyword, on the tags array.
        /// </summary>
        public static bool hasTag(this CardDefine card, string tag) => card.getTags().Contains(tag);
        #endregion

        #region 类型
        public static bool isServant(this CardDefine card) => card.type == TYPE_SERVANT;
        public static bool isSpell(this CardDefine card) => card.type == TYPE_SPELL;
        public static bool isItem(this CardDefine card) => card.type == TYPE_ITEM;
        public static bool isMaster(this CardDefine card) => card.type == TYPE_MASTER;
        public static bool isSkill(this CardDefine card) => card.type == TYPE_SKILL;
        /// <summary>
        /// A define without the flag reads as not a token.
        /// </summary>
        public static bool isToken(this CardDefine card) => card.getProp<bool>(PROP_IS_TOKEN);
        public static void setIsToken(this CardDefine card, bool value) => card.setProp(PROP_IS_TOKEN, value);
        #endregion

        #region 引用
        /// <summary>
        /// Null when the property is missing or holds something other than a DefineReference.
        /// </summary>
        public static DefineReference getCharacterRef(this CardDefine card) => card.getProp<DefineReference>(PROP_CHARACTER);
        public static void setCharacterRef(this CardDefine card, DefineReference value) => card.setProp(PROP_CHARACTER, value);
        public static DefineReference getSkillRef(this CardDefine card) => card.getProp<DefineReference>(PROP_SKILL);
        public static void setSkillRef(this CardDefine card, DefineReference value) => card.setProp(PROP_SKILL, value);
        /// <summary>
        /// The define this one was cloned from, or null.
        /// </summary>
        public static DefineReference getCloneSource(this CardDefine card) => card.getProp<DefineReference>(PROP_CLONE_SOURCE);
        /// <summary>
        /// The defines this one was joined from; never null.
        /// </summary>
        public static DefineReference[] getConjoinedCards(this CardDefine card) => card.getProp<DefineReference[]>(PROP_CONJOINED_CARDS) ?? Array.Empty<DefineReference>();
        #endregion
    }
}
