/*
 * Tests the deck manager on decks of a 16-card pool, built in a fresh managers scene per test. The
 * tests cover which decks count as valid locally and online, how preset deck files in the
 * streaming assets folder are added, and that malformed deck codes throw FormatException. Dispose
 * tears the scene down after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Game;
using TouhouCardEngine;
using UnityEngine;
using Xunit;

namespace Tests.Managers
{
    /// <summary>
    /// The deck manager's rules: valid decks, preset decks and malformed deck codes.
    /// </summary>
    public class DeckManagerTests : IDisposable
    {
        readonly ManagersScene _scene = new ManagersScene();
        DeckManager _decks => _scene.main.deck;

        public void Dispose()
        {
            _scene.Dispose();
        }

        [Fact]
        public void OnlyCompleteDecksWithinTheRulesAreValidAndHiddenPoolsOnlyLocally()
        {
            var pool = _scene.createPool();
            Deck deck = ManagersScene.deck(pool);
            Assert.True(_decks.isValidDeck(deck));
            Assert.True(_decks.isValidDeckForOnlineGame(deck));
            // 15 matches the pool's distinct servant defines, each of which the deck uses twice.
            Assert.Equal(15, _decks.getCustomCardRefs(deck).Length);

            // Pools the scene hides (such as the PVE pools) can't be shared with other players.
            typeof(CardManager).GetField("_hiddenCardPoolsId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_scene.main.card, new[] { pool.cardPoolId });
            Assert.True(_decks.isValidDeck(deck));
            Assert.False(_decks.isValidDeckForOnlineGame(deck));

            // Removing one card leaves 29, so the deck is no longer complete.
            deck.removeCard(deck.cardList[0]);
            Assert.False(_decks.isValidDeck(deck));
            deck.addCard(deck.cardList[1].cardRef);
            Assert.False(_decks.isValidDeck(deck));         // a third copy
            deck.masterCardRef = new DefineReference(pool.cardPoolId, 99);
            deck.removeCard(deck.cardList[1]);
            deck.addCard(deck.cardList[0].cardRef);
            Assert.False(_decks.isValidDeck(deck));         // an unknown master
        }

        [Fact]
        public void PresetDeckIsAddedOnceAndOnlyWithAllItsCards()
        {
            var pool = _scene.createPool();
            string dir = Path.Combine(Application.streamingAssetsPath, DeckManager.PRESET_DECK_DIRECTORY);
            Directory.CreateDirectory(dir);
            var refs = ManagersScene.deck(pool).toDefRefArray(true);
            // Each preset file holds a name line and a deck code line. b.txt's code adds a card id
            // 99 that the pool lacks.
            File.WriteAllLines(Path.Combine(dir, "a.txt"), new[] { "预设", _decks.DeckToString(refs) });
            File.WriteAllLines(Path.Combine(dir, "b.txt"), new[] { "缺卡", _decks.DeckToString(refs.Append(new DefineReference(pool.cardPoolId, 99)).ToArray()) });

            ManagersScene.wait(_decks.checkPresetDecks());
            // Only a.txt's deck is added, since b.txt refers to a define the pool doesn't have.
            Deck deck = _decks.getOrLoadDeckList().Single();
            Assert.Equal("预设", deck.name);
            Assert.Equal(refs, deck.toDefRefArray(true));

            // A preset the player removed stays removed.
            _decks.RemoveDeck(deck.id);
            // A second check after the removal adds nothing, so the manager remembers presets it
            // has already added.
            ManagersScene.wait(_decks.checkPresetDecks());
            Assert.Empty(_decks.getOrLoadDeckList());
        }

        [Theory]
        [InlineData("not a deck code!")]
        [InlineData("AQM=")]        // three cards announced, none there
        [InlineData("AgEBAQ==")]    // unknown version
        [InlineData("AQABAg==")]    // no master card
        public void MalformedDeckCodeIsRefused(string code)
        {
            // Each code must end in FormatException rather than in a partial deck or another
            // exception type.
            Assert.Throws<FormatException>(() => _decks.StringToDeckWithCardPoolID(code));
        }
    }
}
