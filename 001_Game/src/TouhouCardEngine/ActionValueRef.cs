/*
 * A value reference in the old data format. Which of the three constructors was used decides its
 * meaning, and the fields that meaning does not use keep their defaults.
 */
using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// 旧版数据中对一个值的引用：某个动作节点的第index个输出，或者事件变量，或者图的第argIndex个参数。
    /// </summary>
    [Serializable]
    public class ActionValueRef
    {
        public ActionValueRef()
        {
        }
        public ActionValueRef(ActionNode action, int index)
        {
            this.action = action;
            // The node id is stored beside the node itself. A null action records id 0.
            actionNodeId = action?.id ?? 0;
            this.index = index;
        }
        public ActionValueRef(string eventVarName)
        {
            this.eventVarName = eventVarName;
        }
        public ActionValueRef(int argIndex)
        {
            this.argIndex = argIndex;
        }
        public ActionNode action { get; set; }
        public int actionNodeId { get; set; }
        public int index { get; set; }
        public string eventVarName { get; set; }
        public int argIndex { get; set; }
    }
}
