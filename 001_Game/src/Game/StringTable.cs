/*
 * Holds the game's player-facing text as C# string constants on the partial class StringTable. The
 * constants are grouped by region: update checks, room options, deck building, piles, in-game
 * labels, card types, buffs, keywords, tags, card properties and errors. Each entry pairs a const
 * with a TranslateMsg attribute. The attribute's first argument is a description, and its optional
 * second argument is a CONTEXT_ constant declared at the head of its group. Because the members
 * are const, their values are compiled into every place that reads them, and they are legal as
 * attribute arguments. Because the class is partial, a member name may be declared only once
 * across all its parts.
 */
using UnityEngine;
using MukioI18n;

namespace Game {
	/// <summary>
	/// 统一的字符串表
	/// </summary>
	public partial class StringTable {
		#region UpdateChecker

		/// <summary>
		/// 发现了新版本的游戏，询问玩家是否要打开一个外部链接进行下载
		/// </summary>
		[TranslateMsg("发现了新版本的游戏，询问玩家是否要打开一个外部链接进行下载")]
		public const string WANNA_DOWNLOAD_NEW_VERSION = "发现了更新版本的游戏，是否下载？";
		/// <summary>
		/// 发现了新版本的游戏，但是没有适合的下载链接
		/// </summary>
		[TranslateMsg("发现了新版本的游戏，但是没有适合的下载链接")]
		public const string INVALID_DOWNLOAD_URL = "发现了更新版本的游戏，但无法获取下载链接。请访问官网手动更新游戏。";

		#endregion


		#region 选项（用于游戏房间）

		/// <summary>
		/// 人机的玩家名
		/// </summary>
		[TranslateMsg("人机的玩家名")]
		public const string LOCAL_PLAYER = "本地玩家";

		#endregion


		#region 组卡

		/// <summary>
		/// 浏览卡牌界面中按费用排序选项
		/// </summary>
		[TranslateMsg("浏览卡牌界面中按费用排序选项")]
		public const string CARDVIEW_SORTTYPE_COST = "灵力";
		/// <summary>
		/// 浏览卡牌界面中按名称排序选项
		/// </summary>
		[TranslateMsg("浏览卡牌界面中按名称排序选项")]
		public const string CARDVIEW_SORTTYPE_NAME = "名称";
		/// <summary>
		/// 浏览卡牌界面中的中立卡牌筛选选项
		/// </summary>
		[TranslateMsg("浏览卡牌界面中的中立卡牌筛选选项")]
		public const string CARDVIEW_CHARACTER_NEUTRAL = "中立";
		/// <summary>
		/// 构筑卡牌界面中新建卡组的默认名称
		/// </summary>
		[TranslateMsg("构筑卡牌界面中新建卡组的默认名称")]
		public const string BUILD_NEW_DECK_DEFAULT_NAME = "新建卡组";
		/// <summary>
		/// 当达到一副卡组可以携带的卡牌数量上限时的提示
		/// </summary>
		[TranslateMsg("当达到一副卡组可以携带的卡牌数量上限时的提示")]
		public const string BUILD_TIP_DECK_MAX_SIZE = "你不能在一副卡组中携带更多卡牌";
		/// <summary>
		/// 当达到一张卡牌携带数量上限的时候的提示
		/// </summary>
		[TranslateMsg("当达到一张卡牌携带数量上限的时候的提示")]
		public const string BUILD_TIP_CARD_MAX_COUNT = "你不能携带更多同一张卡牌";
		/// <summary>
		/// 当卡组添加角色无法携带的卡牌的时候的提示
		/// </summary>
		[TranslateMsg("当卡组添加角色无法携带的卡牌的时候的提示")]
		public const string BUILD_TIP_CARD_CARRY_LIMIT = "你不能将这张卡牌添加到卡组中，因为卡组使用的角色无法携带它";

