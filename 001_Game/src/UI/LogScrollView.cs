/*
 * Binds the log panel's scroll parts: its own Image and ScrollRect, the viewport Mask, and the
 * LogList inside the viewport. Each getter returns the cached reference, or looks it up again by a
 * fixed child path when it is null.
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
	// Log Scroll View
	public class LogScrollView : UIObject {
		//// Awake
		[SerializeField]
		private Image m_as_Image;
		[SerializeField]
		private ScrollRect m_as_ScrollRect;
		[SerializeField]
		private Mask _ViewportMask;
		[SerializeField]
		private LogList _LogList;
		[SerializeField]
		private LogInfoHorizantal _LogInfoHorizantal;
		protected override void Awake() {
			base.Awake();
			autoBind();
		}
		/// <summary>
		/// Binds four references; LogInfoHorizantal comes from the inspector or from its getter's
		/// lookup.
		/// </summary>
		public void autoBind() {
			m_as_Image = this.GetComponent<Image>();
			m_as_ScrollRect = this.GetComponent<ScrollRect>();
			_ViewportMask = this.transform.Find("Viewport").GetComponent<Mask>();
			_LogList = this.transform.Find("Viewport").@Find("LogList").GetComponent<LogList>();
		}
		// Setter/Getter
		public Image asImage {
			get {
				if(m_as_Image == null)
					m_as_Image = this.GetComponent<Image>();
				return m_as_Image;
			}
		}
		/// <summary>
		/// GetComponent on this object itself; it returns null rather than throwing when no
		/// ScrollRect is attached.
		/// </summary>
		public ScrollRect asScrollRect {
			get {
				if(m_as_ScrollRect == null)
					m_as_ScrollRect = this.GetComponent<ScrollRect>();
				return m_as_ScrollRect;
			}
		}
		public Mask ViewportMask {
			get {
				if(_ViewportMask == null)
					_ViewportMask = this.transform.Find("Viewport").GetComponent<Mask>();
				return _ViewportMask;
			}
		}
		public LogList LogList {
			get {
				if(_LogList == null)
					_LogList = this.transform.Find("Viewport").@Find("LogList").GetComponent<LogList>();
				return _LogList;
			}
		}
		public LogInfoHorizantal LogInfoHorizantal {
			get {
				if(_LogInfoHorizantal == null)
					_LogInfoHorizantal = this.transform.Find("LogInfoHorizantal").GetComponent<LogInfoHorizantal>();
				return _LogInfoHorizantal;
			}
		}
	}
}
