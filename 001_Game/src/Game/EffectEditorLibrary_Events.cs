using MukioI18n;
using TouhouCardEngine;
using TouhouCardEngine.Builders;
using TouhouCardEngineEditor;

namespace Game
{
    public static partial class EffectEditorLibrary
    {
        #region 常量变量字段属性等

        #region 常量

        /// <summary>
        /// EventStorageRecordVariable节点事件参数名称
        /// </summary>
        public const string EVENT_VARIABLE_NODE_EVENT_PARAM_KEY = "eventArg";

        /// <summary>
        /// EventStorageRecordVariable节点变量名称参数名称
        /// </summary>
        public const string EVENT_VARIABLE_NODE_EVENT_NAME_PARAM_KEY = "varName";

        /// <summary>
        /// CastEventTypeNode类型参数名称
        /// </summary>
        public const string EVENT_CAST_EVENT_TYPE_NODE_TYPE_REF_PARAM_KEY = "eventReference";

        /// <summary>
        /// CastEventTypeNode转换事件节点参数名称
        /// </summary>
        public const string EVENT_CAST_EVENT_TYPE_NODE_CAST_EVENT_PARAM_KEY = "return";

        /// <summary>
        /// 编辑器/事件_事件集合_参数名称
        /// </summary>
        [TranslateMsg("编辑器/事件_事件集合_参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_EVENTS = "事件集合";

        /// <summary>
        /// 编辑器/事件_回合数_参数名称
        /// </summary>
        [TranslateMsg("编辑器/事件_回合数_参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_TURN_COUNT = "回合数";

        /// <summary>
        /// 编辑器/参数名称
        /// </summary>
        [TranslateMsg("编辑器/参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_VARIABLE_NAME = "变量名";

        /// <summary>
        /// 编辑器/事件_当前事件_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件_当前事件_节点名称")]
        public const string EDITOR_NODE_EVENT_THIS_EVENT = "当前事件";

        /// <summary>
        /// 编辑器/事件_阻止事件_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件_阻止事件_节点名称")]
        public const string EDITOR_NODE_EVENT_STOP_EVENT = "阻止事件";

        /// <summary>
        /// 编辑器/事件-节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件-节点名称")]
        public const string EDITOR_NODE_NAME_CAST_EVENT_TYPE = "转换事件类型";

        /// <summary>
        /// 编辑器/事件_更改攻击目标_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件_更改攻击目标_节点名称")]
        public const string EDITOR_NODE_EVENT_CHANGE_ATTACK_TARGET = "更改攻击目标";

        /// <summary>
        /// 编辑器/事件_更改使用目标_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件_更改使用目标_节点名称")]
        public const string EDITOR_NODE_EVENT_CHANGE_USE_TARGET = "更改使用目标";

        /// <summary>
        /// 编辑器/事件-节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件-节点名称")]
        public const string EDITOR_NODE_EVENT_DAMAGE_CHANGE_TARGET = "伤害/更改受伤卡牌";

        /// <summary>
        /// 编辑器/事件-节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件-节点名称")]
        public const string EDITOR_NODE_EVENT_DAMAGE_CHANGE_SOURCE = "伤害/更改伤害源";

        /// <summary>
        /// 编辑器/事件-节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件-节点名称")]
        public const string EDITOR_NODE_EVENT_DAMAGE_CHANGE_VALUE = "伤害/更改伤害值";

        /// <summary>
        /// 编辑器/事件-节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件-节点名称")]
        public const string EDITOR_NODE_EVENT_HEAL_CHANGE_VALUE = "治疗/更改治疗值";

        /// <summary>
        /// 编辑器/事件_前X回合开始_参数名称
        /// </summary>
        [TranslateMsg("编辑器/事件_前X回合开始_参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_TURN_COUNT_START_BEFORE = "前X回合开始";

        /// <summary>
        /// 编辑器/事件_前Y回合结束_参数名称
        /// </summary>
        [TranslateMsg("编辑器/事件_前Y回合结束_参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_TURN_COUNT_END_BEFORE = "前Y回合结束";

        /// <summary>
        /// 编辑器/事件_获取当前回合数_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件_获取当前回合数_节点名称")]
        public const string EDITOR_NODE_EVENT_GET_TURN_COUNT_OBSOLETE = "获取当前回合数（过时）";

        /// <summary>
        /// 编辑器/事件_获取当前回合数_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件_获取当前回合数_节点名称")]
        public const string EDITOR_NODE_EVENT_GET_TURN_COUNT = "获取当前回合数";

        /// <summary>
        /// 编辑器/事件_事件类型判断_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件_事件类型判断_节点名称")]
        public const string EDITOR_NODE_EVENT_CHECK_EVENT_TYPE = "事件类型判断";

        /// <summary>
        /// 编辑器/事件_获取本局游戏事件_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件_获取本局游戏事件_节点名称")]
        public const string EDITOR_NODE_EVENT_GET_EVENTS_THIS_GAME = "获取本局游戏事件";

        /// <summary>
        /// 编辑器/事件_获取本回合事件_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件_获取本回合事件_节点名称")]
        public const string EDITOR_NODE_EVENT_GET_EVENTS_THIS_TURN = "获取本回合事件";

        /// <summary>
        /// 编辑器/事件_获取前X-Y回合内的事件_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件_获取前X-Y回合内的事件_节点名称")]
        public const string EDITOR_NODE_EVENT_GET_EVENTS_IN_TURNS_BEFORE = "获取前X-Y回合内的事件";

        /// <summary>
        /// 编辑器/事件_获取卡牌在某事件前的快照_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件_获取卡牌在某事件前的快照_节点名称")]
        public const string EDITOR_NODE_EVENT_GET_CARD_SNAPSHOT_OF_CARD_BEFORE_EVENT = "获取卡牌在某事件前的快照";

        /// <summary>
        /// 编辑器/事件_获取卡牌在某事件后的快照_节点名称
        /// </summary>
        [TranslateMsg("编辑器/事件_获取卡牌在某事件后的快照_节点名称")]
        public const string EDITOR_NODE_EVENT_GET_CARD_SNAPSHOT_OF_CARD_AFTER_EVENT = "获取卡牌在某事件后的快照";

        /// <summary>
        /// 编辑器/节点名称
        /// </summary>
        [TranslateMsg("编辑器/节点名称")]
        public const string EDITOR_NODE_GET_EVENT_REPEAT_TIME = "获取事件重复次数";

        /// <summary>
        /// 编辑器/节点名称
        /// </summary>
        [TranslateMsg("编辑器/节点名称")]
        public const string EDITOR_NODE_SET_EVENT_REPEAT_TIME = "设置事件重复次数";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_GET_TURN_OF_EVENT = "获取事件发生的回合";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_GET_PARENT_OF_EVENT = "获取事件的父事件";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_GET_CHILDREN_OF_EVENT = "获取事件的子事件";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_GET_CHAIN_OF_EVENT = "获取事件发生的事件链";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_GET_CHILDREN_OF_EVENT_BEFORE = "获取事件发生时引发的事件";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        private const string EDITOR_NODE_NAME_GET_CHILDREN_OF_EVENT_AFTER = "获取事件发生后引发的事件";

        /// <summary>
        /// 编辑器/参数名称
        /// </summary>
        [TranslateMsg("编辑器/参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_PARENT_EVENT = "父事件";

        /// <summary>
        /// 编辑器/参数名称
        /// </summary>
        [TranslateMsg("编辑器/参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_CHILDREN_EVENTS = "子事件";

        /// <summary>
        /// 编辑器/参数名称
        /// </summary>
        [TranslateMsg("编辑器/参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_EVENT_CHAIN = "事件链";

        #endregion

        #endregion
    }
}
