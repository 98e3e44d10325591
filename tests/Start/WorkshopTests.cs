using System.Linq;
using Controllers;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The workshop from the main menu's Workshop button against the stand-in server: one account
    /// uploads a local pool, which the home page shows; another downloads it and comments on it
    /// with a rating.
    /// </summary>
    [Collection("Start")]
    public class WorkshopTests
    {
        const string POOL = "WorkshopTests pool";
        readonly StartScene s;
        readonly WorkshopPanel panel;
        readonly EditorPanel editor;
        readonly DeckViewPanel pools;

        public WorkshopTests(StartScene scene)
        {
            s = scene;
            s.begin();
            panel = s.ui.workshop;
            editor = StartScene.get<EditorPanel>(Object.FindObjectOfType<MainSceneCtrl>().editor, "_ui");
            pools = StartScene.get<DeckViewPanel>(editor, "_cardPoolList");
        }

        DeckListItem listedPool() => CardPoolTests.listed(pools, POOL);

        /// <summary>
        /// From the menu: whoever is logged in logs out; the Workshop button asks for a login, the
        /// account is registered and logged in, and the Workshop button opens its home page.
        /// </summary>
        void login(string mail, string name)
        {
            s.logOut();
            StartScene.click(s.ui.MainMenu, "_workshopButton");
            s.registerAndLogIn(mail, name, "password1");
            openWorkshop();
        }

        void openWorkshop()
        {
            StartScene.click(s.ui.MainMenu, "_workshopButton");
            StartScene.waitUntil(() => StartScene.get<GameObject>(panel, "_browseContentObj").activeInHierarchy);
        }

        WorkshopCardPoolItem hotPool() => StartScene.get<WorkshopCardPoolItem[]>(panel, "_hotWorkshopCardPoolItems")
            .FirstOrDefault(i => i.isActiveAndEnabled && StartScene.get<Text>(i._deckListItem, "_nameText").text == POOL);

        /// <summary>
        /// From the menu: the pool listed in the editor and deleted there.
        /// </summary>
        void deleteLocalPool()
        {
            StartScene.click(s.ui.MainMenu, "_editorButton");
            StartScene.waitUntil(() => listedPool() != null);
            CardPoolTests.delete(s, pools, POOL);
            StartScene.click(editor, "_returnButton");
        }

        [Fact]
        public void PoolUploadedShownDownloadedByAnotherAndCommentedWithARating()
        {
            // a pool made in the editor
            StartScene.click(s.ui.MainMenu, "_editorButton");
            StartScene.waitUntil(() => pools.isActiveAndEnabled);
            CardPoolTests.add(editor);
            CardPoolTests.name(StartScene.get<DeckListItem>(editor, "_cardPoolHeader"), POOL);
            CardPoolTests.save(editor);
            StartScene.click(editor, "_returnToCardPoolViewButton");
            StartScene.waitUntil(() => listedPool() != null);
            StartScene.click(editor, "_returnButton");

            // uploaded by Alice, and shown on the home page
            login("workshop-alice@example.com", "Alice");
            StartScene.click(panel, "_uploadButton");
            var select = StartScene.get<DeckViewPanel>(panel, "_selectUploadPoolView");
            StartScene.waitUntil(() => StartScene.get<GameObject>(panel, "_selectUploadPoolObj").activeInHierarchy);
            StartScene.click(CardPoolTests.listed(select, POOL), "_button");
            var upload = StartScene.get<GameObject>(panel, "_uploadPoolObj");
            StartScene.waitUntil(() => upload.activeInHierarchy);
            StartScene.get<TMP_InputField>(panel, "_uploadPoolDescInputField").text = "Alice's cards";
            StartScene.click(StartScene.get<Toggle>(panel, "_uploadPoolRuleAgreeToggle"));
            StartScene.click(panel, "_uploadConfirmButton");
            StartScene.waitUntil(() => !upload.activeInHierarchy);
            StartScene.click(panel, "_returnButton");
            openWorkshop();
            Assert.Equal("Alice", hotPool()._authorText.text);
            StartScene.click(panel, "_returnButton");
            deleteLocalPool();

            // downloaded by Bob (the editor lists it), who comments with a positive rating: the comment shows it
            login("workshop-bob@example.com", "Bob");
            StartScene.click(hotPool()._deckListItem, "_button");
            StartScene.waitUntil(() => StartScene.get<GameObject>(panel, "_workshopCardPoolDetailsPage").activeInHierarchy);
            Assert.Equal("Alice's cards", StartScene.get<TextMeshProUGUI>(panel, "_cardPoolDetailsDescriptionText").text);
            StartScene.click(panel, "_downloadButton");
            StartScene.waitUntil(() => StartScene.get<Button>(panel, "_downloadButton").interactable);
            StartScene.click(panel, "_cardPoolDetailsCommentsTabButton");
            StartScene.click(panel, "_cardPoolDetailsCommentButton");
            var dialog = StartScene.get<CommentDialog>(panel, "_commentDialog");
            StartScene.waitUntil(() => dialog.isActiveAndEnabled);
            StartScene.get<TMP_InputField>(dialog, "_commentInputField").text = "Nice pool";
            StartScene.click(dialog, "_submitButton");
            var comments = StartScene.get<ElementList>(StartScene.get<WorkshopCommentList>(panel, "_cardPoolDetailsCommentList"), "_commentList");
            StartScene.waitUntil(() => !dialog.isActiveAndEnabled && comments.count == 1);
            var comment = comments.getElement<WorkshopCommentItem>(0);
            Assert.Equal("Nice pool", StartScene.get<TextMeshProUGUI>(comment, "comment").text);
            Assert.True(StartScene.get<GameObject>(comment, "positiveRating").activeSelf);
            StartScene.click(panel, "_returnButton");
            StartScene.click(panel, "_returnButton");
            openWorkshop();
            Assert.Equal("1", hotPool()._ratingText.text);
            StartScene.click(panel, "_returnButton");

            deleteLocalPool();
            StartScene.waitUntil(() => s.ui.MainMenu.isDisplaying);
            s.noErrors();
        }
    }
}
