using System.Collections.Generic;

namespace UI
{
    /// <summary>
    /// An option of a RecursiveDropdown: its text and, for an option that opens a sub-list, its
    /// children.
    /// </summary>
    public class RecursiveOptionData
    {
        public string text;
        public List<RecursiveOptionData> children;

        public RecursiveOptionData(string text)
        {
            this.text = text;
        }
    }
}
