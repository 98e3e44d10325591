/*
 * Describes one action port for the comment file: its type name, name, display name, params and
 * array flags, plus a summary kept across refreshes. GetArray rebuilds a port list in the order of
 * the current defines, and Update refreshes each entry's metadata from its PortDefine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using TouhouCardEngine;

namespace Game {
	[Serializable]
	public class ActionParameterComment {
		[XmlIgnoreAttribute]
		public string summaryString = "";
		[XmlElementAttribute]
		public XmlCDataSection summary { get { return new XmlDocument().CreateCDataSection(summaryString); } set { summaryString = value.Value; } }

		public string type;
		public string name;
		public string displayName;
		public bool isParams;
		public bool isArray;

		public ActionParameterComment() {
		}

		public ActionParameterComment(PortDefine valueDefine) {
			Update(valueDefine);
		}

		public void Update(PortDefine val) {
			// Arrays record their element type and set isArray, so an int[] port gives type
			// "Int32" and isArray true.
			var portType = val.type.IsArray ? val.type.GetElementType() : val.type;
			type = getTypeName(portType);
			name = val.name;
			displayName = val.getDisplayName();
			isParams = val.isParams;
			isArray = val.type.IsArray;
		}

		public static ActionParameterComment[] GetArray(ActionParameterComment[] orig, PortDefine[] defines) {
			var list = new List<ActionParameterComment>();
			for (int i = 0; i < defines.Length; i++) {
				var val = defines[i];
				// Ports named enter and exit never get a comment entry.
				if (val.name == "enter" || val.name == "exit")
					continue;
				if (orig == null) {
					list.Add(new ActionParameterComment(val));
				} else {
					bool added = false;
					foreach (var input in orig) {
						// The first existing comment whose name equals the port's name or display
						// name is reused, so its summary survives.
						if (input.name == defines[i].name || input.name == defines[i].getDisplayName()) {
							input.Update(val);
							list.Add(input);
							added = true;
							break;
						}
					}
					// A port with no match gets a new comment with an empty summary, and old
					// comments that match no define are dropped.
					if (!added) {
						list.Add(new ActionParameterComment(val));
					}
				}
			}
			return list.ToArray();
		}

		private static string getTypeName(Type portType) {
			string res = null;
			if (portType.IsGenericType) {
				var genType = portType.GetGenericTypeDefinition();
				var argTypes = portType.GenericTypeArguments;

				var name = genType.Name;
				var index = name.IndexOf('`');
				// The arity suffix is cut at the backtick and the arguments are named recursively,
				// so List<int> gives "List`1", which becomes "List<Int32>".
				res = name.Substring(0, index) + "<" + string.Join(",", argTypes.Select(a => getTypeName(a))) + ">";
			} else {
				res = portType.Name;
			}
			return res;
		}
	}
}
