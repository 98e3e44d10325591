/*
 * Plays a two-player match of a small card pool through the battle table's own input handlers,
 * with a host loop running the frames, and checks that the engine and the table's view agree. The
 * constructor gives each test a fresh pool, table and running game. The local player answers
 * through the table and the opponent through the engine's commands. Dispose surrenders so the game
 * task ends before the scene is torn down. runUntil steps the loop and rethrows the game task's
 * exception if that task faults.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Controllers;
using Example;
using Game;
using Game.BattleTable;
using TouhouCardEngine;
using TouhouHeartstone;
using Tests.CardPools;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.BattleTable
{
    /// <summary>
    /// A local match shown on the battle table, joined to the game as the game manager joins it:
    /// the local player mulligans, plays and attacks through the table's own controls.
    /// </summary>
    public class BattleTableMatchTests : IDisposable
    {
        readonly CardPoolScene _scene = new CardPoolScene();
        readonly GameObject _root = new GameObject("BattleTableManager");
        readonly BattleTableManager _table;
        readonly HearthstoneOption _option;
        readonly CardDefine[] _defines;
        CardEngine _game;
        Task _run;
        Player _self;
        Player _enemy;
        /// <summary>
        /// Captured at construction, before HostLoop.install, so that Dispose can put the previous
        /// context back.
        /// </summary>
        readonly SynchronizationContext _oldContext = SynchronizationContext.Current;

        /// <summary>
        /// Two players of a pool with a master and its skill, a 1-cost 2/3 servant and a 5-cost
        /// one; the local player goes first and holds both servants.
        /// </summary>
        public BattleTableMatchTests()
        {
            _scene.root.AddComponent<SEManager>();
            CardManager cards = _scene.card;
            cards.createCardPool(out CardPoolInfo info, out CardPool pool);
            CardDefine skill = define(info, "Skill", ("cost", 2));
            CardDefine master = define(info, "Master", ("life", 30));
            CardDefineHelper.setSkillRef(master, skill.getDefineRef());
            CardDefine cheap = define(info, "Servant", ("cost", 1), ("attack", 2), ("life", 3));
            CardDefine dear = define(info, "Servant", ("cost", 5), ("attack", 5), ("life", 5));
            // sortedPlayers makes player 1, the local player, go first. With shuffle off, the deck
            // stays in the order start builds it.
            _option = new HearthstoneOption
            {
                randomSeed = 7, sortedPlayers = new[] { 1, 2 }, shuffle = false, timeoutForInitReplace = 0, timeoutForTurn = 0,
                cardPools = new[] { new CardPoolInfoPack(info.cardPoolId, "test", 0, new CardPoolReference[0]) },
            };
            // Order matters: start takes the master at index 1, the 1-cost servant at 2 and the
            // 5-cost servant at 3.
            _defines = new[] { skill, master, cheap, dear };
            _table = TableScene.build(_root);
            // Input comes on the loop's thread, as on Unity's main thread: the game goes on there.
            HostLoop.install();
            start();
        }

        /// <summary>
        /// A new game on the table. The deck's top is its last card: the starting hand is cheap, dear, cheap.
        /// </summary>
        void start()
        {
            _game = THHGame.create(_option, _defines);
            // The deck has 30 cards: 27 cheap servants, then cheap, dear, cheap.
            var deck = Enumerable.Repeat(_defines[2], 27).Concat(new[] { _defines[2], _defines[3], _defines[2] }).ToArray();
            _self = _game.addPlayer(1, _defines[1], deck);
            _enemy = _game.addPlayer(2, _defines[1], deck);
            _table.setGame(_scene.main, _game, _self);
            _table.init();
            // The game runs as a task. runUntil watches it for a fault and Dispose waits for it to
            // complete.
            _run = _game.run();
        }

        /// <summary>
        /// Creates a card in the pool's local reference, gives it the type and properties, then
        /// registers the card and its skin with the pool.
        /// </summary>
        CardDefine define(CardPoolInfo info, string type, params (string name, object value)[] props)
        {
            _scene.card.createCard(_scene.card.getLocalCardPoolReference(info.cardPoolId), out CardDefine define, out var skin);
            define.type = type;
            foreach (var (name, value) in props)
                define.setProp(name, value);
            _scene.card.addCard(info.cardPoolId, define);
            _scene.card.addCardSkin(info.cardPoolId, skin);
            return define;
        }

        /// <summary>
        /// The local player gives up, so the game ends before the scene goes.
        /// </summary>
        public void Dispose()
        {
            _game.answers.answer(_self.id, new SurrenderResponse());
            // Steps the loop until the surrendered game's task completes, with 10 as the limit
            // passed to HostLoop. Only then is the context restored and the objects destroyed.
            HostLoop.runUntil(() => _run.IsCompleted, 10);
            SynchronizationContext.SetSynchronizationContext(_oldContext);
            UnityEngine.Object.DestroyImmediate(_root);
            _scene.Dispose();
        }

        /// <summary>
        /// A pointer event with no event system at a screen position. The over argument is the
        /// object the raycast reports as hit, used as a drop target.
        /// </summary>
        static PointerEventData pointer(Vector2 position, GameObject over = null)
        {
            var data = new PointerEventData(null) { position = position };
            data.pointerCurrentRaycast = new RaycastResult { gameObject = over };
            return data;
        }

        static readonly Vector2 _center = new Vector2(Screen.width / 2, Screen.height / 2);

        void runUntil(Func<bool> condition)
        {
            // A faulted game task also ends the wait, so the assert passes and the rethrow below
            // reports the engine's exception instead of a bare timeout.
            Assert.True(HostLoop.runUntil(() => condition() || _run.IsFaulted, 30));
            if (_run.IsFaulted)
                _run.GetAwaiter().GetResult();
        }

        /// <summary>
        /// The local player chooses in the table's start dialog, clicking the cards to replace, and
        /// accepts; the opponent answers the engine directly. Returns the local player's answer.
        /// </summary>
        InitReplaceResponse mulligan(params int[] replaced)
        {
            InitReplaceResponse response = null;
            // Keeps only the local player's InitReplaceResponse. Any other response leaves the
            // captured value unchanged.
            _game.answers.onResponse += r => response = r is InitReplaceResponse init && init.playerId == _self.id ? init : response;
            runUntil(() => _table.ui.StartDialog.isShowing);
            MulliganDialog dialog = _table.ui.StartDialog.getMulliganDialog();
            // The dialog must show the starting cards in the engine's order: item i shows init
            // card i.
            for (int i = 0; i < _self.getInit().count; i++)
                Assert.Equal(_self.getInit()[i], _table.getInitCard(dialog.getItem(i)));
            // Each listed index is clicked to mark that card for replacement. The dialog's private
            // accept button is then pressed through reflection.
            foreach (int index in replaced)
                ((IPointerClickHandler)dialog.getItem(index)).OnPointerClick(pointer(_center));
            ((UnityEngine.UI.Button)typeof(StartDialog).GetField("_acceptButton", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(_table.ui.StartDialog)).onClick.Invoke();
            // The opponent answers the engine directly, not through the table.
            _enemy.cmdInitReplace(_game);
            // Waits until the local turn has begun and the table shows four cards in hand.
            runUntil(() => _table.isLocalTurn && _table.table.SelfHandList.count == 4);
            return response;
        }

        /// <summary>
        /// Begins, moves and ends a drag all at one point, which acts as a drop there.
        /// </summary>
        static void drag(TableCard card, Vector2 to)
        {
            ((IBeginDragHandler)card).OnBeginDrag(pointer(to));
            ((IDragHandler)card).OnDrag(pointer(to));
            ((IEndDragHandler)card).OnEndDrag(pointer(to));
        }

        [Fact]
        public void CardIsPlayedAndAttacksThroughTheTable()
        {
            Card replaced = _self.getInit()[0];
            // Replacing item 0 must send exactly that card's id.
            Assert.Equal(new[] { replaced.id }, mulligan(0).cardsId);
            Assert.False(_table.ui.StartDialog.isShowing);
            Assert.Equal(_self.getHand().count, _table.table.SelfHandList.count);
            Assert.Equal(_enemy.getHand().count, _table.table.EnemyHandList.count);

            Card cheap = _self.getHand().First(c => c.getCost(_game) == 1);
            drag(_table.getHand(cheap).card, _center);
            // Waits until the engine has put the card on its field.
            runUntil(() => cheap.pile == _self.getField());
            // The view follows the engine as its animations play.
            Assert.Equal(0, _table.table.SelfField.Count);
            runUntil(() => _table.table.SelfField.Count == 1);
            Assert.Equal(cheap, _table.getCard(_table.table.SelfField[0]));
            Assert.False(_table.tryGetHand(cheap, out _));
            // The field servant's attack label shows the 1-cost servant's attack of 2.
            Assert.Equal("2", _table.table.SelfField[0].attackNumber.text);

            ((IPointerClickHandler)_table.table.TurnEndButton).OnPointerClick(pointer(_center));
            // After the turn-end button is clicked, waits until the engine asks the opponent to
            // act, then ends the opponent's turn.
            runUntil(() => _game.answers.getAllRequests().OfType<FreeActRequest>().Any(r => r.currentPlayerId == _enemy.id));
            _enemy.cmdTurnEnd(_game);
            // Back on the local turn the hand holds 4 again, one more than the 3 left after
            // playing.
            runUntil(() => _table.isLocalTurn && _table.table.SelfHandList.count == 4);

            // Dragging the servant and ending the drag over the enemy master's object is an
            // attack. Its 2 attack takes the master from 30 life to 28, first in the engine and
            // then on the table's label.
            Servant servant = _table.getServant(cheap);
            ((IDragHandler)servant).OnDrag(pointer(_center));
            ((IEndDragHandler)servant).OnEndDrag(pointer(_center, _table.table.EnemyMaster.gameObject));
            runUntil(() => _enemy.getMaster().getCurrentLife(_game) == 28);
            runUntil(() => _table.table.EnemyMaster.lifeNumber.text == "28");
        }

        [Fact]
        public void NextGameOnTheTableTakesItsOwnMulligan()
        {
            // An empty mulligan keeps the whole hand. The surrender ends the first game before
            // start builds a second one on the same table.
            mulligan();
            _game.answers.answer(_self.id, new SurrenderResponse());
            runUntil(() => _run.IsCompleted);
            start();
            // start replaced _game, so mulligan listens to the new game's answers and must report
            // the new game's first starting card.
            Assert.Equal(new[] { _self.getInit()[0].id }, mulligan(0).cardsId);
        }

        [Fact]
        public void UnusableHandCardIsRefusedWithItsReason()
        {
            mulligan();
            Card dear = _self.getHand().First(c => c.getCost(_game) == 5);
            // The 5-cost servant cannot be played yet. reason holds the engine's message before
            // translation.
            Assert.False(dear.isUsable(_game, _self, out string reason));

            // The table refuses the drop. Its error tip shows reason translated by the main
            // manager's language, the card stays in the hand pile, and its hand item is not left
            // out of the hand's alignment.
            drag(_table.getHand(dear).card, _center);
            Assert.True(_table.ui.ErrorTipText.gameObject.activeSelf);
            Assert.Equal(_scene.main.lang._(reason), _table.ui.ErrorTipText.text);
            Assert.Equal(_self.getHand(), dear.pile);
            Assert.True(_table.tryGetHand(dear, out HandItem hand));
            Assert.False(hand.ignoreAlign);
        }
    }
}