		/// <summary>
		/// From here to the exit-without-save prompt, the attribute takes no arguments, so these
		/// entries have no description text. The upload prompt warns that cloud data will be
		/// overwritten, while the download prompt warns that cloud decks are merged into local
		/// ones; the two texts are not interchangeable.
		/// </summary>
		[TranslateMsg]
		public const string BUILD_CONFIRM_UPLOAD = "卡组数据上传功能将会覆盖您在云端的数据，是否上传？";
		[TranslateMsg]
		public const string BUILD_CONFIRM_DOWNLOAD = "卡组数据下载功能将会从云端同步你的卡组数据并与本地数据合并，可能会覆盖本地的某些卡组，是否下载？";
		[TranslateMsg]
		public const string BUILD_DECK_UPLOAD_COMPLETE = "卡组上传完毕";
		[TranslateMsg]
		public const string BUILD_DECK_DOWNLOAD_COMPLETE = "卡组下载完毕";
		/// <summary>
		/// One constant with an embedded \n, so the message shows as two lines wherever newlines
		/// are honoured. A translation without its own line break would collapse it to one line.
		/// </summary>
		[TranslateMsg]
		public const string BUILD_ERROR_DECKCODE_FORMATE_ERROR = "卡组代码格式错误或与此版本不兼容。\n请检查组卡代码是否复制完整，或卡组是否使用了新版本游戏导出。";
		/// <summary>
		/// Composite-format text with one placeholder. Formatted with string.Format and the reason
		/// 超时, it becomes 导入失败, a line break, then 超时, so the reason always sits on its own line.
		/// </summary>
		[TranslateMsg]
		public const string BUILD_ERROR_IMPORT_FAILED = "导入失败\n{0}";
		/// <summary>
		/// The \n separates the warning that unsaved changes will be lost from the closing
		/// question.
		/// </summary>
		[TranslateMsg]
		public const string BUILD_CONFIRM_EXIT_WITHOUT_SAVE = "卡组尚未保存，退出后现有变更将丢失。\n是否退出？";
		/// <summary>
		/// 未知卡牌的名字
		/// </summary>
		[TranslateMsg("未知卡牌的名字")]
		public const string BUILD_UNKNOWN_CARD_NAME = "未知卡牌";
		#endregion

		#region 牌堆

		/// <summary>
		/// Context value shared by every pile-name entry below. It has no attribute itself; being
		/// const, it can be the second TranslateMsg argument. The texts 道具, 英雄 and 技能 also appear
		/// under CONTEXT_CARD_TYPE_NAME, so the context argument and constant name tell the entries
		/// apart, not the string value.
		/// </summary>
		public const string CONTEXT_PILE_NAME = "牌堆名";
		[TranslateMsg("牌堆名称", CONTEXT_PILE_NAME)]
		public const string PILE_NAME_INIT = "初始手牌";
		[TranslateMsg("牌堆名称", CONTEXT_PILE_NAME)]
		public const string PILE_NAME_WARP = "暂存区";
		[TranslateMsg("牌堆名称", CONTEXT_PILE_NAME)]
		public const string PILE_NAME_FIELD = "战场";
		[TranslateMsg("牌堆名称", CONTEXT_PILE_NAME)]
		public const string PILE_NAME_HAND = "手牌";
		[TranslateMsg("牌堆名称", CONTEXT_PILE_NAME)]
		public const string PILE_NAME_DECK = "牌库";
		[TranslateMsg("牌堆名称", CONTEXT_PILE_NAME)]
		public const string PILE_NAME_GRAVE = "墓地";
		[TranslateMsg("牌堆名称", CONTEXT_PILE_NAME)]
		public const string PILE_NAME_MASTER = "英雄";
		[TranslateMsg("牌堆名称", CONTEXT_PILE_NAME)]
		public const string PILE_NAME_SKILL = "技能";
		[TranslateMsg("牌堆名称", CONTEXT_PILE_NAME)]
		public const string PILE_NAME_ITEM = "道具";
		[TranslateMsg("牌堆名称", CONTEXT_PILE_NAME)]
		public const string PILE_NAME_DELAY = "延迟";
		/// <summary>
		/// Last pile name; a new pile name added here would pass CONTEXT_PILE_NAME as its second
		/// argument to join the same context group.
		/// </summary>
		[TranslateMsg("牌堆名称", CONTEXT_PILE_NAME)]
		public const string PILE_NAME_ANY = "任意";
		#endregion

