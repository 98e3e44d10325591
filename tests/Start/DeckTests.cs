/*
 * Drives the deck builder through its UI the way a player would, with clicks, dialog answers and
 * simulated drags, waiting on visible state before each next step. Each test starts from the menu
 * through the constructor's begin, enters the builder with enter, and ends by clicking back out
 * and checking noErrors. The panel and list properties are re-read on every access, so a waitUntil
 * condition sees items the builder adds later. The helpers enter, newDeck, drag, rename, cards and
 * deckCards are shared by the tests and must run in that rough order: a deck must be open for
 * editing before cards are dragged or the deck is renamed.
 */
using System.Collections.Generic;
using System.Linq;
using BJSYGameCore.UI;
using Controllers;
using Game;
using TouhouCardEngine;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The deck builder from the main menu's Build button: a deck built and reopened, deck codes,
    /// cloud decks and the builder's tutorial.
    /// </summary>
    [Collection("Start")]
    public class DeckTests
    {
        readonly StartScene s;
        /// <summary>
        /// Passing true includes inactive objects, because the builder is not shown when the test
        /// class is constructed.
        /// </summary>
        readonly BuildCtrl build = Object.FindObjectOfType<BuildCtrl>(true);
        /// <summary>
        /// A getter rather than a cached field, so the panel is looked up again each time it is
        /// used.
        /// </summary>
        BuildCardPanel panel => StartScene.get<BuildCardPanel>(build, "_ui");
        /// <summary>
        /// The live list of deck items on the builder's first page; its count stays zero until the
        /// builder has loaded the decks.
        /// </summary>
        List<RectTransform> decks => StartScene.get<DeckViewPanel>(panel, "_deckListView").DeckItemList;
        /// <summary>
        /// The items of the master-selection page, filled only after Add Deck is clicked.
        /// </summary>
        List<RectTransform> masters => StartScene.get<DeckViewPanel>(panel, "_masterSelectionDeckViewPanel").DeckItemList;

        /// <summary>
        /// xUnit builds a new instance for each test, so begin runs before every test and each one
        /// starts from the menu.
        /// </summary>
        public DeckTests(StartScene scene)
        {
            s = scene;
            s.begin();
        }

        /// <summary>
        /// Works for deck items and master items alike, since both are DeckListItem.
        /// </summary>
        static string name(RectTransform deck) => StartScene.get<Text>(deck.GetComponent<DeckListItem>(), "_nameText").text;

        /// <summary>
        /// The deck builder entered from the menu, its tutorial declined if a new player is asked.
        /// </summary>
        void enter()
        {
            // Read before the click because entering the builder can change the tutorial state; a
            // state of 0 means the player is asked and a dialog must be answered.
            bool asked = s.main.tutorial.getTutorialState(TutorialID.Build) == 0;
            StartScene.click(s.ui.MainMenu, "_buildButton");
            if (asked)
                s.answer("_noButton");
            // Both conditions are needed: items can exist before the deck list page is active, and
            // the page can be active before the items load.
            StartScene.waitUntil(() => decks.Count > 0 && StartScene.get<GameObject>(panel, "_deckListObj").activeSelf);
        }

        /// <summary>
        /// A new deck started with the first master offered; returns the master's name.
        /// </summary>
        string newDeck()
        {
            StartScene.click(panel, "_addDeckButton");
            // Masters load after the click, so the first one is read only once the list has items.
            StartScene.waitUntil(() => masters.Count > 0);
            // The name is taken before the click so callers can compare it with the editor's
            // header afterwards.
            string master = name(masters[0]);
            StartScene.click(masters[0].GetComponent<DeckListItem>(), "_button");
            // Editing starts only when the edit panel is active; dragging cards earlier would have
            // no deck to land in.
            StartScene.waitUntil(() => StartScene.get<GameObject>(panel, "_editDeckPanelObj").activeSelf);
            return master;
        }

        /// <summary>
        /// A card of the card list dropped onto the deck, as a user drags it sideways.
        /// </summary>
        void drag(EditorCardListItem card)
        {
            // The deck card list's position is the drop point for every event below.
            var deck = (Vector2)StartScene.get<DeckCardList>(panel, "_deckCardList").transform.position;
            // Each event carries only a raycast screen position, which is all the card item's drag
            // handlers are given here.
            PointerEventData at(Vector2 position) => new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { screenPosition = position } };
            ((IBeginDragHandler)card).OnBeginDrag(at(deck - new Vector2(300, 0)));
            ((IDragHandler)card).OnDrag(at(deck));
            ((IEndDragHandler)card).OnEndDrag(at(deck));
            // Two frames let the builder process the drop before callers check the deck or the
            // error tip.
            HostLoop.runFrames(2);
        }

        /// <summary>
        /// The deck being built renamed in its name field, left with a click elsewhere.
        /// </summary>
        void rename(string deckName)
        {
            var info = StartScene.get<DeckListItem>(panel, "_deckInfoItem");
            StartScene.click(info, "_nameButton");
            // Typing goes into the inner Unity input field wrapped by the localized one.
            var field = StartScene.get<LocalizedInputField>(info, "_nameInputField").inputField;
            StartScene.type(field, deckName);
            // The shown name being active again confirms the name field has closed after typing.
            Assert.Equal(deckName, StartScene.get<Text>(info, "_nameText").text);
            Assert.True(StartScene.get<Text>(info, "_nameText").isActiveAndEnabled);
        }

        EditorCardListItem[] cards()
        {
            // Cards come from the card pool view's list, not from the deck being built.
            var list = StartScene.get<CardPoolViewPanelCtrl>(build, "_cardPoolViewPanelCtrl").list;
            // Only active and enabled items count, so items the layout group holds but does not
            // show are skipped.
            return StartScene.get<VirtualListLayoutGroup>(StartScene.get<CardListPanel>(list, "_ui"), "_cardListLayoutGroup")
                .GetComponentsInChildren<EditorCardListItem>().Where(c => c.isActiveAndEnabled).ToArray();
        }

        /// <summary>
        /// Each entry is the card name and count, e.g. two copies of a card named A give "A x2".
        /// </summary>
        string[] deckCards() => StartScene.get<List<RectTransform>>(StartScene.get<DeckCardList>(panel, "_deckCardList"), "_itemList")
            .Select(r => r.GetComponent<DeckCardListItem>()).Select(i => StartScene.get<Text>(i, "_nameText").text + " x" + StartScene.get<Text>(i, "_numberText").text).ToArray();

        [Fact]
        public void DeckBuiltWithItsMasterAndANeutralCardIsSavedAndReopensWithItsCards()
        {
            enter();
            string master = newDeck();
            // the master's name shown (a long one cut short)
            Assert.StartsWith(StartScene.get<Text>(panel, "_characterNameText").text.TrimEnd('.'), master);

            // a neutral card (of no character) dropped twice; a third copy is refused
            var list = StartScene.get<CardPoolViewPanelCtrl>(build, "_cardPoolViewPanelCtrl");
            // A card with no character reference is a neutral card, allowed in any master's deck.
            var card = cards().First(c => list.getCardDefineAt(list.list.getCardListItemIndex(c)).getCharacterRef() == null);
            string cardName = s.main.card.getCardName(list.getCardDefineAt(list.list.getCardListItemIndex(card)));
            drag(card);
            drag(card);
            // Two copies are accepted, so no error tip yet.
            Assert.False(StartScene.get<GameObject>(panel, "_errorTipObj").activeSelf);
            drag(card);
            // The third drop is refused: the tip shows and the deck still holds two copies.
            Assert.True(StartScene.get<GameObject>(panel, "_errorTipObj").activeSelf);
            Assert.Equal(new[] { cardName + " x2" }, deckCards());
            // The count text reads cards held over the valid deck size, e.g. "2/" followed by
            // deckValidSize.
            Assert.Equal("2/" + s.main.deck.deckValidSize, StartScene.get<Text>(panel, "_deckCardCountText").text);

            // named, saved though incomplete, and reopened from the deck list
            rename("Built by DeckTests");
            StartScene.click(panel, "_saveDeckButton");
            // Confirms saving though the deck is below the valid size.
            s.answer("_yesButton");
            StartScene.click(panel, "_exitEditButton");
            StartScene.waitUntil(() => decks.Any(d => name(d) == "Built by DeckTests"));
            // Last is used because more than one deck may carry this name.
            StartScene.click(decks.Last(d => name(d) == "Built by DeckTests").GetComponent<DeckListItem>(), "_button");
            StartScene.waitUntil(() => deckCards().Length > 0);
            Assert.Equal(new[] { cardName + " x2" }, deckCards());
            Assert.StartsWith(StartScene.get<Text>(panel, "_characterNameText").text.TrimEnd('.'), master);

            StartScene.click(panel, "_exitEditButton");
            StartScene.click(panel, "_returnButton");
            Assert.True(s.ui.MainMenu.isDisplaying);
            s.noErrors();
        }

        [Fact]
        public void DeckCodeCopiedOutOfADeckImportsAsTheSameDeck()
        {
            // the first deck (a complete preset) copied out as a code
            enter();
            string deckName = name(decks[0]);
            StartScene.click(decks[0].GetComponent<DeckListItem>(), "_button");
            StartScene.waitUntil(() => deckCards().Length > 0);
            string[] cards = deckCards();
            StartScene.click(panel, "_exportDeckButton");
            s.answer("_confirmButton");
            // The clipboard starts with the localized header, a space, the deck name and a line
            // break.
            Assert.StartsWith(s.main.lang._("# 醉梦传说卡组") + " " + deckName + "\n", GUIUtility.systemCopyBuffer);
            StartScene.click(panel, "_exitEditButton");

            // imported from it: the same deck opened for building, saved under a name of its own
            StartScene.waitUntil(() => StartScene.get<GameObject>(panel, "_deckListObj").activeSelf);
            // Import reads the clipboard just filled by the export and opens the deck for editing.
            StartScene.click(panel, "_importDeckButton");
            StartScene.waitUntil(() => StartScene.get<GameObject>(panel, "_editDeckPanelObj").activeSelf && deckCards().Length > 0);
            var info = StartScene.get<DeckListItem>(panel, "_deckInfoItem");
            // The imported deck takes the name written in the code.
            Assert.Equal(deckName, StartScene.get<Text>(info, "_nameText").text);
            Assert.Equal(cards, deckCards());
            rename("Imported by DeckTests");
            StartScene.click(panel, "_saveDeckButton");
            StartScene.click(panel, "_exitEditButton");
            StartScene.waitUntil(() => decks.Any(d => name(d) == "Imported by DeckTests"));
            StartScene.click(decks.Last(d => name(d) == "Imported by DeckTests").GetComponent<DeckListItem>(), "_button");
            StartScene.waitUntil(() => deckCards().Length > 0);
            // Reopened after saving, the imported deck still lists the same cards as the original.
            Assert.Equal(cards, deckCards());

            StartScene.click(panel, "_exitEditButton");
            StartScene.click(panel, "_returnButton");
            Assert.True(s.ui.MainMenu.isDisplaying);
            s.noErrors();
        }

        [Fact]
        public void ImportRefusesAClipboardWithoutACodeOrWithAnUnknownCard()
        {
            enter();
            // The header is present but no cards follow, so the import finds nothing to read.
            GUIUtility.systemCopyBuffer = s.main.lang._("# 醉梦传说卡组") + " Nothing";
            StartScene.click(panel, "_importDeckButton");
            Assert.Equal(s.main.lang._("剪贴板中没有可导入的卡组"), s.answer("_confirmButton"));
            var unknown = new DefineReference(1, 987654);
            // One reference is mixed with the unknown one, so the refusal must name exactly the
            // unknown card.
            GUIUtility.systemCopyBuffer = s.main.deck.DeckToString(new[] { new DefineReference(1, 139), unknown });
            StartScene.click(panel, "_importDeckButton");
            Assert.Equal(s.main.lang._("不存在ID为{0}的卡。", unknown), s.answer("_confirmButton"));
            // After either refusal the builder stays on the deck list and no edit panel opens.
            Assert.True(StartScene.get<GameObject>(panel, "_deckListObj").activeSelf);
            Assert.False(StartScene.get<GameObject>(panel, "_editDeckPanelObj").activeSelf);
            StartScene.click(panel, "_returnButton");
            s.noErrors();
        }

        [Fact]
        public void DecksUploadedToTheCloudComeBackOnDownload()
        {
            // an account of its own registered and logged in through the menu's account panels
            var menu = s.ui.MainMenu;
            var info = StartScene.get<PlayerInfoPanel>(menu, "_playerInfoPanel");
            // Logging out first makes the login button available for the test's own account.
            s.logOut();
            StartScene.click(info._loginButton);
            s.registerAndLogIn("decks@example.com", "DeckTests", "deck-password");
            Assert.Equal("DeckTests", info.nickNameText.text);

            // a deck of its own uploaded, removed here and downloaded back
            enter();
            newDeck();
            rename("Cloud of DeckTests");
            StartScene.click(panel, "_saveDeckButton");
            s.answer("_yesButton");
            StartScene.click(panel, "_exitEditButton");
            StartScene.waitUntil(() => decks.Any(d => name(d) == "Cloud of DeckTests"));
            StartScene.click(panel, "_uploadDeckButton");
            s.answer("_yesButton");
            Assert.Equal(s.main.lang._("卡组上传完毕"), s.answer("_confirmButton"));
            // Single holds because this account has only the one deck of this name.
            StartScene.click(decks.Single(d => name(d) == "Cloud of DeckTests").GetComponent<DeckListItem>(), "_deleteButton");
            s.answer("_yesButton");
            // Deleted items may stay in the list inactive, so only active items are checked.
            StartScene.waitUntil(() => !decks.Any(d => d.gameObject.activeSelf && name(d) == "Cloud of DeckTests"));
            StartScene.click(panel, "_downloadDeckButton");
            s.answer("_yesButton");
            Assert.Equal(s.main.lang._("卡组下载完毕"), s.answer("_confirmButton"));
            // The downloaded deck is back as an active item in the list.
            StartScene.waitUntil(() => decks.Any(d => d.gameObject.activeSelf && name(d) == "Cloud of DeckTests"));

            StartScene.click(panel, "_returnButton");
            StartScene.click(info._logoutButton);
            // Waits for logout to finish so the next test begins logged out.
            StartScene.waitUntil(() => !s.main.network.logic.Logined);
            Assert.True(s.ui.MainMenu.isDisplaying);
            s.noErrors();
        }

        [Fact]
        public void TutorialGuidesANewPlayerThroughANewDeckToItsEnd()
        {
            // a new player (the tutorial neither started nor closed) is asked on entering
            s.main.tutorial.setTutorialState(TutorialID.Build, 0);
            StartScene.click(s.ui.MainMenu, "_buildButton");
            s.answer("_yesButton");
            var guide = Object.FindObjectOfType<GuideTipCtrl>(true);
            var tip = StartScene.get<GuideTip>(guide, "_ui");
            // Returns null while the tip's root is hidden, so a finished tutorial reads as null.
            string shown() => StartScene.get<GameObject>(tip, "rootObj").activeInHierarchy ? StartScene.get<TMPro.TextMeshProUGUI>(tip, "tipboxText").text : null;
            // The first step's tip is awaited before the player acts on it.
            StartScene.waitUntil(() => shown() == s.main.lang._(BuildCtrl.TUTORIAL_STEP_CREATE_NEW_DECK));

            // each step's tip follows what the player does
            StartScene.click(panel, "_addDeckButton");
            StartScene.waitUntil(() => shown() == s.main.lang._(BuildCtrl.TUTORIAL_STEP_SELECT_MASTER));
            StartScene.click(masters[0].GetComponent<DeckListItem>(), "_button");
            StartScene.waitUntil(() => shown() == s.main.lang._(BuildCtrl.TUTORIAL_STEP_DRAG_CARD));
            // Any card from the list advances the tip to the save step.
            drag(cards()[0]);
            StartScene.waitUntil(() => shown() == s.main.lang._(BuildCtrl.TUTORIAL_STEP_SAVE_DECK));

            // saving ends it (the incomplete deck left unsaved); no tip is left and the menu's mark is gone
            StartScene.click(panel, "_saveDeckButton");
            // Declining leaves the incomplete deck unsaved, yet the tutorial still counts as
            // finished.
            s.answer("_noButton");
            HostLoop.runFrames(2);
            Assert.Null(shown());
            Assert.True(s.main.tutorial.isTutorialFinished(TutorialID.Build));
            StartScene.click(panel, "_exitEditButton");
            // Confirms leaving the editor with the deck unsaved.
            s.answer("_yesButton");
            StartScene.click(panel, "_returnButton");
            Assert.True(s.ui.MainMenu.isDisplaying);
            // Once the tutorial is finished the Build button's new mark is hidden.
            Assert.False(StartScene.get<GameObject>(StartScene.get<ButtonIconGlass>(s.ui.MainMenu, "_buildButton"), "_newMark").activeSelf);
            s.noErrors();
        }
    }
}
