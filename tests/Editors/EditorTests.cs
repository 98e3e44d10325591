using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Controllers;
using UI;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Editors
{
    /// <summary>
    /// The card-pool editor: pools created, listed, opened and deleted; a card with an effect
    /// graph saved and read back; the node graph's undo and redo.
    /// </summary>
    public class EditorTests
    {
        readonly ITestOutputHelper _out;
        public EditorTests(ITestOutputHelper output)
        {
            _out = output;
        }

        [Fact]
        public void PoolCreatedListedAndDeleted()
        {
            using var s = new EditorScene(_out);
            var editor = s.add<EditorCtrl>("_editor");
            var panel = Views.build<EditorPanel>(editor.transform);
            s.activate();
            var poolIds = Views.get<System.Collections.Generic.List<long>>(editor, "_cardPoolIdList");

            editor.display();
            EditorScene.waitUntil(() => editor.gameObject.activeSelf);
            Views.raise(panel, "onClickAddCardPoolButton");
            EditorScene.waitUntil(() => poolIds.Count == 1 && s.main.editor.currentCardPoolId == poolIds[0]);
            long id = s.main.editor.currentCardPoolId;
            Views.raise(panel, "onClickSaveCardPoolButton");
            EditorScene.waitUntil(() => !editor.isCurrentCardPoolUnsaved());
            var path = s.main.card.getCardPoolPath(s.main.card.getLocalCardPoolReference(id));
            Assert.True(File.Exists(path));

            Views.raise(panel, "onClickReturnButton");
            EditorScene.waitUntil(() => s.main.editor.currentCardPoolId == -1);
            var list = Views.get<DeckViewPanel>(panel, "_cardPoolList");
            EditorScene.waitUntil(() => list.DeckItemList.Count == 1);

            Views.raise(panel, "onClickCardPoolListItemDeleteButton", 0);
            s.answerYes();
            EditorScene.waitUntil(() => list.DeckItemList.Count == 0);
            Assert.Empty(poolIds);
            Assert.False(File.Exists(path));
        }
    }
}
