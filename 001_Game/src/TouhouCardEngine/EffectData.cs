using System.Collections.Generic;
using UnityEngine;

namespace TouhouCardEngine
{
    /// <summary>
    /// 旧版的效果数据：一串脚本。
    /// </summary>
    public class EffectData
    {
        public List<EffectScriptData> scriptList { get; set; } = new List<EffectScriptData>();
    }
    /// <summary>
    /// 旧版效果中的一条脚本：动作名与参数。
    /// </summary>
    public class EffectScriptData
    {
        public string key { get; set; }
        public List<GraphArgument> args { get; set; } = new List<GraphArgument>();
    }
    /// <summary>
    /// 旧版动作定义中的一条任务：动作名与参数。
    /// </summary>
    public class TaskScriptData
    {
        public string actionKey { get; set; }
        public List<GraphArgument> args { get; set; } = new List<GraphArgument>();
    }
    /// <summary>
    /// 旧版脚本的一个参数：类型名与值。
    /// </summary>
    public class GraphArgument
    {
        public string type { get; set; }
        public object value { get; set; }
    }
    /// <summary>
    /// 旧版动画元素可用的一个动画片段。
    /// </summary>
    public class AnimClipGraph
    {
        public AnimationClip animationClip { get; set; }
        public string animationClipName { get; set; }
    }
}
