namespace BJSYGameCore.UI
{
    /// <summary>
    /// A set of pages of which one is shown at a time.
    /// </summary>
    public abstract class UIPageGroup : UIObject
    {
        public abstract UIObject[] getPages();

        /// <summary>
        /// Shows page and hides the other pages of getPages that are showing. Missing pages are
        /// skipped.
        /// </summary>
        public void display(UIObject page)
        {
            foreach (UIObject other in getPages())
            {
                if (other == null || other == page)
                    continue;
                if (other.isDisplaying)
                    other.hide();
            }
            if (page != null)
                page.display();
        }
    }
}