		#region 游戏界面

		/// <summary>
		/// 游戏中卡牌可选的目标类型之角色
		/// </summary>
		[TranslateMsg("游戏中卡牌可选的目标类型之角色")]
		public const string GAME_TARGET_TYPE_CHARACTER = "角色";
		/// <summary>
		/// 游戏中卡牌可选的目标类型之仆从
		/// </summary>
		[TranslateMsg("游戏中卡牌可选的目标类型之仆从")]
		public const string GAME_TARGET_TYPE_SERVANT = "仆从";
		/// <summary>
		/// 游戏中卡牌的属性修改类型之增加
		/// </summary>
		[TranslateMsg("游戏中卡牌的属性修改类型之增加")]
		public const string GAME_CARD_PROP_MODIFY_ADD = "增加";
		/// <summary>
		/// 游戏中卡牌的属性修改类型之减少
		/// </summary>
		[TranslateMsg("游戏中卡牌的属性修改类型之减少")]
		public const string GAME_CARD_PROP_MODIFY_SUB = "减少";
		/// <summary>
		/// 游戏中卡牌的属性修改类型之乘以
		/// </summary>
		[TranslateMsg("游戏中卡牌的属性修改类型之乘以")]
		public const string GAME_CARD_PROP_MODIFY_MUL = "乘以";
		/// <summary>
		/// 游戏中卡牌的属性修改类型之除以
		/// </summary>
		[TranslateMsg("游戏中卡牌的属性修改类型之除以")]
		public const string GAME_CARD_PROP_MODIFY_DIV = "除以";
		/// <summary>
		/// 游戏中卡牌的属性修改类型之变为
		/// </summary>
		[TranslateMsg("游戏中卡牌的属性修改类型之变为")]
		public const string GAME_CARD_PROP_MODIFY_SETTO = "变为";
		/// <summary>
		/// 游戏中卡牌的属性修改类型之增加属性
		/// </summary>
		[TranslateMsg("游戏中卡牌的属性修改类型之增加属性")]
		public const string GAME_CARD_PROP_MODIFY_ADD_PROP = "增加属性";
		/// <summary>
		/// 游戏中卡牌的属性修改类型之减少属性
		/// </summary>
		[TranslateMsg("游戏中卡牌的属性修改类型之减少属性")]
		public const string GAME_CARD_PROP_MODIFY_SUB_PROP = "减少属性";
		/// <summary>
		/// 游戏中卡牌的属性修改类型之变为属性
		/// </summary>
		[TranslateMsg("游戏中卡牌的属性修改类型之变为属性")]
		public const string GAME_CARD_PROP_MODIFY_SETTO_PROP = "变为属性";
		#endregion

		#region 卡牌种类

		/// <summary>
		/// Context value for card type names. Under this context, 仆从 is also the text of
		/// GAME_TARGET_TYPE_SERVANT, which passes no context, so the two entries differ only by
		/// constant name and context.
		/// </summary>
		public const string CONTEXT_CARD_TYPE_NAME = "卡牌类型名";
		[TranslateMsg("卡牌类型名", CONTEXT_CARD_TYPE_NAME)]
		public const string CARD_TYPE_SERVANT = "仆从";
		[TranslateMsg("卡牌类型名", CONTEXT_CARD_TYPE_NAME)]
		public const string CARD_TYPE_SPELL = "法术";
		[TranslateMsg("卡牌类型名", CONTEXT_CARD_TYPE_NAME)]
		public const string CARD_TYPE_ITEM = "道具";
		[TranslateMsg("卡牌类型名", CONTEXT_CARD_TYPE_NAME)]
		public const string CARD_TYPE_MASTER = "英雄";
		/// <summary>
		/// 技能 is also the text of PILE_NAME_SKILL under CONTEXT_PILE_NAME.
		/// </summary>
		[TranslateMsg("卡牌类型名", CONTEXT_CARD_TYPE_NAME)]
		public const string CARD_TYPE_SKILL = "技能";

