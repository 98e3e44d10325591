/*
 * Exposes a list whose items are DeckListItem components. It finds the template item at the
 * DeckListItem child and a VerticalLayoutGroup through a path constant. The fields are filled
 * either by autoInit or lazily by the getters, and getDefaultItem supplies the item to the UIList
 * base.
 */
using BJSYGameCore.UI;

namespace UI
{
    public class FileList : UIList<DeckListItem>
    {
        public DeckListItem _deckListItem;
         public const string PATH_DECKLISTITEM = "DeckListItem";
        public UnityEngine.UI.VerticalLayoutGroup _asVerticalLayoutGroup;
         public const string PATH_ASVERTICALLAYOUTGROUP = "";
        public void autoInit()
        {
            _deckListItem = transform.Find(PATH_DECKLISTITEM).GetComponent<DeckListItem>();
            _asVerticalLayoutGroup = transform.Find(PATH_ASVERTICALLAYOUTGROUP).GetComponent<UnityEngine.UI.VerticalLayoutGroup>();
        }

        /// <summary>
        /// Unlike deckListItem, this does a fresh Find on every call instead of reading or filling
        /// the cached _deckListItem.
        /// </summary>
        protected override DeckListItem getDefaultItem()
        {
            return transform.Find(PATH_DECKLISTITEM).GetComponent<DeckListItem>();
        }
        
        public DeckListItem deckListItem {
            get
            {
                if (_deckListItem == null)
                {
                    _deckListItem = transform.Find(PATH_DECKLISTITEM).GetComponent<DeckListItem>();
                }
                return _deckListItem;
            }
        }
        
        public UnityEngine.UI.VerticalLayoutGroup asVerticalLayoutGroup {
            get
            {
                if (_asVerticalLayoutGroup == null)
                {
                    _asVerticalLayoutGroup = transform.Find(PATH_ASVERTICALLAYOUTGROUP).GetComponent<UnityEngine.UI.VerticalLayoutGroup>();
                }
                return _asVerticalLayoutGroup;
            }
        }
    }
}
