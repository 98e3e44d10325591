/*
 * Supplies the card editor's text as constants on the same partial StringTable class. It covers
 * default names and name templates, save buttons, warnings, connection and naming errors, and the
 * labels for the node graph's node types, categories, parameters, nodes, effects, events and data
 * types. Most groups pair each constant with a TranslateMsg attribute holding a description and a
 * CONTEXT_ constant declared at the head of the group; node names pass only a description. Many
 * texts repeat across groups, for example 事件 as a node type, category, parameter and data type
 * name, so the constant name and context, not the string, identify an entry. Templates use
 * composite-format placeholders: formatted with 卡池A and 3, {0}（版本{1}） gives 卡池A（版本3）, and the dot
 * variant gives ·卡池A（版本3）.
 */
using UnityEngine;
using MukioI18n;

namespace Game {
	/// <summary>
	/// 保存编辑器用到的字符串的地方
	/// </summary>
	public partial class StringTable {
		#region 默认名称

		/// <summary>
		/// 编辑器中新建卡池的默认名称
		/// </summary>
		[TranslateMsg("编辑器中新建卡池的默认名称")]
		public const string EDITOR_NEW_CARDPOOL_DEFAULT_NAME = "新建卡池";
		/// <summary>
		/// 编辑器中新建皮肤的默认名称
		/// </summary>
		[TranslateMsg("编辑器中新建皮肤的默认名称")]
		public const string EDITOR_NEW_SKIN_DEFAULT_NAME = "新建皮肤";
		/// <summary>
		/// 编辑器的动作流程图中的增益节点的属性修整器关联属性默认名称
		/// </summary>
		[TranslateMsg("编辑器的动作流程图中的增益节点的属性修整器关联属性默认名称")]
		public const string EDITOR_ACTIONGRAPH_BUFF_PROP_NAME_DEFAULT = "属性名称";
		/// <summary>
		/// 卡池名模板，{0}为卡池名，{1}为卡池版本
		/// </summary>
		[TranslateMsg("卡池名模板，{0}为卡池名，{1}为卡池版本")]
		public const string EDITOR_CARDPOOL_NAME_VERSION_TEMPLATE = "{0}（版本{1}）";
		/// <summary>
		/// 卡池名模板，{0}为卡池名，{1}为卡池版本
		/// </summary>
		[TranslateMsg("卡池名模板，{0}为卡池名，{1}为卡池版本")]
		public const string EDITOR_CARDPOOL_NAME_VERSION_TEMPLATE_DOT = "·{0}（版本{1}）";
		/// <summary>
		/// 丢失的卡池名称
		/// </summary>
		[TranslateMsg("丢失的卡池名称")]
		public const string EDITOR_UNKNOWN_CARD_POOL = "未知卡池";
		/// <summary>
		/// 复制的卡牌与增益名称的后缀
		/// </summary>
		[TranslateMsg("复制的卡牌与增益名称的后缀")]
		public const string EDITOR_COPY_SUFFIX = "{0}（复制）";
		#endregion

		#region 一般按钮

		/// <summary>
		/// 尝试退出编辑页面，但没有保存情况下的按钮名称
		/// </summary>
		[TranslateMsg("尝试退出编辑页面，但没有保存情况下的按钮名称")]
		public const string SAVE = "保存";
		/// <summary>
		/// 尝试退出编辑页面，但没有保存情况下的按钮名称
		/// </summary>
		[TranslateMsg("尝试退出编辑页面，但没有保存情况下的按钮名称")]
		public const string DONT_SAVE = "不保存";
		#endregion

		#region 编辑器警告

		/// <summary>
		/// 编辑器中当玩家删除一个节点的时候发出的警告
		/// </summary>
		[TranslateMsg("编辑器中当玩家删除一个节点的时候发出的警告")]
		public const string EDITOR_WARNING_DELETE_ACTION_DFINE = "删除一个动作定义会导致所有使用它的节点无效，确定要这么做吗？";
		/// <summary>
		/// 编辑器中当玩家离开编辑界面但是还有没保存的更改的时候的警告
		/// </summary>
        [TranslateMsg("编辑器中当玩家离开编辑界面但是还有没保存的更改的时候的警告")]
		public const string EDITOR_WARNING_UNSAVED_CHANGES = "你有未保存的改动，是否先保存卡池再离开编辑界面？";
		/// <summary>
		/// 编辑器中询问玩家是否要删除卡池
		/// </summary>
        [TranslateMsg("编辑器中询问玩家是否要删除卡池")]
		public const string EDITOR_DIALOG_CONFIRM_DELETE_CARDPOOL = "你是否要删除这个卡池？";
		/// <summary>
		/// 编辑器中提示玩家不能删除官方标准卡池
		/// </summary>
		[TranslateMsg("编辑器中提示玩家不能删除官方标准卡池")]
		public const string EDITOR_DIALOG_CANNOT_DELETE_STANDARD_CARDPOOL = "你不能删除标准卡池";

		/// <summary>
		/// 编辑器中提示玩家不能修改官方标准卡池
		/// </summary>
		[TranslateMsg("编辑器中提示玩家不能修改官方标准卡池")]
		public const string EDITOR_DIALOG_CANNOT_MODIFY_STANDARD_CARDPOOL = "你不能修改标准卡池";