		#endregion

		#region 增益

		/// <summary>
		/// 增益名称
		/// </summary>
		[TranslateMsg("增益名称")]
        public const string BUFF_NAME_UNKNOWN = "未知增益";
		/// <summary>
		/// 未知增益的描述
		/// </summary>
		[TranslateMsg("未知增益的描述")]
		public const string BUFF_DESC_UNKNOWN = "不知道这是干什么的……";
		#endregion

		#region 关键词

		/// <summary>
		/// Context value shared by all keyword names below. Several keyword texts recur under other
		/// contexts or none: 吸血 in EDITOR_EVENT_NAME_LIFESTEAL, 宣言 in EDITOR_EVENT_NAME_COMEONSTAGE
		/// and EDITOR_EFFECT_TAG_NAME_PLAYED, and 陷阱 in EDITOR_EFFECT_TAG_NAME_TRAP.
		/// </summary>
		public const string CONTEXT_KEYWORD_NAME = "关键词名称";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_TAUNT = "守卫";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_CHARGE = "先攻";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_RUSH = "速攻";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_SHIELD = "护盾";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_STEALTH = "隐匿";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_PERMANENT_STEALTH = "永久隐匿";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_DRAIN = "吸血";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_POISONOUS = "致命";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_ELUSIVE = "魔免";
		/// <summary>
		/// 被禁锢 is also the text of CARD_PROP_NAME_IS_SHACKLED. KEYWORD_NAME_SHACKLE further down
		/// uses 禁锢, the same text as EDITOR_NODE_NAME_FREEZE and EDITOR_EVENT_NAME_SHACKLE. These
		/// are separate constants, each with its own context or none.
		/// </summary>
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_FREEZE = "被禁锢";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_PERMANENT_FROZEN = "永久禁锢";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_CAN_BE_CHARGED = "可蓄力";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_UNIQUE = "唯一";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_AUTOCAST = "自动施放";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_CANTATTACK = "无法攻击";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_WINDFURY = "双击";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_IMMUNITY = "无敌";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_SECRET = "陷阱";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_MISSION = "委托";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_BATTLECRY = "宣言";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_DEATHRATTLE = "遗言";
		/// <summary>
		/// Fallback keyword name. It sits between ordinary keywords rather than at the end; the
		/// order of const declarations does not change their values.
		/// </summary>
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_UNKNOWN = "未知关键词";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_CHARGED = "蓄力";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_COMBO = "连击";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_TIMESTOP = "时间停止";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_SHACKLE = "禁锢";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_SEAL = "封印";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_FAITHDUEL = "信仰对决";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_UNPLAYABLE = "无法使用";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_ELEMENTAL_SPELL = "元素法术";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_DOWSE = "寻觅";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_ILLUSIVE = "幻象";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_VANISH = "消失";
		/// <summary>
		/// 法术伤害 and 减伤 repeat under CONTEXT_CARD_PROPERTY as CARD_PROP_NAME_SPELL_DAMAGE and
		/// CARD_PROP_NAME_DAMAGE_REDUCE. Each text therefore exists once as a keyword and once as a
		/// property name.
		/// </summary>
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_SPELL_DAMAGE = "法术伤害";
		[TranslateMsg("关键词名称", CONTEXT_KEYWORD_NAME)]
		public const string KEYWORD_NAME_DAMAGE_REDUCTION = "减伤";

		#endregion

		#region 标签

