/*
 * Holds the XML-serializable documentation for one action and keeps it in step with an
 * ActionDefine. Update copies the id, names, obsolete message and category from the define, then
 * rebuilds the port comments through ActionParameterComment.GetArray. Summaries already written
 * are kept wherever a port still matches by name.
 */
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using TouhouCardEngine;
using UnityEngine;

namespace Game {
	[SerializeField]
	public class ActionComment {
		[XmlIgnoreAttribute]
		public string summaryString = "";
		[XmlElementAttribute]
		public XmlCDataSection summary { get { return new XmlDocument().CreateCDataSection(summaryString); } set { summaryString = value.Value; } }

		[XmlIgnoreAttribute]
		public string exampleString = "";
		[XmlElementAttribute]
		public XmlCDataSection example { get { return new XmlDocument().CreateCDataSection(exampleString); } set { exampleString = value.Value; } }

		public int defineId;

		[XmlArrayAttribute]
		public string[] obsoleteNames;

		public string editorName;

		public string obsoleteMsg;

		public string category;

		public ActionParameterComment[] inputs;
		public ActionParameterComment[] outputs;
		public ActionParameterComment[] consts;

		public ActionComment() {
		}

		public ActionComment(ActionDefine act) {
			Update(act);
		}

		public void Update(ActionDefine act) {
			defineId = act.defineId;
			editorName = act.editorName;
			// The current editor name is removed from the obsolete names, so an action is never
			// listed as obsolete under its own name.
			obsoleteNames = act.obsoleteNames.Where(n => n != editorName).ToArray();
			obsoleteMsg = act.obsoleteMsg;
			// Legacy consts are folded into the input pool, so their summaries can still be
			// matched to input ports.
			var origInputs = consts == null ? this.inputs : this.inputs.Concat(consts).ToArray();
			inputs = ActionParameterComment.GetArray(origInputs, act.inputDefines.ToArray());
			outputs = ActionParameterComment.GetArray(outputs, act.outputDefines.ToArray());
			// Clearing consts means later updates and saves carry those comments only under
			// inputs.
			consts = null;
			category = act.category;
		}
	}
}
