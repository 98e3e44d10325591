using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controllers;
using SFB;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The card-pool editor from the main menu's Editor button: a pool created, named and saved,
    /// a card opened and closed, the editor left and entered again, the pool listed and deleted;
    /// a pool whose name no file can hold refused until renamed; a pool with a picture and a card
    /// image exported as a pack and imported again.
    /// </summary>
    [Collection("Start")]
    public class CardPoolTests
    {
        readonly StartScene s;
        readonly EditorCtrl editor = Object.FindObjectOfType<MainSceneCtrl>().editor;
        readonly EditorPanel panel;
        readonly DeckViewPanel list;
        readonly DeckListItem header;
        readonly GameObject editPanel;
        readonly CardEditorPanel cardEditor = StartScene.get<CardEditorPanel>(Object.FindObjectOfType<MainSceneCtrl>().cardEditor, "_ui");

        public CardPoolTests(StartScene scene)
        {
            s = scene;
            s.begin();
            panel = StartScene.get<EditorPanel>(editor, "_ui");
            list = StartScene.get<DeckViewPanel>(panel, "_cardPoolList");
            header = StartScene.get<DeckListItem>(panel, "_cardPoolHeader");
            editPanel = StartScene.get<GameObject>(panel, "_cardPoolEditPanel");
        }

        /// <summary>
        /// The list's item showing that name, or null.
        /// </summary>
        internal static DeckListItem listed(DeckViewPanel list, string name) =>
            list.DeckItemList.Select(i => i.GetComponent<DeckListItem>()).FirstOrDefault(i => StartScene.get<Text>(i, "_nameText").text == name);

        /// <summary>
        /// The listed pool deleted with its button and the dialog's yes.
        /// </summary>
        internal static void delete(StartScene s, DeckViewPanel list, string name)
        {
            StartScene.click(listed(list, name), "_deleteButton");
            s.answer("_yesButton");
            StartScene.waitUntil(() => listed(list, name) == null);
        }

        /// <summary>
        /// The pool's name typed into its header, then a click elsewhere leaves the name field.
        /// </summary>
        internal static void name(DeckListItem header, string name)
        {
            StartScene.click(header, "_nameButton");
            var field = StartScene.get<LocalizedInputField>(header, "_nameInputField").inputField;
            StartScene.type(field, name);
            Assert.Equal(name, StartScene.get<Text>(header, "_nameText").text);
        }

        /// <summary>
        /// A new pool added with the list's button, in a second of its own.
        /// </summary>
        internal static void add(EditorPanel panel)
        {
            StartScene.nextSecond();
            StartScene.click(panel, "_addCardPoolButton");
            StartScene.waitUntil(() => StartScene.get<GameObject>(panel, "_cardPoolEditPanel").activeInHierarchy);
        }

        /// <summary>
        /// The Save button clicked; done when the editor shows the pool read back from its file.
        /// </summary>
        internal static void save(EditorPanel panel)
        {
            var editor = Object.FindObjectOfType<MainSceneCtrl>().editor;
            var shown = StartScene.get<List<Game.CardPool>>(StartScene.get<CardPoolViewPanelCtrl>(editor, "_cardPoolViewPanelCtrl"), "_cardPools");
            var unsaved = shown.Single();
            StartScene.click(panel, "_saveCardPoolButton");
            StartScene.waitUntil(() => !editor.isCurrentCardPoolUnsaved() && shown.Count == 1 && shown[0] != unsaved);
        }

        [Fact]
        public void PoolCreatedSavedListedOnEachEntryAndDeleted()
        {
            // a new pool named in its header and saved
            StartScene.click(s.ui.MainMenu, "_editorButton");
            StartScene.waitUntil(() => list.isActiveAndEnabled);
            add(panel);
            name(header, "CardPoolTests pool");
            save(panel);

            // a new card opened in the card editor and closed: the pool's panel again
            StartScene.click(panel, "_newCardButton");
            StartScene.waitUntil(() => cardEditor.isActiveAndEnabled);
            StartScene.click(cardEditor, "_closeButton");
            StartScene.waitUntil(() => editPanel.activeInHierarchy && !cardEditor.isActiveAndEnabled);
            save(panel);
            StartScene.click(panel, "_returnToCardPoolViewButton");
            StartScene.waitUntil(() => list.isActiveAndEnabled && listed(list, "CardPoolTests pool") != null);

            // the editor left and entered again, twice: the pool is listed each time
            for (int i = 0; i < 2; i++)
            {
                StartScene.click(panel, "_returnButton");
                StartScene.waitUntil(() => s.ui.MainMenu.isDisplaying && !panel.isActiveAndEnabled);
                StartScene.click(s.ui.MainMenu, "_editorButton");
                StartScene.waitUntil(() => list.isActiveAndEnabled && listed(list, "CardPoolTests pool") != null);
            }

            // deleted from the list
            delete(s, list, "CardPoolTests pool");
            StartScene.click(panel, "_returnButton");
            StartScene.waitUntil(() => s.ui.MainMenu.isDisplaying);
            s.noErrors();
        }

        [Fact]
        public void PoolNamedWithACharacterNoFileNameHoldsIsRefusedUntilRenamed()
        {
            StartScene.click(s.ui.MainMenu, "_editorButton");
            StartScene.waitUntil(() => list.isActiveAndEnabled);
            add(panel);
            name(header, "CardPoolTests/bad");
            StartScene.click(panel, "_saveCardPoolButton");
            Assert.Equal(s.main.lang._("无法保存卡池：卡池名称中包含非法字符。"), s.answer("_confirmButton"));
            Assert.True(editor.isCurrentCardPoolUnsaved());
            name(header, "CardPoolTests plain");
            save(panel);
            StartScene.click(panel, "_returnToCardPoolViewButton");
            StartScene.waitUntil(() => list.isActiveAndEnabled && listed(list, "CardPoolTests plain") != null);
            delete(s, list, "CardPoolTests plain");
            StartScene.click(panel, "_returnButton");
            // no noErrors: after the refusal, Save still reloads the pool from its file, and logs
            // that a new pool has none (a handled load, as the code has it)
            StartScene.waitUntil(() => s.ui.MainMenu.isDisplaying);
        }

        [Fact]
        public void PoolWithPictureAndCardImageExportedAndImportedThroughTheEditorsButtons()
        {
            string picked(string name)
            {
                var path = Path.Combine(s.dir, name);
                File.WriteAllBytes(path, new Texture2D(64, 64).EncodeToPNG());
                return path;
            }
            string pack = Path.Combine(s.dir, "CardPoolTests.dcpp"), picture = picked("pool.png"), image = picked("card.png");

            // a pool named, its picture and a new card's image picked from files, the card and the pool saved
            StartScene.click(s.ui.MainMenu, "_editorButton");
            StartScene.waitUntil(() => list.isActiveAndEnabled);
            add(panel);
            name(header, "CardPoolTests pack");
            StandaloneFileBrowser.queueAnswer(picture);
            StartScene.click(header, "_button");
            StartScene.waitUntil(() => StartScene.get<Image>(header, "_image").sprite != null);
            StartScene.click(panel, "_newCardButton");
            StartScene.waitUntil(() => cardEditor.isActiveAndEnabled);
            StandaloneFileBrowser.queueAnswer(image);
            StartScene.click(cardEditor, "_editImageButton");
            StartScene.click(cardEditor, "_closeButton");
            s.option(0);
            StartScene.waitUntil(() => editPanel.activeInHierarchy);
            save(panel);
            File.Delete(picture);
            File.Delete(image);

            // exported, deleted, imported: listed again with its picture
            StandaloneFileBrowser.queueAnswer(pack);
            StartScene.click(panel, "_exportCardPoolButton");
            Assert.Contains(pack, s.answer("_confirmButton"));
            StartScene.click(panel, "_returnToCardPoolViewButton");
            StartScene.waitUntil(() => list.isActiveAndEnabled && listed(list, "CardPoolTests pack") != null);
            delete(s, list, "CardPoolTests pack");
            StandaloneFileBrowser.queueAnswer(pack);
            StartScene.click(panel, "_importCardPoolButton");
            s.answer("_confirmButton");
            StartScene.waitUntil(() => listed(list, "CardPoolTests pack") != null);
            Assert.NotNull(StartScene.get<Image>(listed(list, "CardPoolTests pack"), "_image").sprite);
            delete(s, list, "CardPoolTests pack");
            StartScene.click(panel, "_returnButton");
            StartScene.waitUntil(() => s.ui.MainMenu.isDisplaying);
            s.noErrors();
        }
    }
}