		/// <summary>
		/// 仆从种族
		/// </summary>
		[TranslateMsg("仆从种族")]
		public const string CARD_TAG_FAIRY = "妖精";
		/// <summary>
		/// 仆从种族
		/// </summary>
		[TranslateMsg("仆从种族")]
		public const string CARD_TAG_MECH = "机械";
		/// <summary>
		/// 仆从种族
		/// </summary>
		[TranslateMsg("仆从种族")]
		public const string CARD_TAG_DEMON = "恶魔";
		/// <summary>
		/// 仆从种族
		/// </summary>
		[TranslateMsg("仆从种族")]
		public const string CARD_TAG_ELEMENTAL = "元素";
		/// <summary>
		/// 仆从种族
		/// </summary>
		[TranslateMsg("仆从种族")]
		public const string CARD_TAG_BEAST = "妖兽";
		/// <summary>
		/// 仆从种族
		/// </summary>
		[TranslateMsg("仆从种族")]
		public const string CARD_TAG_GOD = "神明";
		/// <summary>
		/// 仆从种族
		/// </summary>
		[TranslateMsg("仆从种族")]
		public const string CARD_TAG_GHOST = "幽灵";
		/// <summary>
		/// 游戏中的法术标签火
		/// </summary>
		[TranslateMsg("游戏中的法术标签火")]
		public const string GAME_TAG_FIRE = "火";
		/// <summary>
		/// 游戏中的法术标签金
		/// </summary>
		[TranslateMsg("游戏中的法术标签金")]
		public const string GAME_TAG_METAL = "金";
		/// <summary>
		/// 游戏中的法术标签木
		/// </summary>
		[TranslateMsg("游戏中的法术标签木")]
		public const string GAME_TAG_WOOD = "木";
		/// <summary>
		/// 游戏中的法术标签水
		/// </summary>
		[TranslateMsg("游戏中的法术标签水")]
		public const string GAME_TAG_WATER = "水";
		/// <summary>
		/// 游戏中的法术标签土
		/// </summary>
		[TranslateMsg("游戏中的法术标签土")]
		public const string GAME_TAG_EARTH = "土";
		/// <summary>
		/// 游戏中的法术标签日
		/// </summary>
		[TranslateMsg("游戏中的法术标签日")]
		public const string GAME_TAG_SUN = "日";
		/// <summary>
		/// 游戏中的法术标签月
		/// </summary>
		[TranslateMsg("游戏中的法术标签月")]
		public const string GAME_TAG_MOON = "月";
		/// <summary>
		/// 游戏中的卡牌标签
		/// </summary>
		[TranslateMsg("游戏中的卡牌标签")]
		public const string GAME_TAG_UNKNOWN = "未知标签";
		#endregion

		#region 属性

		/// <summary>
		/// Context value for card properties. The context text 卡牌属性 differs from the description
		/// 卡牌属性名 passed as the first argument below; the first argument is the description and the
		/// second is this context.
		/// </summary>
		public const string CONTEXT_CARD_PROPERTY = "卡牌属性";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_ISDEAD = "濒死";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_CURRENT_LIFE = "当前生命值";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_ARMOR = "护甲值";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_SILENCED = "被封印";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_ISREADY = "已就绪";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_ATTACK_TIMES = "攻击次数";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_HAS_STEALTH = "具有隐匿";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_HAS_BARRIER = "具有护盾";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_IS_SHACKLED = "被禁锢";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_COST = "灵力值消耗";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_ATTACK = "攻击力";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_LIFE = "生命值";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_SPELL_DAMAGE = "法术伤害";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_DAMAGE_REDUCE = "减伤";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_KEYWORDS = "关键词";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_CUSTOM_PROPERTY = "自定义属性";
		[TranslateMsg("卡牌属性名", CONTEXT_CARD_PROPERTY)]
		public const string CARD_PROP_NAME_CARD_TAG = "标签";

		#endregion

		#region 错误

		/// <summary>
		/// One {0} placeholder for the missing id: formatted with 42, it reads 不存在ID为42的卡。
		/// </summary>
		[TranslateMsg]
		public const string ERROR_CARD_WITH_ID_NOT_EXISTS = "不存在ID为{0}的卡。";
		[TranslateMsg]
		public const string ERROR_INVALID_IN_VISITOR_MODE = "游客无法使用此功能。";
		#endregion
	}
}
