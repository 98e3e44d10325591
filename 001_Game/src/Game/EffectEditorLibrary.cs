namespace Game
{
    using UnityEngine;

    using TouhouCardEngine;
    using TouhouCardEngineEditor;

    using MukioI18n;

    public static partial class EffectEditorLibrary
    {
        #region 常量变量字段属性等

        #region 常量

        /// <summary>
        /// 中断循环作用域内置变量名
        /// </summary>
        public const string SCOPE_VARIABLE_LOOP_STATE = "BUILTIN_VARIABLE_LOOP_STATE";

        /// <summary>
        /// 正常循环的标志
        /// </summary>
        public const int SCOPE_LOOP_STATE_LOOPING = 1;

        /// <summary>
        /// 中断循环的标志
        /// </summary>
        public const int SCOPE_LOOP_STATE_BROKEN = 2;

        /// <summary>
        /// 继续循环操作的标志
        /// </summary>
        public const int SCOPE_STATE_CONTINUED = 3;

        /// <summary>
        /// 动作图编辑器中动作节点名称之X到Y之间的随机数
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之X到Y之间的随机数")]
        public const string EDITOR_NODE_NAME_GET_RANDOM_INT = "X到Y之间的随机整数";

        /// <summary>
        /// 动作图编辑器中动作节点名称之重复动作直到动作
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之重复动作直到动作")]
        private const string EDITOR_NODE_NAME_DO_UNTIL_ACTION = "重复动作直到";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_NAME_IS_NOT_EXISTS = "是否不存在";

        /// <summary>
        /// 动作图编辑器中动作节点参数名称之最多重复次数参数
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点参数名称之最多重复次数参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_MAX_REPEAT_TIME = "最多重复次数";

        /// <summary>
        /// 动作图编辑器中动作节点参数名称之结束条件参数
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点参数名称之结束条件参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_STOP_CONDITION = "结束条件";

        /// <summary>
        /// 节点参数-是否不存在/输出值
        /// </summary>
        [TranslateMsg("节点参数-是否不存在/输出值", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_NOT_EXISTS = "不存在";

        /// <summary>
        /// 编辑器-节点分类名
        /// </summary>
        [TranslateMsg("编辑器-节点分类名")]
        public const string EDITOR_CATEGORY_NAME_OTHER = "其他";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_GET_INT_X = "整数X";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_GET_INT_Y = "整数Y";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_TRUE_VALUE = "成立值";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_ELSE_VALUE = "否则值";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_SET_TEMP_VARIABLE = "设置临时变量";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_GET_TEMP_VARIABLE = "获取临时变量";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_BREAK = "停止重复动作";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_CONTINUE = "跳过重复动作";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_CHOOSE_IF = "根据条件选择值";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_MAKE_PLAYERS_WIN = "使玩家获胜";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        private const string EDITOR_NODE_MAKE_PLAYERS_LOSE = "使玩家失败";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        private const string EDITOR_NODE_MAKE_PLAYERS_DRAW = "使玩家平局";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        private const string EDITOR_NODE_CREATE_PILE = "创建牌堆";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        private const string EDITOR_NODE_REMOVE_PILE = "删除牌堆";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        private const string EDITOR_NODE_MOVE_CARD_FROM_PILE_TO_PILE = "从牌堆将卡牌移动到目标牌堆";


        /// <summary>
        /// 节点参数-创建牌堆/容量
        /// </summary>
        [TranslateMsg("节点参数-创建牌堆/容量", "节点参数名称")]
        private const string EDITOR_PARAM_CAPACITY = "容量";

        /// <summary>
        /// 节点参数-删除牌堆/成功删除
        /// </summary>
        [TranslateMsg("节点参数-删除牌堆/成功删除", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_PILE_REMOVED = "成功删除";

        /// <summary>
        /// 节点参数-删除牌堆/从牌堆将卡牌移动到目标牌堆
        /// </summary>
        [TranslateMsg("节点参数-删除牌堆/从牌堆将卡牌移动到目标牌堆", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_TO_PILE = "目标牌堆";

        /// <summary>
        /// 节点参数-删除牌堆/从牌堆将卡牌移动到目标牌堆
        /// </summary>
        [TranslateMsg("节点参数-删除牌堆/从牌堆将卡牌移动到目标牌堆", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_FROM_PILE = "源牌堆";

        /// <summary>
        /// 节点参数-删除牌堆/成功移动
        /// </summary>
        [TranslateMsg("节点参数-删除牌堆/成功移动", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_CARD_MOVED = "成功移动";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_GAME_END_EVENT = "游戏结束事件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_MOVE_CARD_EVENT = "卡牌移动事件";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_GET_CURRENT_PLAYER = "获取当前回合的玩家";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_GET_PLAYER_OF_TURN = "获取某个回合的玩家";

        /// <summary>
        /// 动作图编辑器中动作节点名称之增加固定数量护甲
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之增加固定数量护甲")]
        public const string EDITOR_NODE_ADD_AMOUNT_OF_ARMOR = "增加固定数量护甲";

        /// <summary>
        /// 动作图编辑器中动作节点名称之增加护甲
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之增加护甲")]
        public const string EDITOR_NODE_ADD_ARMOR = "增加护甲";

        /// <summary>
        /// 动作图编辑器中动作节点名称之失去护甲
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之失去护甲")]
        public const string EDITOR_NODE_LOSE_ARMOR = "失去护甲";


        /// <summary>
        /// 动作图编辑器中动作节点名称之获取卡牌法术伤害
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之获取卡牌法术伤害")]
        public const string EDITOR_NODE_NAME_GET_CARD_SPELL_DAMAGE = "获取卡牌法术伤害";

        /// <summary>
        /// 动作图编辑器中动作节点名称之获取玩家延迟区
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之获取玩家延迟区")]
        public const string EDITOR_NODE_NAME_GET_HEAD = "获取玩家延迟区";

        /// <summary>
        /// 动作图编辑器中动作节点名称之获取玩家技能
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之获取玩家技能")]
        public const string EDITOR_NODE_NAME_GET_SKILL = "获取玩家技能";

        /// <summary>
        /// 动作图编辑器中动作节点名称之复原技能
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之复原技能")]
        public const string EDITOR_NODE_RESET_SKILL = "复原技能";

        /// <summary>
        /// 动作图编辑器中动作节点名称之获取玩家道具
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之获取玩家道具")]
        public const string EDITOR_NODE_NAME_GET_ITEM = "获取玩家道具";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_PLAYER_HAS_ITEM = "玩家是否装备道具";

        /// <summary>
        /// 动作图编辑器中动作节点名称之摧毁道具
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之摧毁道具")]
        public const string EDITOR_NODE_DESTROY_ITEM = "摧毁道具";

        /// <summary>
        /// 动作图编辑器中动作节点名称之获取玩家暂存区
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之获取玩家暂存区")]
        public const string EDITOR_NODE_NAME_GET_WARP = "获取玩家暂存区";

        /// <summary>
        /// 动作图编辑器中动作节点名称之获取当前灵力值
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之获取当前灵力值")]
        public const string EDITOR_NODE_NAME_GET_GEM = "获取当前灵力值";

        /// <summary>
        /// 动作图编辑器中动作节点名称之获取灵力上限
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之获取灵力上限")]
        public const string EDITOR_NODE_NAME_GET_MAX_GEM = "获取灵力上限";

        /// <summary>
        /// 动作图编辑器中动作节点名称之设置当前灵力值
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之设置当前灵力值")]
        public const string EDITOR_NODE_ADD_AMOUNT_OF_GEM = "设置当前灵力值";

        /// <summary>
        /// 动作图编辑器中动作节点名称之增加当前灵力值
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之增加当前灵力值")]
        public const string EDITOR_NODE_ADD_GEM = "增加当前灵力值";

        /// <summary>
        /// 动作图编辑器中动作节点名称之设置灵力上限
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之设置灵力上限")]
        public const string EDITOR_NODE_SET_MAX_GEM = "设置灵力上限";

        /// <summary>
        /// 动作图编辑器中动作节点名称之增加灵力上限
        /// </summary>
        [TranslateMsg("动作图编辑器中动作节点名称之增加灵力上限")]
        public const string EDITOR_NODE_ADD_MAX_GEM = "增加灵力上限";

        /// <summary>
        /// 编辑器/卡牌-节点名称
        /// </summary>
        [TranslateMsg("编辑器/卡牌-节点名称")]
        public const string EDITOR_NODE_FAITHDUEL = "信仰对决";

        /// <summary>
        /// 编辑器/卡牌-节点名称
        /// </summary>
        [TranslateMsg("编辑器/卡牌-节点名称")]
        public const string EDITOR_NODE_NAME_GET_PILE_OBSOLETE = "获取牌堆（过时）";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_GET_PLAYER_TURN_COUNT = "获取玩家的当前回合数";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_IS_OFFENSIVE_PLAYER = "玩家是否是先手";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_GET_ALL_PLAYERS = "获取所有玩家";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_GET_FATIGUE = "获取疲劳层数";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_SET_FATIGUE = "设置疲劳层数";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_ADD_FATIGUE = "增加疲劳层数";

        /// <summary>
        /// 节点名称
        /// </summary>
        [TranslateMsg("节点名称")]
        public const string EDITOR_NODE_TAKE_FATIGUE_DAMAGE = "受到疲劳伤害";


        /// <summary>
        /// 节点参数 TargetName
        /// </summary>
        [TranslateMsg("节点参数 TargetName", "节点参数名称")]
        public const string EDITOR_PARAM_TARGET_NAME = "目标名";



        /// <summary>
        /// 节点参数-获取法术伤害/输入
        /// </summary>
        [TranslateMsg("节点参数-获取法术伤害/输入", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_SPELL_CARD = "法术牌";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_SET_GEM_EVENT = "设置灵力值事件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_SET_MAX_GEM_EVENT = "设置最大灵力值事件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_FAITH_DUEL_EVENT = "信仰对决事件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_FATIGUE_EVENT = "疲劳事件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_FATIGUE_COUNT = "疲劳层数";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_FAITHDUEL_WIN = "是否胜利";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_FAITHDUEL_FILTER = "筛选条件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_FAITHDUEL_FILTER_CARD = "筛选卡牌";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_FAITHDUEL_SELF_CARD = "己方卡牌";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_FAITHDUEL_OPPONENT_CARD = "对方卡牌";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_CHECK_CARD_PILE_OBSOLETE = "卡牌所在牌堆判断（过时）";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_CHECK_CARD_PILE = "卡牌所在牌堆判断";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_GET_PILE_NAME = "获取牌堆名";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_GET_OWNER_OF_PILE = "获取牌堆所属玩家";

        /// <summary>
        /// 编辑器-参数名称 PileName
        /// </summary>
        [TranslateMsg("编辑器-参数名称 PileName", "节点参数名称")]
        private const string EDITOR_PARAM_PILE_NAME = "牌堆名";

        /// <summary>
        /// 编辑器-参数名称 IsChanged
        /// </summary>
        [TranslateMsg("编辑器-参数名称 IsChanged", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_IS_CHANGED = "是否已改变";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_GET_BUFF_PROP = "获取增益属性";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_GET_DEFINE_OF_BUFF = "获取单个增益的定义";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_GET_ALL_BUFFS_ON_CARD = "获取卡牌上的所有增益";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_SET_BUFF_PROP_VISIBILITY = "设置增益属性可见性";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_IS_BUFF_PROP_VISIBLE_TO = "增益属性是否可见";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_REMOVE_BUFF_EVENT = "移除增益事件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_ENTER_FIELD_EVENT = "入场事件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_MASS_ADD_BUFF_EVENT = "群体添加增益事件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_MASS_ENTER_FIELD_EVENT = "群体入场事件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_MASS_RETURN_HAND_EVENT = "群体进入手牌事件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_MASS_SHUFFLE_TO_DECK_EVENT = "群体洗入牌库事件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_MASS_MOVE_TO_HEAD_EVENT = "群体置入延迟区事件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_MASS_MOVE_CARD_EVENT = "群体移动卡牌事件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_VISIBLE = "可见";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_BUFF_PROP_CHANGED_EVENT = "增益属性更改事件";

        /// <summary>
        /// 节点参数
        /// </summary>
        [TranslateMsg("节点参数", "节点参数名称")]
        private const string EDITOR_PARAM_NAME_BUFF_PROP_VISIBILITY_CHANGED_EVENT = "增益属性可见性更改事件";


        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_CARD_MOVE_TO_DECK = "卡牌洗入牌库";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_CARD_MOVE_TO_HAND = "卡牌移回手牌";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_CARD_MOVE_TO_FIELD = "卡牌置入战场";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_CARD_MOVE_TO_ITEM = "卡牌装备到道具栏";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_CARD_MOVE_TO_HEAD = "卡牌置入延迟区";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_CARD_MOVE_TO_GRAVE = "卡牌置入墓地";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_CARD_MOVE_TO_WARP = "卡牌移动到暂存区";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_EQUIP_EVENT = "装备事件";

        #endregion

        #endregion
    }
}
