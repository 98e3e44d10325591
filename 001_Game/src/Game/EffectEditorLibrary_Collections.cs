using MukioI18n;
using TouhouCardEngine;
using TouhouCardEngine.Builders;

namespace Game
{
    public static partial class EffectEditorLibrary
    {
        #region 常量变量字段属性等

        #region 常量

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_CONTAINS = "包含";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_ORDER_BY = "排序";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_GET_ELEMENT_BY_INDEX = "获取第X个元素";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_GET_RANDOM_ELEMENT = "获取集合中的随机元素";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_REVERSE_COLLECTION = "反转集合";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_DISTINCT_COLLECTION = "集合去重";

        /// <summary>
        /// 编辑器_动作节点_遍历
        /// </summary>
        [TranslateMsg("编辑器_动作节点_遍历")]
        public const string EDITOR_NODE_NAME_FOREACH = "遍历";

        /// <summary>
        /// 编辑器_参数名称_降序
        /// </summary>
        [TranslateMsg("编辑器_参数名称_降序", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_DESCENDING = "降序";

        /// <summary>
        /// 编辑器_参数名称_排序依据
        /// </summary>
        [TranslateMsg("编辑器_参数名称_排序依据", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_ORDER_KEY = "排序依据";

        /// <summary>
        /// 编辑器-包含节点-参数名称
        /// </summary>
        [TranslateMsg("编辑器-包含节点-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_CONTAINS_ELEMENT = "是否包含元素";

        /// <summary>
        /// 动作图编辑器中参数节点名称之匹配的集合
        /// </summary>
        [TranslateMsg("动作图编辑器中参数节点名称之匹配的集合", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_ARRAY_MATCHED = "匹配的集合";

        /// <summary>
        /// 动作图编辑器中参数节点名称之集合
        /// </summary>
        [TranslateMsg("动作图编辑器中参数节点名称之集合", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_ARRAY_MISMATCHED = "不匹配的集合";

        /// <summary>
        /// 编辑器_参数名称_元素位置
        /// </summary>
        [TranslateMsg("编辑器_参数名称_元素位置", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_INDEX = "元素位置";

        /// <summary>
        /// 编辑器-集合相减-参数名称
        /// </summary>
        [TranslateMsg("编辑器-集合相减-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_EXCEPTED_COLLECTION = "减去的集合";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_SUM = "求和";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_MIN = "获取最小值";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_MAX = "获取最大值";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_AVERAGE = "获取平均值";

        /// <summary>
        /// 编辑器-求和-参数名称
        /// </summary>
        [TranslateMsg("编辑器-求和-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_SUM = "和";

        /// <summary>
        /// 编辑器-求和-参数名称
        /// </summary>
        [TranslateMsg("编辑器-求和-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_VALUE_TO_BE_SUMMED = "参与求和的值";

        /// <summary>
        /// 编辑器-获取最小值-参数名称
        /// </summary>
        [TranslateMsg("编辑器-获取最小值-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_MIN_VALUE = "最小值";

        /// <summary>
        /// 编辑器-获取最大值-参数名称
        /// </summary>
        [TranslateMsg("编辑器-获取最大值-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_MAX_VALUE = "最大值";

        /// <summary>
        /// 编辑器-获取最大值-参数名称
        /// </summary>
        [TranslateMsg("编辑器-获取最大值-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_AVERAGE = "平均值";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_CONCAT = "集合相加";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_UNION = "获取并集";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_INTERSECT = "获取交集";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_IS_SUBSET = "是否是某集合的子集";

        /// <summary>
        /// 编辑器-集合相加-参数名称
        /// </summary>
        [TranslateMsg("编辑器-集合相加-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_CONCATING_COLLECTION = "相加的集合";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_COLLECTION_A = "集合A";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_COLLECTION_B = "集合B";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_SUBSET = "子集";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_IS_SUBSET = "是否是子集";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_ALL = "是否所有元素都满足条件";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_ANY = "是否有任意元素满足条件";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_FIRST = "获取第一个元素";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_LAST = "获取最后一个元素";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_TAKE = "获取集合内前X个元素";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_SKIP = "获取集合内前X个元素之外的元素";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_TAKE_WHILE = "获取集合内元素直到条件不成立";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_SKIP_WHILE = "条件不成立后获取剩余元素";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_RANDOM_TAKE = "获取集合内的随机X个元素";


        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_COUNT_X = "数量X";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_SELECT = "获取集合内所有元素的某项属性";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_RANDOMIZE = "打乱集合内元素顺序";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_CONTENT_EQUALS = "集合内容是否相同";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_GET_INDEX_OF_ELEMENT = "获取元素在集合中的位置";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_MERGE = "合并多个集合";

        /// <summary>
        /// 编辑器-节点名称
        /// </summary>
        [TranslateMsg("编辑器-节点名称")]
        public const string EDITOR_NODE_NAME_CAST_COLLECTION_TYPE = "转换集合类型";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_SELECTOR = "选择的属性";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_IGNORE_ORDER = "忽略顺序";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_MANY_COLLECTIONS = "多个集合";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_MERGED_COLLECTION = "合并的集合";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_SPECIFIC_TYPE_COLLECTION = "特定类型的集合";

        /// <summary>
        /// 编辑器-参数名称
        /// </summary>
        [TranslateMsg("编辑器-参数名称", "节点参数名称")]
        public const string EDITOR_PARAM_NAME_TYPE = "类型";

        #endregion

        #endregion
    }
}
