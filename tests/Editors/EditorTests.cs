using System.Linq;
using System.Threading.Tasks;
using Controllers;
using UI;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Editors
{
    public class EditorTests
    {
        readonly ITestOutputHelper _out;
        public EditorTests(ITestOutputHelper output) { _out = output; }

        [Fact]
        public async Task Explore()
        {
            using var s = new EditorScene();
            var editor = s.add<EditorCtrl>("_editor");
            Views.build<EditorPanel>(editor.transform);
            var cardEditor = s.add<CardEditorCtrl>("_cardEditor");
            Application.logMessageReceived += (m, st, t) => _out.WriteLine($"{t}: {m.Split('\n')[0]} " + string.Join(" | ", (m + st).Split('\n').Where(l => l.Contains("001_Game")).Take(3).Select(l => l.Trim().Replace("/work/wt/editors/001_Game/src/", ""))));
            s.activate();
            editor.display();
            HostLoop.runFrames(5);
            Views.raise(Views.get<EditorPanel>(editor, "_ui"), "onClickAddCardPoolButton");
            HostLoop.runFrames(20);
            _out.WriteLine("pool " + s.main.editor.currentCardPoolId);
            Views.raise(Views.get<EditorPanel>(editor, "_ui"), "onClickNewCardButton");
            HostLoop.runFrames(20);
            var cardPanel = Views.get<CardEditorPanel>(cardEditor, "_ui");
            Views.raise(cardPanel, "onClickAddEffectMenu", 0);
            HostLoop.runFrames(20);
            var graphEditor = Views.get<GraphEditorPanelCtrl>(cardEditor, "_graphEditor");
            var defines = Views.get<Controllers.NodeDefine[]>(graphEditor, "_filteredDefines");
            _out.WriteLine("defines " + defines.Length + " " + string.Join(",", defines.Take(30).Select(d => d.actionDefine?.editorName)));
        }
    }
}
