/*
 * Checks that a page group shows only the page asked for: three counting pages sit under one root,
 * the group is given them as its pages, and switching from one page to another is traced through
 * each page's display state and callback counts.
 */
using BJSYGameCore.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A page group shows the page asked for and hides the others.
    /// </summary>
    public class UIPageGroupTests
    {
        /// <summary>
        /// Counts its display and hide callbacks, so the test can see b shown once and later hidden
        /// once.
        /// </summary>
        class Page : UIObject
        {
            public int displayed;
            public int hidden;
            protected override void onDisplay() => displayed++;
            protected override void onHide() => hidden++;
        }

        class PageGroup : UIPageGroup
        {
            public UIObject[] pages;
            public override UIObject[] getPages() => pages;
        }

        [Fact]
        public void DisplayShowsOnlyTheAskedPage()
        {
            var root = new GameObject("Group");
            try
            {
                var group = root.AddComponent<PageGroup>();
                var a = addPage(root, "A");
                var b = addPage(root, "B");
                var c = addPage(root, "C");
                group.pages = new UIObject[] { a, b, c };

                group.display(b);
                Assert.False(a.isDisplaying);
                Assert.True(b.isDisplaying);
                Assert.False(c.isDisplaying);
                Assert.Equal(1, b.displayed);

                // Switching from b to c must hide b, which raises b.hidden to 1.
                group.display(c);
                Assert.False(a.isDisplaying);
                Assert.False(b.isDisplaying);
                Assert.True(c.isDisplaying);
                Assert.Equal(1, b.hidden);
            }
            finally
            {
                // Destroying the root in finally also removes the child pages, even when an
                // assertion fails.
                Object.DestroyImmediate(root);
            }
        }

        static Page addPage(GameObject root, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(root.transform);
            return go.AddComponent<Page>();
        }
    }
}
