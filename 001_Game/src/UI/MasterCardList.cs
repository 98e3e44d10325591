/*
 * A grid list of DeckListItem entries. The child named DeckListItem serves as the list's default
 * item and is deactivated on Awake, and the grid layout is bound from this object.
 */
using System.Collections.Generic;
using BJSYGameCore.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	// Master Card List
	public class MasterCardList : UIList<DeckListItem> {
		private Main _parent;
		[SerializeField]
		private GridLayoutGroup m_as_GridLayoutGroup;
		protected override void Awake() {
			base.Awake();
			autoBind();
			// Depends on autoBind having run first, since defaultItem is assigned there.
			defaultItem.gameObject.SetActive(false);
		}
		public void autoBind() {
			m_as_GridLayoutGroup = this.GetComponent<GridLayoutGroup>();
			defaultItem = this.transform.Find("DeckListItem").GetComponent<DeckListItem>();
		}
		// Setter/Getter
		public Main parent { 
			get {
				return this.transform.parent.parent.parent.parent.parent.parent.parent.GetComponent<Main>();
			}
		}
		public GridLayoutGroup asGridLayoutGroup {
			get {
				if(m_as_GridLayoutGroup == null)
					m_as_GridLayoutGroup = this.GetComponent<GridLayoutGroup>();
				return m_as_GridLayoutGroup;
			}
		}
		protected override DeckListItem getDefaultItem()
		{
			return this.transform.Find("DeckListItem").GetComponent<DeckListItem>();
		}
	}
}
