/*
 * Holds one node of an action graph: two port lists, default values for unconnected inputs keyed
 * by port name and param index, and a string-keyed property bag. Subclasses implement Define and
 * call definePorts from it to rebuild the port lists. Rebuilding reuses the old port objects where
 * it can, because the graph finds connections by port reference. A params input is spread over
 * several ValueInput ports that share a name and differ by paramIndex, and extendParamsPort adds
 * one more. clone gives a copy bound to another graph, with its own ports and collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine.Interfaces;

namespace TouhouCardEngine
{
    /// <summary>
    /// 动作图中的节点：位置、端口、输入默认值和属性。端口由Define()按节点的定义建立。
    /// </summary>
    public abstract class Node
    {
        protected Node()
        {
        }
        protected Node(int id)
        {
            this.id = id;
        }

        #region 定义
        /// <summary>
        /// Rebuilds the ports from the node's define.
        /// </summary>
        public abstract void Define();
        #endregion

        #region 端口
        public IPort getInputPort(string name)
        {
            // For a params input all ports share the name, so this returns the first of them in
            // list order.
            return inputList.FirstOrDefault(p => p.name == name);
        }
        public T getInputPort<T>(string name) where T : IPort
        {
            // OfType filters by port class before the name match, so a port of another class with
            // this name is skipped.
            return inputList.OfType<T>().FirstOrDefault(p => p.name == name);
        }
        public IPort getOutputPort(string name)
        {
            return outputList.FirstOrDefault(p => p.name == name);
        }
        public T getOutputPort<T>(string name) where T : IPort
        {
            return outputList.OfType<T>().FirstOrDefault(p => p.name == name);
        }
        public IPort getInputPortAt(int index)
        {
            // ElementAtOrDefault gives null for an index outside the list instead of throwing.
            return inputList.ElementAtOrDefault(index);
        }
        public IPort getOutputPortAt(int index)
        {
            return outputList.ElementAtOrDefault(index);
        }
        public T[] getInputPorts<T>() where T : IPort
        {
            return inputList.OfType<T>().ToArray();
        }
        public T[] getOutputPorts<T>() where T : IPort
        {
            return outputList.OfType<T>().ToArray();
        }
        public ValueInput[] getParamInputPorts(string name)
        {
            // The paramIndex >= 0 test leaves out a non-params port that happens to share the
            // name.
            return inputList.OfType<ValueInput>().Where(p => p.name == name && p.paramIndex >= 0).ToArray();
        }
        public ValueInput getParamInputPort(string name, int paramIndex)
        {
            return inputList.OfType<ValueInput>().FirstOrDefault(p => p.name == name && p.paramIndex == paramIndex);
        }
        /// <summary>
        /// Adds one more port to the params input called name, after its last port, and returns it.
        /// Null when the node has no params port of that name.
        /// </summary>
        public ValueInput extendParamsPort(string name)
        {
            var ports = getParamInputPorts(name);
            var last = ports.LastOrDefault();
            if (last == null)
                return null;
            // Taking the count as the index gives the next number when the indices run 0..n-1; for
            // example, ports 0, 1 and 2 yield a new port with index 3.
            var port = new ValueInput(this, last.define, ports.Length);
            // Inserting right after the last params port keeps the params ports together, ahead of
            // any ports defined after them.
            inputList.Insert(inputList.IndexOf(last) + 1, port);
            return port;
        }
        /// <summary>
        /// Builds the node's ports from the port defines, in their order: control defines give
        /// control ports, the others value ports, and a params input as many ports as paramsCount
        /// says (by default as many as it had or has default values for, at least one). A port the
        /// node already has under the same name, kind and param index is kept, so the graph's
        /// connections to it stay.
        /// </summary>
        protected void definePorts(IEnumerable<PortDefine> inputs, IEnumerable<PortDefine> outputs, Func<PortDefine, int> paramsCount = null)
        {
            // The old list is kept aside so that findPort can hand back existing port objects, and
            // with them their connections.
            var oldInputs = inputList;
            inputList = new List<IPort>();
            foreach (var define in inputs ?? Enumerable.Empty<PortDefine>())
            {
                if (define == null)
                    continue;
                if (define.GetPortType() == PortType.Control)
                {
                    // Control and plain value inputs are matched with param index -1.
                    inputList.Add(findPort(oldInputs, define, -1) ?? new ControlInput(this, define));
                }
                else if (define.isParams)
                {
                    // A paramsCount callback overrides the count outright, so a callback that
                    // returns 0 gives no ports. Otherwise: two old ports plus a default value at
                    // paramIndex 3 gives max(1, max(2, 4)) = 4. With neither, DefaultIfEmpty gives
                    // 0, so one port.
                    int count = paramsCount?.Invoke(define) ?? Math.Max(1, Math.Max(
                        oldInputs.OfType<ValueInput>().Count(p => p.name == define.name && p.paramIndex >= 0),
                        _inputDefaultValues.Where(v => v.name == define.name).Select(v => v.paramIndex + 1).DefaultIfEmpty().Max()));
                    for (int i = 0; i < count; i++)
                        inputList.Add(findPort(oldInputs, define, i) ?? new ValueInput(this, define, i));
                }
                else
                {
                    inputList.Add(findPort(oldInputs, define, -1) ?? new ValueInput(this, define));
                }
            }
            // Outputs are never expanded for params; each define gives exactly one port.
            var oldOutputs = outputList;
            outputList = new List<IPort>();
            foreach (var define in outputs ?? Enumerable.Empty<PortDefine>())
            {
                if (define == null)
                    continue;
                outputList.Add(findPort(oldOutputs, define, -1) ??
                    (define.GetPortType() == PortType.Control ? new ControlOutput(this, define) : new ValueOutput(this, define)));
            }
        }
        private static IPort findPort(List<IPort> ports, PortDefine define, int paramIndex)
        {
            // A port that is not a ValueInput counts as param index -1, so it only matches a
            // non-params define. When several ports match, the first one wins.
            var port = ports.FirstOrDefault(p => p.name == define.name && p.GetPortType() == define.GetPortType() &&
                ((p as ValueInput)?.paramIndex ?? -1) == paramIndex);
            switch (port)
            {
                case ValueInput valueInput:
                    // The reused port takes the new define, so a changed type or display name
                    // shows up while the object, and with it its connections, stays the same.
                    valueInput.define = define;
                    break;
                case ValueOutput valueOutput:
                    valueOutput.define = define;
                    break;
                case ControlInput controlInput:
                    controlInput.define = define;
                    break;
                case ControlOutput controlOutput:
                    controlOutput.define = define;
                    break;
            }
            return port;
        }
        public IEnumerable<IPort> inputPorts => inputList;
        public IEnumerable<IPort> outputPorts => outputList;
        /// <summary>
        /// definePorts replaces these lists rather than clearing them, so a list taken from here
        /// earlier no longer reflects the node after a redefine.
        /// </summary>
        protected List<IPort> inputList = new List<IPort>();
        protected List<IPort> outputList = new List<IPort>();
        #endregion

        #region 输入默认值
        public object getInputDefaultValue(string name, int paramIndex = -1)
        {
            // Returns null both when nothing is stored and when null itself is stored;
            // hasInputDefaultValue tells the two apart.
            return findInputDefaultValue(name, paramIndex)?.value;
        }
        public T getInputDefaultValue<T>(string name, int paramIndex = -1)
        {
            // The pattern match does not convert: a stored boxed int asked for as long gives 0,
            // and a stored null gives default(T).
            return getInputDefaultValue(name, paramIndex) is T t ? t : default;
        }
        public bool hasInputDefaultValue(string name, int paramIndex = -1)
        {
            return findInputDefaultValue(name, paramIndex) != null;
        }
        public void setInputDefaultValue(string name, object value)
        {
            setInputDefaultValue(name, -1, value);
        }
        public void setInputDefaultValue(string name, int paramIndex, object value)
        {
            // Updating an existing entry in place means this method never adds a second entry for
            // the same name and index pair.
            var defaultValue = findInputDefaultValue(name, paramIndex);
            if (defaultValue != null)
                defaultValue.value = value;
            else
                _inputDefaultValues.Add(new InputDefaultValue(name, paramIndex, value));
        }
        /// <summary>
        /// Returns how many default values were removed.
        /// </summary>
        public int removeInputDefaultValue(string name, int paramIndex)
        {
            return _inputDefaultValues.RemoveAll(v => v.name == name && v.paramIndex == paramIndex);
        }
        private InputDefaultValue findInputDefaultValue(string name, int paramIndex)
        {
            return _inputDefaultValues.FirstOrDefault(v => v.name == name && v.paramIndex == paramIndex);
        }
        public IEnumerable<InputDefaultValue> inputDefaultValues => _inputDefaultValues;
        private List<InputDefaultValue> _inputDefaultValues = new List<InputDefaultValue>();
        #endregion

        #region 属性
        public T getProp<T>(string name)
        {
            // A missing key and a value of another type both give default(T).
            return _props.TryGetValue(name, out var value) && value is T t ? t : default;
        }
        public void setProp(string name, object value)
        {
            // Overwrites any earlier value under the name; a null name throws, as it does for any
            // Dictionary key.
            _props[name] = value;
        }
        public string[] getPropNames()
        {
            // The array is a snapshot, so later setProp calls do not change it.
            return _props.Keys.ToArray();
        }
        private Dictionary<string, object> _props = new Dictionary<string, object>();
        #endregion

        /// <summary>
        /// A copy in the graph: the same define and data, its own ports, default values and
        /// properties.
        /// </summary>
        internal virtual Node clone(ActionGraph graph)
        {
            // MemberwiseClone copies the id, the position and any subclass fields shallowly. The
            // lines after it replace the shared collections.
            var copy = (Node)MemberwiseClone();
            // The copy looks up its connections in the new graph; connections themselves are not
            // copied here.
            copy.graph = graph;
            copy.inputList = inputList.Select(p => copyPort(copy, p)).ToList();
            copy.outputList = outputList.Select(p => copyPort(copy, p)).ToList();
            // The entries are new objects, so changing one default on the copy leaves the source
            // alone, but the values they hold are shared references.
            copy._inputDefaultValues = _inputDefaultValues.Select(v => new InputDefaultValue(v.name, v.paramIndex, v.value)).ToList();
            // The dictionary is new, but the property values in it are shared with the source.
            copy._props = new Dictionary<string, object>(_props);
            return copy;
        }
        private static IPort copyPort(Node node, IPort port) => port switch
        {
            ValueInput p => new ValueInput(node, p.define, p.paramIndex),
            ValueOutput p => new ValueOutput(node, p.define),
            ControlInput p => new ControlInput(node, p.define),
            _ => new ControlOutput(node, port.define),
        };
        public override string ToString() => $"{GetType().Name}({id})";
        /// <summary>
        /// Port ToString and InvalidNodeConnection identify nodes by this id.
        /// </summary>
        public int id { get; set; }
        public float posX { get; set; }
        public float posY { get; set; }
        /// <summary>
        /// Ports reach their connections through this; with no graph they report none.
        /// </summary>
        public ActionGraph graph { get; set; }
    }
}
