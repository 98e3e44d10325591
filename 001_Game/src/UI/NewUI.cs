/*
 * Root canvas object of the UI. It binds its own Canvas, the Main page group on the child named
 * Main, and the Text on the child named Version. Each is found again by path when its cached
 * reference is null.
 */
using System;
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
	// New UI
	public class NewUI : UIObject {
		//// Awake
		[SerializeField]
		private Canvas m_as_Canvas;
		[SerializeField]
		private Main _Main;
		[SerializeField]
		private Text _VersionText;
		protected override void Awake() {
			base.Awake();
			autoBind();
		}
		public void autoBind() {
			m_as_Canvas = this.GetComponent<Canvas>();
			// Stores a reference only; Main binds its own pages in its Awake.
			_Main = this.transform.Find("Main").GetComponent<Main>();
			_VersionText = this.transform.Find("Version").GetComponent<Text>();
		}
		// Setter/Getter
		public Canvas asCanvas {
			get {
				if(m_as_Canvas == null)
					m_as_Canvas = this.GetComponent<Canvas>();
				return m_as_Canvas;
			}
		}
		public Main Main {
			get {
				if(_Main == null)
					_Main = this.transform.Find("Main").GetComponent<Main>();
				return _Main;
			}
		}
		public Text VersionText {
			get {
				if(_VersionText == null)
					_VersionText = this.transform.Find("Version").GetComponent<Text>();
				return _VersionText;
			}
		}
	}
}
