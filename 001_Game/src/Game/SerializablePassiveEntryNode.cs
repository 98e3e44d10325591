/*
 * Rebuilds a PassiveEntryNode for an action graph from its stored form. The node-taking
 * constructor fills the stored form through the base class, and ToActionNode copies id and
 * position back, gathers default input values, passes them to InitNode, then adjusts condition and
 * pile data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine;
using MessagePack;

namespace Game
{
    [Serializable]
    [MessagePackObject]
    public class SerializablePassiveEntryNode : SerializableNode
    {
        [IgnoreMember]
        [Obsolete]
        public Dictionary<string, object> consts;
        [IgnoreMember]
        [Obsolete]
        public string[] tags;
        [IgnoreMember]
        [Obsolete]
        public string[] piles;

        public SerializablePassiveEntryNode() { }
        public SerializablePassiveEntryNode(PassiveEntryNode eventEntryNode) : base(eventEntryNode) { }


        public PassiveEntryNode ToActionNode(ActionGraph graph)
        {
            var obj = new PassiveEntryNode()
            {
                id = id,
                posX = posX,
                posY = posY,
            };
            // Uses inputDefaultValues when present. Otherwise each entry of the obsolete consts
            // map becomes a default value with index -1. If both are null, null is passed to
            // InitNode.
            var defValues = inputDefaultValues?.Select(dv => dv.deserialize()) ?? consts?.Select(c => new InputDefaultValue(c.Key, -1, c.Value));
            InitNode(obj, graph, defValues);
            //默认有个condition开关，不然编辑器不好弄开关
            if (!obj.hasInputDefaultValue("condition"))
                obj.setInputDefaultValue("condition", true);

            var ranges = obj.getPiles();
            if (ranges is List<string> l)
                obj.setPiles(l.ToArray());

            //消灭旧版参数
            if (tags != null) obj.setTags(tags);
            // The obsolete tags and piles fields, when set, are applied last, so they override any
            // tags or piles restored above.
            if (piles != null) obj.setPiles(piles);
            return obj;
        }

        public override Node ToNode(ActionGraph graph) => ToActionNode(graph); 
    }
}