		/// <summary>
		/// 编辑器中询问玩家是否要在复制卡牌的时候一起复制其引用的增益
		/// </summary>
		[TranslateMsg("编辑器中询问玩家是否要在复制卡牌的时候复制引用的增益")]
		public const string EDITOR_DIALOG_CONFIRM_COPY_BUFF = "你复制的卡牌“{0}”中包含了增益“{1}”，是否也复制该增益？否则将保留对原增益的引用。";

		#endregion


		#region 编辑器错误提示

		/// <summary>
		/// 编辑器的动作流程图中的“相互连接的类型必须可以相互转化”错误
		/// </summary>
		[TranslateMsg("编辑器错误提示")]
		public const string EDITOR_ERROR_INVALID_TYPE_CONNECT = "相互连接的输入输出类型必须可以相互转化";
		/// <summary>
		/// 编辑器的动作流程图中的“值输出只能与值输入相互连接”错误
		/// </summary>
		[TranslateMsg("编辑器错误提示")]
		public const string EDITOR_ERROR_OUTPUT_CONNECT_INPUT = "值输出只能与值输入相互连接";
		#region 新建自定义动作的提示
		/// <summary>
		/// 编辑器中已下拉菜单方式添加动作定义的错误提示
		/// </summary>
		[TranslateMsg("编辑器错误提示")]
		public const string EDITOR_ERROR_ACTION_DEFINE_NAME_ALREADY_EXIST = "已存在具有相同名称的动作定义";
		/// <summary>
		/// 编辑器中尝试添加重复名称的动作的错误提示
		/// </summary>
		[TranslateMsg("尝试添加重复名称的错误提示")]
		public const string EDITOR_ERROR_NAME_TAKEN = "该名称已被使用！";
		/// <summary>
		/// 编辑器中尝试添加空名称的动作的错误提示
		/// </summary>
		[TranslateMsg("尝试添加空名称的错误提示")]
		public const string EDITOR_ERROR_NAME_EMPTY = "请输入名称！";
		#endregion
		#endregion

		#region 节点类型

		/// <summary>
		/// Context value for the three node kinds below. 动作 and 事件 recur as
		/// EDITOR_PARAM_NAME_ACTION, EDITOR_TYPE_NAME_ACTION_NODE, EDITOR_NODE_CATEGORY_EVENT and
		/// EDITOR_PARAM_NAME_EVENT, each under a different context.
		/// </summary>
		public const string CONTEXT_NODE_TYPE = "节点类型";
		[TranslateMsg("节点类型", CONTEXT_NODE_TYPE)]
		public const string NODE_TYPE_ACTION = "动作";
		[TranslateMsg("节点类型", CONTEXT_NODE_TYPE)]
		public const string NODE_TYPE_FUNCTION = "函数";
		[TranslateMsg("节点类型", CONTEXT_NODE_TYPE)]
		public const string NODE_TYPE_EVENT = "事件";

		#endregion

		#region 节点分类

		/// <summary>
		/// Context value for node categories. Each category's description is the slash path
		/// 编辑器/节点分类, while this context constant holds the plain text 节点分类.
		/// </summary>
		public const string CONTEXT_NODE_CATEGORY = "节点分类";
		/// <summary>
		/// 无 repeats the general NONE text, which is declared with a description and no context
		/// argument; this entry adds the category context.
		/// </summary>
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_NONE = "无";
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_GAME = "游戏";
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_PLAYER = "玩家";
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_PILE = "牌堆";
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_CARD = "卡牌";
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_BUFF = "增益";
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_EVENT = "事件";
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_EVENT_RECORD = "事件记录";
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_COLLECTION_OPERATION = "集合运算";
		/// <summary>
		/// 映射 is also the text of EDITOR_TYPE_NAME_PAIR under CONTEXT_EDITOR_TYPE, while the map
		/// type uses 映射集合. The category and the pair type share a word but are distinct entries.
		/// </summary>
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_MAP = "映射";
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_ACTION = "行动";
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_EFFECT = "效果";
		/// <summary>
		/// 卡牌快照 also labels EDITOR_PARAM_NAME_CARD_SNAPSHOT and EDITOR_TYPE_NAME_CARD_SNAPSHOT, so
		/// the same text exists three times under three contexts.
		/// </summary>
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_CARD_SNAPSHOT = "卡牌快照";
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_CARD_DEFINE = "卡牌定义";
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_EVENT_ENTRY_NODE = "事件入口";
		[TranslateMsg("编辑器/节点分类", CONTEXT_NODE_CATEGORY)]
		public const string EDITOR_NODE_CATEGORY_OTHER = "其他";
		#endregion

		#region 节点参数名称

