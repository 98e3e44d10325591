/*
 * Page group whose only page is the LANPanel child, bound on Awake and found again by name when
 * null. Its parent getter reaches Main two transform levels up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using BJSYGameCore;
using BJSYGameCore.UI;
using RectTransform = UnityEngine.RectTransform;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using MukioI18n;

namespace UI
{
	// Networking Page Group
	public class NetworkingPageGroup :UIPageGroup {
		private Main _parent;
		//// Awake
		[SerializeField]
		private LANPanel _LANPanel;
		protected override void Awake() {
			base.Awake();
			autoBind();
		}
		public void autoBind() {
			_LANPanel = this.transform.Find("LANPanel").GetComponent<LANPanel>();
		}
		// Setter/Getter
		public Main parent {
			get {
				return this.transform.parent.parent.GetComponent<Main>();
			}
		}
		public LANPanel LANPanel {
			get {
				if(_LANPanel == null)
					_LANPanel = this.transform.Find("LANPanel").GetComponent<LANPanel>();
				return _LANPanel;
			}
		}
		// Public Function
		public override UIObject[] getPages() {
			// The returned array is the group's whole page set, here just LANPanel.
			return new UIObject[] {LANPanel};
		}
	}
}
