/*
 * Holds undoable edits for the action node graph and a few small data types for node snapping and
 * saved graph info. Each operation stores node ids, port names and values rather than node
 * objects. On undo or redo it looks the nodes up again through graph.findNodeById and then calls
 * back into the owning ActionNodeGraphCtrl. ConnectOperation and DisconnectOperation mirror each
 * other: the undo of one does the redo of the other. Any step that writes into a params slot first
 * grows that params input until the recorded slot exists.
 */
using BJSYGameCore.UI;
using Game;
using System;
using TouhouCardEngine;
using TouhouCardEngine.Attributes;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Utils;
using TouhouHeartstone;
using UberLogger;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

namespace Controllers
{
	partial class ActionNodeGraphCtrl : GameObjectCtrl<MainSceneCtrl>, IUICtrl
	{
		partial class ConnectOperation : GraphOperation
		{
			/// <summary>
			/// A ValueInput destination records its paramIndex, and any other port records -1. Undo
			/// and redo read -1 as a plain named input. For example, connecting to the third slot
			/// of a params input stores 2.
			/// </summary>
			public ConnectOperation(ActionNodeGraphCtrl graphCtrl, IPort srcPort, IPort destPort)
				: this(graphCtrl, srcPort.node, srcPort.name, destPort.node, destPort.name, destPort is ValueInput valueInput ? valueInput.paramIndex : -1)
			{
			}

			public override void undo()
			{
				var srcNode = _graphCtrl.graph.findNodeById(_srcNodeId);
				var destNode = _graphCtrl.graph.findNodeById(_destNodeId);

				var srcPort = srcNode.getOutputPort(_srcName);
				// Undo fetches the params slot directly without growing the port, because the
				// connection being removed sits on a slot that redo made sure exists.
				var destPort = _destParamIndex >= 0 ? destNode.getParamInputPort(_destName, _destParamIndex) : destNode.getInputPort(_destName);

				_graphCtrl.disconnectPorts(srcPort, destPort);
			}

			public override void redo()
			{
				var srcNode = _graphCtrl.graph.findNodeById(_srcNodeId);
				var destNode = _graphCtrl.graph.findNodeById(_destNodeId);

				var srcPort = srcNode.getOutputPort(_srcName);
				IPort destPort;
				if (_destParamIndex < 0) destPort = destNode.getInputPort(_destName);
				else
				{
					// The params input may have fewer slots than the recorded index needs. With 1
					// slot and index 2, the loop extends at i=1 and at i=2, leaving 3 slots, so
					// getParamInputPort(_, 2) finds a port.
					for (int i = destNode.getParamInputPorts(_destName).Length; i <= _destParamIndex; i++)
					{
						destNode.extendParamsPort(_destName);
					}
					destPort = destNode.getParamInputPort(_destName, _destParamIndex);
					// The port is refreshed, the event variable names are checked and the node UI
					// is updated before connectPorts runs, so the new slot exists in the UI when
					// the connection is drawn.
					_graphCtrl.updateInputParamsPort(destPort);

					// 自动检测相关事件参数节点 设置事件参数值
					_graphCtrl.checkEventVariableNodeItemVarNames(destNode);

					// 扩展端口后 立即更新节点端口ui
					_graphCtrl.updateUINodeItemInputPorts(destNode);
				}

				_graphCtrl.connectPorts(srcPort, destPort);
			}
		}

		/// <summary>
		/// Undo reconnects the stored ports and redo removes the connection again, mirroring
		/// ConnectOperation.
		/// </summary>
		class DisconnectOperation : GraphOperation
		{
			int _srcNodeId;
			string _srcName;
			int _destNodeId;
			string _destName;
			int _destParamIndex;

			public DisconnectOperation(ActionNodeGraphCtrl graphCtrl, Node srcNode, string srcName, Node destNode, string destName, int destParamIndex) : base(graphCtrl)
			{
				this._srcNodeId = srcNode.id;
				this._srcName = srcName;
				this._destNodeId = destNode.id;
				this._destName = destName;
				this._destParamIndex = destParamIndex;
			}

			public override void undo()
			{
				var srcNode = _graphCtrl.graph.findNodeById(_srcNodeId);
				var destNode = _graphCtrl.graph.findNodeById(_destNodeId);

				var srcPort = srcNode.getOutputPort(_srcName);
				IPort destPort;
				if(_destParamIndex < 0) destPort = destNode.getInputPort(_destName);
				else
				{
					// This grows the params input the same way ConnectOperation.redo does, so undo
					// can reconnect to a slot index that has since gone.
					for (int i = destNode.getParamInputPorts(_destName).Length; i <= _destParamIndex; i++)
					{
						destNode.extendParamsPort(_destName);
					}
					destPort = destNode.getParamInputPort(_destName, _destParamIndex);
					_graphCtrl.updateInputParamsPort(destPort);

					// 自动检测相关事件参数节点 设置事件参数值
					_graphCtrl.checkEventVariableNodeItemVarNames(destNode);

					// 扩展端口后 立即更新节点端口ui
					_graphCtrl.updateUINodeItemInputPorts(destNode);
				}

				_graphCtrl.connectPorts(srcPort, destPort);
			}

			public override void redo()
			{
				var srcNode = _graphCtrl.graph.findNodeById(_srcNodeId);
				var destNode = _graphCtrl.graph.findNodeById(_destNodeId);

				var srcPort = srcNode.getOutputPort(_srcName);
				var destPort = _destParamIndex >= 0 ? destNode.getParamInputPort(_destName, _destParamIndex) : destNode.getInputPort(_destName);

				_graphCtrl.disconnectPorts(srcPort, destPort);
			}
		}