		/// <summary>
		/// Context value for node parameter names. The five constants right after it are declared
		/// without an attribute and are ordinary compile-time constants. Their texts 玩家, 卡牌 and
		/// 增益定义 equal those of EDITOR_TYPE_NAME_PLAYER, EDITOR_TYPE_NAME_CARD and
		/// EDITOR_TYPE_NAME_BUFF_DEFINE.
		/// </summary>
		public const string CONTEXT_NODE_PARAM_NAME = "节点参数名称";
		public const string EDITOR_PARAM_NAME_PLAYER = "玩家";
        public const string EDITOR_PARAM_NAME_CARD = "卡牌";
        public const string EDITOR_PARAM_NAME_BUFF_DEFINE = "增益定义";
		public const string EDITOR_PARAM_NAME_TAG_LIST = "标签列表";
		/// <summary>
		/// 目标卡牌 names a single target card. EDITOR_PARAM_NAME_TARGETS, with 目标卡牌集合, names a
		/// collection of them.
		/// </summary>
		public const string EDITOR_PARAM_NAME_TARGET_CARD = "目标卡牌";
        /// <summary>
        /// From here to the end of the region, every parameter name passes CONTEXT_NODE_PARAM_NAME
        /// as its context argument.
        /// </summary>
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_BUFF = "增益";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_IS_BUFF_REMOVED = "增益是否移除";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_CARD_SNAPSHOT = "卡牌快照";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_DRAWN_CARD = "抽到的卡";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_OPPONENT_PLAYER = "对手玩家";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_MOVED_CARD = "移动的卡牌";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_PILE = "牌堆";
        /// <summary>
        /// 集合 is also the text of EDITOR_TYPE_NAME_ARRAY, so a parameter called 集合 and the
        /// collection data type show the same word.
        /// </summary>
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
        public const string EDITOR_PARAM_NAME_COLLECTION = "集合";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
        public const string EDITOR_PARAM_NAME_COUNT = "数量";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
        public const string EDITOR_PARAM_NAME_REPEAT_TIME = "重复次数";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
        public const string EDITOR_PARAM_NAME_CONDITION = "条件";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
        public const string EDITOR_PARAM_NAME_FILTERING_CARD = "被过滤的卡牌";
        /// <summary>
        /// 手牌 equals PILE_NAME_HAND's text; as a parameter name, it is a separate entry under its
        /// own context.
        /// </summary>
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
        public const string EDITOR_PARAM_NAME_HANDS = "手牌";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_SELECTED_CARD = "所选卡牌";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_EVENT = "事件";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_EVENT_RECORD = "事件记录";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_PROP_CHANGE_EVENT = "属性更改事件";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_SILENCE_EVENT = "封印事件";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_DRAW_EVENT = "抽牌事件";
		/// <summary>
		/// 爆牌事件 is 爆牌, the text of EDITOR_EVENT_NAME_BURN, followed by 事件.
		/// </summary>
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_BURN_EVENT = "爆牌事件";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_DAMAGE_EVENT = "伤害事件";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_HEAL_EVENT = "治疗事件";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_DEATH_EVENT = "死亡事件";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
        public const string EDITOR_PARAM_NAME_EVENT_TYPE = "事件类型";
		/// <summary>
		/// 伤害 and 基础伤害 are separate parameters. 伤害 alone is also EDITOR_EVENT_NAME_DAMAGE under
		/// CONTEXT_EVENT_NAME.
		/// </summary>
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_DAMAGE = "伤害";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_BASE_DAMAGE = "基础伤害";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_PROPERTY_NAME = "属性名称";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_KEY = "键";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_VALUE = "值";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_OPERATOR = "运算符";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_RESULT = "结果";
        /// <summary>
        /// The text is the single Latin letter A rather than Chinese; EDITOR_PARAM_NAME_B follows
        /// the same form with B.
        /// </summary>
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_A = "A";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_B = "B";
        /// <summary>
        /// 真值 is also the text of EDITOR_TYPE_NAME_BOOL under CONTEXT_EDITOR_TYPE.
        /// </summary>
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_BOOLEAN = "真值";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_ACTION = "动作";
		/// <summary>
		/// 否则动作 (otherwise-action) is the alternative to the 动作 text of EDITOR_PARAM_NAME_ACTION
		/// just above.
		/// </summary>
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_ELSE_ACTION = "否则动作";
		[TranslateMsg("编辑器-参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_TARGETS = "目标卡牌集合";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_CARD_REFERENCE = "卡牌引用";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_CARD_DEFINE = "卡牌定义";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_TAG = "标签";
        [TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_ELEMENT = "元素";
		/// <summary>
		/// Worded as a yes-or-no question, 是否置于牌库顶. 牌库 here is the same word as PILE_NAME_DECK.
		/// </summary>
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_IS_DECK_TOP = "是否置于牌库顶";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_KEYWORD = "关键词";
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_CARD_TYPE = "卡牌类型";
		/// <summary>
		/// 卡池引用 also names EDITOR_TYPE_NAME_CARD_POOL_REFERENCE under CONTEXT_EDITOR_TYPE.
		/// </summary>
		[TranslateMsg("编辑器/参数名称", CONTEXT_NODE_PARAM_NAME)]
		public const string EDITOR_PARAM_NAME_CARD_POOL_REFERENCE = "卡池引用";
		#endregion

		#region 节点文档名称

		/// <summary>
		/// Three context values for node documentation: summaries, examples and port summaries. As
		/// const strings, each can be passed as the second TranslateMsg argument, like the other
		/// CONTEXT_ constants.
		/// </summary>
		public const string CONTEXT_NODE_DOC_SUMMARY = "节点文档说明";
		public const string CONTEXT_NODE_DOC_EXAMPLE = "节点文档示例";
		public const string CONTEXT_NODE_DOC_PORT_SUMMARY = "节点端口说明";
		#endregion

		#region 节点名称
		#region 预定义节点
		/// <summary>
		/// From here on, node names pass only a description and no context argument, unlike the
		/// categories and parameter names above. The input and output nodes each have a description
		/// of their own.
		/// </summary>
		[TranslateMsg("编辑器中的节点图里输入节点的名字")]
		public const string EDITOR_NODE_NAME_INPUT = "输入节点";
		[TranslateMsg("编辑器中的节点图里输出节点的名字")]
		public const string EDITOR_NODE_NAME_OUTPUT = "输出节点";
		/// <summary>
		/// Fallback node name, in the same 未知… form as EDITOR_TYPE_NAME_UNKNOWN,
		/// EDITOR_EVENT_NAME_UNKNOWN and BUILD_UNKNOWN_CARD_NAME.
		/// </summary>
		[TranslateMsg("编辑器中未知的节点名称")]
		public const string EDITOR_NODE_NAME_UNKNOWN = "未知节点";
		#endregion

		#region 逻辑运算节点

		/// <summary>
		/// Every node name in this and the following regions, except
		/// EDITOR_NODE_NAME_CHECK_CARD_TYPE, uses the same description 编辑器中的节点名称. The description
		/// alone therefore does not identify a node; the text and constant name do.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_INTEGER_OPERATION = "整数运算";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_LOGIC_OPERATION = "逻辑运算";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_COMPARE = "比较";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_BRANCH_ACTION = "分支动作";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_FOR_ACTION = "重复动作";
		/// <summary>
		/// 固定整数, 固定字符串 and 固定真值 share the prefix 固定. 真值 again matches EDITOR_TYPE_NAME_BOOL.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_INTEGER_CONST = "固定整数";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_STRING_CONST = "固定字符串";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_BOOLEAN_CONST = "固定真值";

		#endregion

		#region 获取卡牌节点
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_THIS_CARD = "这张卡牌";
		#endregion
		#region 与玩家相关节点

		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_PILE = "获取牌堆";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_SPELL_DAMAGE = "获取法术伤害";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_TARGET = "获取目标";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_DRAW_TARGET_CARD = "抽目标卡牌";
		/// <summary>
		/// The two select-one names differ only by 卡牌 versus 卡牌定义. Their tails match the event
		/// texts 选择卡牌 and 选择卡牌定义 of EDITOR_EVENT_NAME_SELECT_CARD and
		/// EDITOR_EVENT_NAME_SELECT_CARD_DEFINE.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_SELECT_ONE_FROM_MANY_CARDS = "从一定数量的卡牌中选择一张";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_SELECT_ONE_FROM_MANY_DEFINES = "从一定数量的卡牌定义中选择一张";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_PLAYER_HAND_CARDS = "获取玩家的手牌";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_PLAYER_GRAVE_CARDS = "获取玩家的墓地卡牌";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_PLAYER_DECK_CARDS = "获取玩家牌库中的卡牌";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_SET_PLAYER_PROP = "设置玩家属性";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_PLAYER_PROP = "获取玩家属性";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_MASTER = "获取玩家英雄";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_PLAYER_OPPONENT = "获取玩家对手";
		/// <summary>
		/// 丢弃卡牌 is a different text from 弃牌, the event name EDITOR_EVENT_NAME_DISCARD.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_DISCARD = "丢弃卡牌";

		#endregion

		#region 与牌堆相关节点
		/// <summary>
		/// 过滤满足条件的卡牌 and 获取牌库中满足条件的卡牌 both contain 满足条件. EDITOR_NODE_NAME_WHERE, under collection
		/// operations, is a separate 筛选 entry.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_FILTER_CARDS_WITH_CONDITION = "过滤满足条件的卡牌";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_CARDS_IN_DECK_WITH_CONDITION = "获取牌库中满足条件的卡牌";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_CARDS_IN_PILE = "获取牌堆中的牌";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_CARDS_COUNT = "获取卡牌数量";
		/// <summary>
		/// Worded as a yes-or-no question with 是否, like the 是否 names in the card region below.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_IS_PLAYER_PILE_CHANGED = "玩家牌堆是否发生改变";

		#endregion
		#region 与卡牌相关节点

		/// <summary>
		/// Card node names pair up: 获取属性 with 设置属性, and 添加增益 with 移除增益. The last two share their
		/// texts with EDITOR_EVENT_NAME_ADD_BUFF and EDITOR_EVENT_NAME_REMOVE_BUFF, which pass
		/// CONTEXT_EVENT_NAME. Each text therefore exists once without context and once under the
		/// event context.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_OWNER = "获取卡牌拥有者";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_PROPERTY = "获取属性";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_SET_PROPERTY = "设置属性";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_COST = "获取花费";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_ATTACK = "获取攻击力";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_MAX_LIFE = "获取最大生命值";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_UNIQUE_PROPERTY_NAME = "获取唯一属性名";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_ADD_BUFF = "添加增益";
		/// <summary>
		/// 是否为法术牌, 是否为衍生牌 and 是否具有增益 are all worded as yes-or-no questions.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_IS_SPELL = "是否为法术牌";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_IS_TOKEN = "是否为衍生牌";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_REMOVE_BUFF = "移除增益";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_HAS_BUFF = "是否具有增益";

		#endregion
		#region 与增益相关节点
		/// <summary>
		/// 设置增益属性 and 该增益 are the buff counterparts of the card names; 该增益 (this buff) parallels
		/// EDITOR_NODE_NAME_THIS_CARD's 这张卡牌 but uses a different demonstrative.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_SET_BUFF_PROP = "设置增益属性";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_THIS_BUFF = "该增益";
		#endregion

		#region 类型判断

		/// <summary>
		/// Unlike its neighbours, the description is a slash path, 编辑器/卡牌/卡牌类型判断/节点名称, so this
		/// entry's description is unique even without a context argument.
		/// </summary>
		[TranslateMsg("编辑器/卡牌/卡牌类型判断/节点名称")]
		public const string EDITOR_NODE_NAME_CHECK_CARD_TYPE = "卡牌类型判断";
		#endregion

		#region 卡牌定义

		/// <summary>
		/// 获取卡牌定义 and 获取卡牌定义列表 differ only by 列表. 卡牌定义 alone is also the text of
		/// EDITOR_TYPE_NAME_CARD_DEFINE and EDITOR_PARAM_NAME_CARD_DEFINE.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_ALL_CARD_DEFINE = "获取所有卡牌定义";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_CARD_DEFINE = "获取卡牌定义";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_CARD_DEFINE_ARRAY = "获取卡牌定义列表";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_CARD_DEFINE_HAS_TAG = "卡牌定义是否具有标签";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_RANDOM_CARD_DEFINE = "获取随机卡牌定义";
		/// <summary>
		/// Three token-creating names share the prefix 创建衍生卡并 and end with the destination: 置入手牌
		/// here, then 洗入牌库 and 置入战场 in later regions. 战场 matches PILE_NAME_FIELD.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_CREATE_TOKEN_CARD_TO_HAND = "创建衍生卡并置入手牌";
		#endregion
		#region 行动节点
		/// <summary>
		/// The two long names differ only by 法术 before 伤害, which the constant names mark with
		/// SPELL.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_DEAL_SPECIFIC_DAMAGE_TO_SPECIFIC_NUMBER_OF_RANDOM_TARGET = "对固定数量的随机目标造成固定伤害";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_DEAL_SPECIFIC_SPELL_DAMAGE_TO_SPECIFIC_NUMBER_OF_RANDOM_TARGET = "对固定数量的随机目标造成固定法术伤害";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_HEAL_TARGETS = "治疗目标卡牌";
		/// <summary>
		/// 治疗目标卡牌 and 对目标卡牌造成固定治疗 differ in that the second fixes the amount, as SPECIFIC_AMOUNT in
		/// its constant name says.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_HEAL_SPECIFIC_AMOUNT_TO_TARGETS = "对目标卡牌造成固定治疗";
		#endregion
		#region 敌人筛选节点

		/// <summary>
		/// Character getters split by side: 所有 for all, 敌方 for enemy, 友方 for friendly. 仆从 and 角色
		/// are the same words as GAME_TARGET_TYPE_SERVANT and GAME_TARGET_TYPE_CHARACTER.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_ALL_SERVANTS = "获取所有仆从";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_ENEMY_SERVANTS = "获取敌方仆从";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_FRIEND_CHARACTERS = "获取友方角色";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_ENEMY_CHARACTERS = "获取敌方角色";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_ALL_CHARACTERS = "获取所有角色";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_RANDOM_CARD = "获取随机卡牌";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_CREATE_TOKEN_CARD_SHUFFLE_TO_DECK = "创建衍生卡并洗入牌库";
		#endregion
		#region 陷阱节点

		/// <summary>
		/// 禁锢 equals KEYWORD_NAME_SHACKLE and EDITOR_EVENT_NAME_SHACKLE. The keyword constant named
		/// FREEZE, KEYWORD_NAME_FREEZE, has the text 被禁锢 instead.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_FREEZE = "禁锢";
		/// <summary>
		/// 沉默 is a different text from 封印, which KEYWORD_NAME_SEAL and EDITOR_EVENT_NAME_SILENCE
		/// use.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_SILENCE = "沉默";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_CREATE_TOKEN_CARD_TO_FIELD = "创建衍生卡并置入战场";
		#endregion
		/// <summary>
		/// These three sit outside any nested region. #region only groups lines for the editor view
		/// and has no effect on the compiled constants.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_DEAL_SPECIFIC_SPELL_DAMAGE_TO_TARGETS = "对目标造成固定法术伤害";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_DEAL_SPECIFIC_SPELL_DAMAGE_TO_RANDOM_TARGETS = "造成固定法术伤害并分配给随机目标";
		/// <summary>
		/// 消灭 differs from 死亡/摧毀, the text of EDITOR_EVENT_NAME_DEATH.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_DESTROY = "消灭";

		#region 变量和运算节点

		/// <summary>
		/// 获取变量 and 设置变量 form a getter and setter pair, parallel to 获取属性 and 设置属性.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_VARIABLE = "获取变量";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_SET_VARIABLE = "设置变量";
		#endregion
		#region 集合操作

		/// <summary>
		/// 集合 in these names is the same word as EDITOR_TYPE_NAME_ARRAY's text. 集合相减 is the entry
		/// whose constant name uses EXCEPT.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_CREATE_ARRAY = "创建集合";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_ADD_ELEMENT_TO_ARRAY = "向集合添加元素";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_EXCEPT = "集合相减";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_GET_COUNT = "获取元素数量";
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_WHERE = "筛选";
		#endregion
		#region 效果快捷编辑相关节点
		/// <summary>
		/// 简单抽牌 uses 抽牌, while the draw event EDITOR_EVENT_NAME_DRAW uses 抽卡, a different word for
		/// drawing.
		/// </summary>
		[TranslateMsg("编辑器中的节点名称")]
		public const string EDITOR_NODE_NAME_SIMPLE_DRAW_CARD = "简单抽牌";
		#endregion
		#endregion

		#region 效果相关

		/// <summary>
		/// Context value for effect names. The default name 效果 also appears as
		/// EDITOR_TYPE_NAME_EFFECT under CONTEXT_EDITOR_TYPE, and each of the four effect type
		/// names ends in 效果.
		/// </summary>
		public const string CONTEXT_EFFECT_NAME = "效果名";
		/// <summary>
		/// 效果默认名称
		/// </summary>
		[TranslateMsg("效果默认名称", CONTEXT_EFFECT_NAME)]
		public const string EDITOR_EFFECT_NAME_DEFAULT = "效果";
		/// <summary>
		/// 编辑器中效果的主动效果名称
		/// </summary>
		[TranslateMsg("编辑器中效果类型名称", CONTEXT_EFFECT_NAME)]
		public const string EDITOR_EFFECT_NAME_ACTIVE_EFFECT = "主动效果";
		/// <summary>
		/// 编辑器中效果的被动效果名称
		/// </summary>
		[TranslateMsg("编辑器中效果类型名称", CONTEXT_EFFECT_NAME)]
		public const string EDITOR_EFFECT_NAME_PASSIVE_EFFECT = "被动效果";
		/// <summary>
		/// 编辑器中效果的事件效果名称
		/// </summary>
		[TranslateMsg("编辑器中效果类型名称", CONTEXT_EFFECT_NAME)]
		public const string EDITOR_EFFECT_NAME_EVENT_EFFECT = "事件效果";
		/// <summary>
		/// 编辑器中效果的光环效果名称
		/// </summary>
		[TranslateMsg("编辑器中效果类型名称", CONTEXT_EFFECT_NAME)]
		public const string EDITOR_EFFECT_NAME_AURA_EFFECT = "光环效果";

		/// <summary>
		/// Effect property names pass a description but no context, unlike the effect names above
		/// and the effect tags below.
		/// </summary>
		[TranslateMsg("编辑器中效果的属性名称")]
		public const string EDITOR_EFFECT_PROP_NAME_PILE_LIST = "生效区域";
		[TranslateMsg("编辑器中效果的属性名称")]
		public const string EDITOR_EFFECT_PROP_NAME_ON_ENABLE_ACTION = "生效动作";
		[TranslateMsg("编辑器中效果的属性名称")]
		public const string EDITOR_EFFECT_PROP_NAME_ON_DISABLE_ACTION = "失效动作";
		/// <summary>
		/// 作用区域 is distinct from 生效区域; the constant names map them to RANGE_LIST and PILE_LIST
		/// respectively.
		/// </summary>
		[TranslateMsg("编辑器中效果的属性名称")]
		public const string EDITOR_EFFECT_PROP_NAME_RANGE_LIST = "作用区域";
		[TranslateMsg("编辑器中效果的属性名称")]
		public const string EDITOR_EFFECT_PROP_NAME_AFFECT_CONDITION = "作用条件";

		/// <summary>
		/// Context value for effect tags. The three tag texts 宣言, 遗言 and 陷阱 equal
		/// KEYWORD_NAME_BATTLECRY, KEYWORD_NAME_DEATHRATTLE and KEYWORD_NAME_SECRET under
		/// CONTEXT_KEYWORD_NAME; 宣言 is also EDITOR_EVENT_NAME_COMEONSTAGE.
		/// </summary>
		public const string CONTEXT_EFFECT_TAG = "效果标签";
		[TranslateMsg("编辑器/效果标签", CONTEXT_EFFECT_TAG)]
        public const string EDITOR_EFFECT_TAG_NAME_PLAYED = "宣言";
		[TranslateMsg("编辑器/效果标签", CONTEXT_EFFECT_TAG)]
        public const string EDITOR_EFFECT_TAG_NAME_LASTWORDS = "遗言";
		[TranslateMsg("编辑器/效果标签", CONTEXT_EFFECT_TAG)]
        public const string EDITOR_EFFECT_TAG_NAME_TRAP = "陷阱";

		#endregion

		#region 事件名称

		/// <summary>
		/// Context value for event names. The group opens with two templates, each holding one {0}
		/// placeholder for an event name.
		/// </summary>
		public const string CONTEXT_EVENT_NAME = "事件名称";
		/// <summary>
		/// Formatted with 回合开始, this template gives 回合开始时; the AFTER template below gives 回合开始后 for
		/// the same input.
		/// </summary>
		[TranslateMsg("事件名称模板（{0}为事件名）", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_BEFORE_TEMPLATE = "{0}时";
		[TranslateMsg("事件名称模板（{0}为事件名）", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_AFTER_TEMPLATE = "{0}后";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_TURN_START = "回合开始";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_USE = "使用卡牌";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_ARMOR_CHANGE = "护甲改变";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_TURN_END = "回合结束";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_SILENCE = "封印";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_ATTACK = "攻击";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_DAMAGE = "伤害";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_HEAL = "治疗";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_DEATH = "死亡/摧毀";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_SECRETTRIGGER = "陷阱触发";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_MISSIONCOMPLETE = "任务完成";
		/// <summary>
		/// 宣言 matches KEYWORD_NAME_BATTLECRY and EDITOR_EFFECT_TAG_NAME_PLAYED. Only the context
		/// argument separates this event entry from the effect tag.
		/// </summary>
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_COMEONSTAGE = "宣言";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_INIT = "初始化";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_START = "对战开始";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_GAMEEND = "游戏结束";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_INITREPLACE = "初始手牌替换";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_SETMAXGEM = "设置最大灵力";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_BURN = "爆牌";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_REBORN = "复活";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_ENTERFIELD = "入场";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_REVEAL = "揭示";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_DRAW = "抽卡";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_FATIGUE = "疲劳";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_DISCARD = "弃牌";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_SETGEM = "设置灵力";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_SETDEFINE = "变形";
		/// <summary>
		/// 信仰对决 is also the text of KEYWORD_NAME_FAITHDUEL under CONTEXT_KEYWORD_NAME.
		/// </summary>
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_REVEALDUEL = "信仰对决";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_ELEMENT = "元素融合";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_EQUIP = "装备道具";
		/// <summary>
		/// Fallback event name. The any-event entry that follows uses the same description and
		/// context.
		/// </summary>
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_UNKNOWN = "未知事件";
		/// <summary>
		/// 任意事件项
		/// </summary>
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_ANY = "任意事件";

		#region 预定义事件项
		/// <summary>
		/// The predefined events keep the description 事件名称 and CONTEXT_EVENT_NAME, so they belong
		/// to the same context group as the events above even though a nested region separates
		/// them.
		/// </summary>
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_ADD_BUFF = "添加增益";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_REMOVE_BUFF = "移除增益";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_SHACKLE = "禁锢";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_MOVE_CARD = "卡牌移动";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_CARD_PROP_CHANGE = "卡牌属性变动";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_BUFF_PROP_CHANGE = "增益属性变动";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_CHANGE_CARD_VISIBILITY = "卡牌可见性变动";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_CHANGE_CARD_PROP_VISIBILITY = "卡牌属性可见性变动";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_CHANGE_BUFF_PROP_VISIBILITY = "增益属性可见性变动";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_REVEAL_CARD_DEFINE = "展示卡牌定义";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_SET_CARD_PROP = "修改卡牌属性";
		/// <summary>
		/// 蓄力 is also KEYWORD_NAME_CHARGED's text; 可蓄力 is the separate KEYWORD_NAME_CAN_BE_CHARGED.
		/// </summary>
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_BE_CHARGED = "蓄力";
        [TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_SET_EVENT_VAR = "设置事件变量";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_AUTOCAST = "自动施放";
		/// <summary>
		/// Every MASS_ event text starts with 群体 except EDITOR_EVENT_NAME_MASS_SPLIT_DAMAGE, whose
		/// text is 分配伤害.
		/// </summary>
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_MASS_ADD_BUFF = "群体添加增益";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_MASS_DAMAGE = "群体伤害";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_MASS_DISCARD = "群体弃牌";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_MASS_ENTER_FIELD = "群体入场";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_MASS_HEAL = "群体治疗";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_MASS_MOVE_CARD = "群体移动卡牌";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_MASS_MOVE_TO_HEAD = "群体移动至延迟区";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_MASS_RETURN_TO_HAND = "群体移回手牌";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_MASS_SEAL = "群体封印";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_MASS_SET_CARD_DEFINE = "群体变形";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_MASS_SHUFFLE_TO_DECK = "群体洗入牌库";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_MASS_SPLIT_DAMAGE = "分配伤害";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_SELECT_CARD = "选择卡牌";
		[TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_SELECT_CARD_DEFINE = "选择卡牌定义";
        /// <summary>
        /// 吸血 is also KEYWORD_NAME_DRAIN's text under CONTEXT_KEYWORD_NAME.
        /// </summary>
        [TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_LIFESTEAL = "吸血";
        [TranslateMsg("事件名称", CONTEXT_EVENT_NAME)]
		public const string EDITOR_EVENT_NAME_EFFECT_TRIGGER = "效果发动";
		#endregion
		#endregion

		#region 数据类型相关

		/// <summary>
		/// Context value passed by every data type name in this region. Several type names coincide
		/// with category labels: 玩家, 牌堆 and 卡牌 match EDITOR_NODE_CATEGORY_PLAYER,
		/// EDITOR_NODE_CATEGORY_PILE and EDITOR_NODE_CATEGORY_CARD.
		/// </summary>
		public const string CONTEXT_EDITOR_TYPE = "编辑器数据类型";
		/// <summary>
		/// 编辑器中未定义类型的名称
		/// </summary>
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_UNKNOWN = "未知类型";
		/// <summary>
		/// 编辑器中任意类型的名称
		/// </summary>
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_OBJECT = "任意类型";
		/// <summary>
		/// 映射 labels the PAIR type, while 映射集合 labels EDITOR_TYPE_NAME_MAP; the constant names
		/// follow that split.
		/// </summary>
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_PAIR = "映射";
		/// <summary>
		/// 整数 labels INT and 实数 labels FLOAT.
		/// </summary>
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_INT = "整数";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_FLOAT = "实数";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_BOOL = "真值";
		/// <summary>
		/// 字符 labels CHAR and 文本 labels STRING. 文本 is a different word from the 字符串 in
		/// EDITOR_NODE_NAME_STRING_CONST's 固定字符串.
		/// </summary>
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_CHAR = "字符";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_STRING = "文本";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_ARRAY = "集合";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_MAP = "映射集合";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_RULE = "规则";
		/// <summary>
		/// 游戏 labels the CARD_ENGINE type and is also EDITOR_NODE_CATEGORY_GAME's text.
		/// </summary>
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_CARD_ENGINE = "游戏";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_PLAYER = "玩家";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_PILE = "牌堆";
		/// <summary>
		/// 牌堆名集合 and 牌堆名范围 are distinct types. 牌堆名 alone is EDITOR_TYPE_NAME_PILE_NAME near the end
		/// of the region.
		/// </summary>
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_PILE_NAME_COLLECTION = "牌堆名集合";
		/// <summary>
		/// 编辑器中表达牌堆名范围的名称
		/// </summary>
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_PILE_NAME_RANGE = "牌堆名范围";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_CARD_DEFINE = "卡牌定义";
		/// <summary>
		/// The constant name omits DEFINE, while the text 卡牌定义引用 keeps 定义. The parameter
		/// EDITOR_PARAM_NAME_CARD_REFERENCE uses the shorter 卡牌引用.
		/// </summary>
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_CARD_REFERENCE = "卡牌定义引用";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_CARD_POOL_REFERENCE = "卡池引用";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_CARD = "卡牌";
        [TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_CARD_SNAPSHOT = "卡牌快照";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_CARD_TYPE = "卡牌类型";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_KEYWORD = "关键词";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_CARD_TAG = "卡牌标签";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_KEYWORD_COLLECTION = "关键词集合";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_CARD_TAG_COLLECTION = "卡牌标签集合";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_BUFF_DEFINE = "增益定义";
		/// <summary>
		/// 增益定义引用 follows the same pattern as 卡牌定义引用: definition name plus 引用.
		/// </summary>
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_BUFF_REFERENCE = "增益定义引用";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_BUFF = "增益";
        [TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_EFFECT = "效果";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_EFFECT_TAG_COLLECTION = "效果标签集合";
		/// <summary>
		/// EVENT_ARG is labelled 事件, the same text as NODE_TYPE_EVENT, EDITOR_NODE_CATEGORY_EVENT
		/// and EDITOR_PARAM_NAME_EVENT.
		/// </summary>
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_EVENT_ARG = "事件";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_EVENT_RECORD = "事件记录";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_PROP_MODIFIER = "属性修改器";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_TRIGGER_GRAPH = "触发器";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_TARGET_CHECKER = "目标检测器";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_ACTION_VALUE_REF = "动作值";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_ACTION_DEFINE = "动作定义";
		/// <summary>
		/// 动作 labels ACTION_NODE, while ACTION_VALUE_REF and ACTION_DEFINE use 动作值 and 动作定义.
		/// </summary>
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_ACTION_NODE = "动作";
		/// <summary>
		/// The three property-name types add （获取） or （设置） in full-width parentheses, which tells
		/// getter names from setter names that share the 卡牌属性名 stem.
		/// </summary>
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_CARD_PROP_GETTER_NAME = "卡牌属性名（获取）";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_CARD_PROP_SETTER_NAME = "卡牌属性名（设置）";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_CARD_DEFINE_PROP_GETTER_NAME = "卡牌定义属性名（获取）";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_EFFECT_TAG = "效果标签";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_EVENT_VAR_NAME = "事件变量名";
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_PILE_NAME = "牌堆名";
		/// <summary>
		/// 事件类型 is also EDITOR_PARAM_NAME_EVENT_TYPE's text under the parameter context.
		/// </summary>
		[TranslateMsg("编辑器/数据类型名", CONTEXT_EDITOR_TYPE)]
		public const string EDITOR_TYPE_NAME_EVENT_TYPE = "事件类型";

		#endregion
	}
}
