using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// 可序列化自定义动作。The ignored fields are the older (v0.3) layout, read only from old json
    /// files and converted by CardPoolConvertor.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableActionDefine
    {
        [Key(0)]
        public int id;
        [Key(1)]
        public NodeDefineType type;
        [Key(2)]
        public string category;
        [Key(3)]
        public string name;
        [Key(4)]
        public SerializablePortDefine[] inputDefines;
        [Key(5)]
        public SerializablePortDefine[] outputDefines;
        [Key(6)]
        public SerializableActionNodeGraph graph;

        [IgnoreMember, Obsolete]
        public List<SerializableValueDefine> inputList;
        [IgnoreMember, Obsolete]
        public List<SerializableValueDefine> constList;
        [IgnoreMember, Obsolete]
        public List<SerializableValueDefine> outputList;
        [IgnoreMember, Obsolete]
        public int rootActionId;
        [IgnoreMember, Obsolete]
        public List<SerializableActionNode> actionNodeList = new List<SerializableActionNode>();
        [IgnoreMember, Obsolete]
        public List<SerializableReturnValueRef> seriReturnList = new List<SerializableReturnValueRef>();

        public SerializableActionDefine()
        {
        }

        public SerializableActionDefine(GeneratedActionDefine define)
        {
            id = define.defineId;
            type = define.type;
            category = define.category;
            name = define.editorName;
            // The enter and exit ports come from the define's type, not from the saved lists.
            inputDefines = define.inputDefines.Where(p => p.GetPortType() == PortType.Value).Select(p => new SerializablePortDefine(p)).ToArray();
            outputDefines = define.outputDefines.Where(p => p.GetPortType() == PortType.Value).Select(p => new SerializablePortDefine(p)).ToArray();
            graph = new SerializableActionNodeGraph(define.graph);
        }

        /// <summary>
        /// The nodes are added to the new define's graph but neither defined nor connected: the
        /// caller defines them and then adds graph.GetConnections of the new graph.
        /// </summary>
        public GeneratedActionDefine toGeneratedActionDefine(TypeFinder typeFinder)
        {
            var actionGraph = new ActionGraph();
            if (graph != null)
                actionGraph.AddNodes(graph.GetNodes(actionGraph));
            return new GeneratedActionDefine(
                actionGraph,
                id,
                type,
                category,
                name,
                inputDefines?.Select(p => p.ToPortDefine(typeFinder)).ToArray() ?? new PortDefine[0],
                outputDefines?.Select(p => p.ToPortDefine(typeFinder)).ToArray() ?? new PortDefine[0]
            );
        }
    }
}
