using System;
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// 旧版（v0.3）卡池文件中的效果，只从旧的json文件读出，由CardPoolConvertor转换。
    /// typeName names the kind of effect; the action lists hold the nodes of each part.
    /// </summary>
    [Serializable]
    [Obsolete]
    public class SerializableGeneratedEffect
    {
        public string typeName;
        public string name;
        public Dictionary<string, object> propDict = new Dictionary<string, object>();
        public List<string> pileList = new List<string>();
        public List<string> tagList = new List<string>();
        public List<SerializableTrigger> triggerList = new List<SerializableTrigger>();
        public int onEnableRootActionNodeId;
        public List<SerializableActionNode> onEnableActionList = new List<SerializableActionNode>();
        public int onDisableRootActionNodeId;
        public List<SerializableActionNode> onDisalbeActionList = new List<SerializableActionNode>();
    }
}