		class ChangeNodeDefaultValueOperation : GraphOperation
		{
			int _nodeId;
			string _inputName;
			int _paramIndex;
			System.Object _beforeValue;
			System.Object _afterValue;

			/// <summary>
			/// Records an input's default value before and after one edit, with paramIndex picking
			/// the slot of a params input.
			/// </summary>
			public ChangeNodeDefaultValueOperation(ActionNodeGraphCtrl graphCtrl, Node node , string inputName, int paramIndex, object beforeValue, object afterValue) : base(graphCtrl)
			{
				this._nodeId = node.id;
				this._inputName = inputName;
				this._paramIndex = paramIndex;
				// Both values pass through ListValueHelper.cloneValue when recorded, and setValue
				// passes them through it again before handing them to the node.
				this._beforeValue = recordValue(beforeValue);
				this._afterValue = recordValue(afterValue);
			}

			private object recordValue(object originValue)
			{
				return ListValueHelper.cloneValue(originValue);
			}

			void setValue(object value)
			{
				var node = _graphCtrl.graph.findNodeById(_nodeId);

				value = ListValueHelper.cloneValue(value);

				// A null value removes the default instead of storing null, so undoing to a state
				// with no default clears the input.
				if (value == null) node.removeInputDefaultValue(_inputName, _paramIndex);
				else node.setInputDefaultValue(_inputName, _paramIndex, value);

				// 将参数插入的<->cast转换成event节点 或者undo时从event转换
				_graphCtrl.checkCastEventTypeNodeOutputs(node);

				// 检测到了节点类型改变
				_graphCtrl.updateUINodeItemInputPorts(node);
			}

			public override void undo()
			{
				setValue(_beforeValue);
			}

			public override void redo()
			{
				setValue(_afterValue);
			}
		}

		/// <summary>
		/// Only the id and two positions are kept. Undo and redo both go through moveNode with one
		/// of them.
		/// </summary>
		class MoveNodeOperation : GraphOperation
		{
			int _nodeID;
			Vector2 _posBefore;
			Vector2 _posAfter;

			public MoveNodeOperation(ActionNodeGraphCtrl graphCtrl, int nodeID , Vector2 posBefore, Vector2 posAfter) : base(graphCtrl)
			{
				this._nodeID = nodeID;
				this._posBefore = posBefore;
				this._posAfter = posAfter;
			}

			public override void undo()
			{
				_graphCtrl.moveNode(_nodeID, _posBefore);
			}

			public override void redo()
			{
				_graphCtrl.moveNode(_nodeID, _posAfter);
			}
		}
	}

	class NodeSnapTarget
	{
		public NodeSnapNode target;
		public NodeSnapConnection connection;
		public bool connectToRight;
		public Vector2 position;

		public NodeSnapTarget(NodeSnapNode target, NodeSnapConnection connection, bool connectToRight)
		{
			this.target = target;
			this.connection = connection;
			this.connectToRight = connectToRight;
		}

		public NodeSnapNode[] children => target.children;
		/// <summary>
		/// Counts 1 only when both indices are set. For example, targetIndex 0 with sourceIndex -1
		/// gives 0.
		/// </summary>
		public int connectionCount => connection.targetIndex >= 0 && connection.sourceIndex >= 0 ? 1 : 0;
		/// <summary>
		/// Adds up the lengths of the grandchildren arrays, and a child whose children is null adds
		/// 0. Two children with 2 and null give 2.
		/// </summary>
		public int childConnectionCount => children.Sum(c => c.children?.Length ?? 0);

		public NodeSnapConnection getConnection()
		{
			return connection;
		}

		public bool isControl()
		{
			return getConnection().isControl;
		}

		public bool needTypeConversion()
		{
			return getConnection().needConversion;
		}
	}
	struct NodeSnapConnection
	{
		public int targetIndex;
		public int sourceIndex;
		/// <summary>
		/// toOutput, isControl and needConversion are plain flags. NodeSnapTarget exposes the last
		/// two through isControl() and needTypeConversion().
		/// </summary>
		public bool toOutput;
		public bool isControl;
		public bool needConversion;

		public NodeSnapConnection(int targetIndex, int sourceIndex, bool toOutput, bool isControl, bool needConversion)
		{
			this.targetIndex = targetIndex;
			this.sourceIndex = sourceIndex;
			this.toOutput = toOutput;
			this.isControl = isControl;
			this.needConversion = needConversion;
		}
	}

	public class ActionNodeGraphInfo
	{
		public int cardId;
		public int buffId;
		public int effectIndex;
		public int actionDefineId;
	}

	[Obsolete]
	public class SerializableFreeNode
	{
		public int _id;
		public string defineName;
		public SerializableFreeNode[] branches;
		public SerializableFreeNodeRef[] inputs;
		public System.Object[] consts;
		public bool[] regVar;
	}

	[Obsolete]
	public class SerializableFreeNodeRef
	{
		public SerializableFreeNode action;
		public int index;
		public int actionNodeId;
		public string eventVarName;
		public int argIndex;
	}

	/// <summary>
	/// Serializable pair of coordinates for a node's position in the graph.
	/// </summary>
	[System.Serializable]
	public class ActionNodeGraphNodeInfo
	{
		public float posX;

		public float posY;

		public ActionNodeGraphNodeInfo(float posX, float posY)
		{
			this.posX = posX;
			this.posY = posY;
		}
	}
}
