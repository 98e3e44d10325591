/*
 * Builds a CardEngine game from a room's card pools and decks, shows it on the battle table and
 * runs it to the end. The four start methods differ in isPVE, _isRemote, whether this machine
 * answers AI players, and whether responses come from a replay. In Update each frame, requests are
 * answered by AIPlayer objects, by the queue of replayed or received responses, and in remote
 * games by a default answer once the local player's time runs out. In remote games, onResponse
 * sends responses from this machine to the room and onReceiveNetworkData queues those from others.
 * quitGame undoes the subscriptions startGame made and clears the game state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BJSYGameCore;
using Controllers;
using Game.BattleTable;
using Game.Replays;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 开始并管理一局游戏：本地、远程、PVE与回放
    /// </summary>
    public class GameManager : Manager
    {
        /// <summary>
        /// 游戏结束时，参数为胜者
        /// </summary>
        public event Action<Player[]> onGameFinished;
        /// <summary>
        /// 从游戏界面退出时
        /// </summary>
        public event Action onGameQuit;
        /// <summary>
        /// 一局游戏结束并离开游戏后
        /// </summary>
        public event Action onGameEnd;

        /// <summary>
        /// 与网络管理器共用的网络逻辑
        /// </summary>
        public NetworkingLogic nwLogic { get; set; }
        /// <summary>
        /// 当前游戏是否是PVE游戏
        /// </summary>
        public bool isPVE { get; private set; }
        /// <summary>
        /// 当前游戏中的本地玩家
        /// </summary>
        public Player localPlayer { get; private set; }
        /// <summary>
        /// 当前（或刚结束）的游戏
        /// </summary>
        public CardEngine game { get; private set; }

        [SerializeField]
        BattleTableManager _table;
        /// <summary>
        /// Filled only when this machine answers AI players; each one is updated every frame.
        /// </summary>
        readonly List<AIPlayer> _aiPlayers = new List<AIPlayer>();
        ReplayRecorder _recorder;
        /// <summary>
        /// 回放中或从房间收到的、还没有交给游戏的响应
        /// </summary>
        Queue<IResponse> _pendingResponses;
        /// <summary>
        /// quitGame reads this to undo the network and response subscriptions that startGame made
        /// for remote games.
        /// </summary>
        bool _isRemote;
        /// <summary>
        /// 远程游戏的超时由回答的那台机器计时：房间的选项，与本机玩家的询问（换牌或当前回合）开始的时间
        /// </summary>
        HearthstoneOption _remoteOption;
        /// <summary>
        /// -1 matches no turn, so the first answerLocalTimeout call starts the timer.
        /// </summary>
        int _timedTurn = -1;
        float _timedSince;

        MainManager main => InstanceFinder.findInstance<MainManager>(this);
        /// <summary>
        /// The BattleTableManager found on the first use is stored in _table.
        /// </summary>
        BattleTableManager table => _table != null ? _table : (_table = InstanceFinder.findInstance<BattleTableManager>(this));

        /// <summary>
        /// 本地玩家对房间中的每个AI玩家进行游戏，AI由本机回答
        /// </summary>
        public async Task startLocalGame(RoomData room)
        {
            isPVE = false;
            _isRemote = false;
            // The room's option goes to the game unchanged, timeouts included.
            await startGame(room, room.getOption(), localPlayerId(room), true);
        }

        /// <summary>
        /// 房间中每台机器运行同样的游戏，本机玩家（房主还有AI玩家）的响应经过房间发给其他玩家
        /// </summary>
        public async void startRemoteGame(RoomData room)
        {
            isPVE = false;
            _isRemote = true;
            // An async void method can't pass exceptions to its caller, so they are caught and
            // logged here.
            try
            {
                int localId = localPlayerId(room);
                // The game is started with timeouts of 0, and answerLocalTimeout times the local
                // player's requests from _remoteOption instead.
                _remoteOption = room.getOption();
                var option = room.getOption();
                option.timeoutForInitReplace = 0;
                option.timeoutForTurn = 0;
                // Only the room owner answers AI players, so each AI response comes from one
                // machine and reaches the others through onResponse.
                await startGame(room, option, localId, room.ownerId == localId);
            }
            catch (Exception e)
            {
                Debug.LogError($"开始远程游戏时出现异常：{e}");
            }
        }

        /// <summary>
        /// PVE闯关中的一场战斗，房间由PVE界面准备（本地玩家对AI，卡池含本次闯关生成的卡池）
        /// </summary>
        public async Task startPVEGame(RoomData room)
        {
            isPVE = true;
            _isRemote = false;
            await startGame(room, room.getOption(), localPlayerId(room), true);
        }

        /// <summary>
        /// 用回放记录的选项、卡组和响应重新进行那局游戏，从A玩家的视角观看
        /// </summary>
        public async void startReplayGame(ReplayData replay)
        {
            isPVE = false;
            _isRemote = false;
            try
            {
                var room = new RoomData();
                room.playerDataList.AddRange(replay.players.Select(p => p.toRoomData()));
                var option = replay.option;
                // Timeouts are zeroed so the recorded responses alone drive the replay.
                option.timeoutForInitReplace = 0;
                option.timeoutForTurn = 0;
                await startGame(room, option, replay.playerAId, false, replay.responses);
            }
            catch (Exception e)
            {
                Debug.LogError($"播放回放时出现异常：{e}");
            }
        }

        /// <summary>
        /// 在当前游戏的卡池（没有游戏时是本地卡池）与内置特效中找特效定义
        /// </summary>
        public Animations.AnimationDefine getAnimationDefine(DefineReference animRef)
        {
            if (animRef == null)
                return null;
            var cardManager = main.card;
            // While a game runs, the pool id is looked up among that game's pools; otherwise it is
            // looked up among the local pools.
            var poolRef = game != null ?
                cardManager.getCardPoolReferenceInEnv(animRef.cardPoolId, game.getOption().cardPools) :
                cardManager.getLocalCardPoolReference(animRef.cardPoolId);
            return main.anims.getAnimationDefine(poolRef, animRef.defineId);
        }

        /// <summary>
        /// 离开结束的游戏：收起战斗界面，回到主菜单
        /// </summary>
        public void quitGame()
        {
            if (game != null)
            {
                // Stops the recording if the game is quit before runGame has stopped it.
                if (_recorder != null && _recorder.isRecording)
                    _recorder.stopRecord();
                if (_isRemote)
                    nwLogic.onReceive -= onReceiveNetworkData;
                game.answers.onResponse -= onResponse;
            }
            var battle = table;
            if (battle != null)
            {
                battle.ui.GameResultDialog.onQuitButtonClicked -= quitGame;
                battle.ui.GameResultDialog.onSaveReplayButtonClicked -= onSaveReplayClicked;
                battle.setGame(main, null, null);
                battle.gameObject.SetActive(false);
            }
            _aiPlayers.Clear();
            // With game null, Update returns at once, and the null check in onReceiveNetworkData
            // drops late responses.
            _pendingResponses = null;
            game = null;
            localPlayer = null;
            var ui = main.ui;
            if (ui != null && ui.mainUI != null)
                ui.mainUI.display(ui.mainUI.MainMenu);
            InstanceFinder.findInstance<MainSceneCtrl>(this)?.menu.display();
            onGameQuit?.Invoke();
            // onGameQuit is raised first, then onGameEnd.
            onGameEnd?.Invoke();
        }

        /// <summary>
        /// 把这局的回放存进回放文件夹
        /// </summary>
        public async Task saveReplay()
        {
            // Replays have no recorder, so nothing is saved for them.
            if (_recorder == null)
                return;
            try
            {
                await main.replays.saveReplay(_recorder.meta, _recorder.replay);
            }
            catch (Exception e)
            {
                Debug.LogError($"保存回放失败：{e}");
            }
        }

        /// <summary>
        /// 用卡池中的定义建立游戏并加入房间的玩家，交给战斗界面后运行到结束。
        /// answerAI为真时本机回答AI玩家；replayResponses不为null时游戏按它们进行，不再记录回放。
        /// </summary>
        async Task startGame(RoomData room, HearthstoneOption option, int localId, bool answerAI, IEnumerable<IResponse> replayResponses = null)
        {
            var cardManager = main.card;
            var cardDefines = new List<CardDefine>();
            var buffDefines = new List<BuffDefine>();
            var ruleLogics = new List<GeneratedRuleLogic>();
            // Works on a copy of the option's pools; null gives an empty list.
            var pools = new List<ICardPoolReference>(option.cardPools ?? new CardPoolInfoPack[0]);
            // When the builtin pool is loaded, it comes first, so its defines are added before
            // those of the other pools.
            if (cardManager.tryGetCardPool(CardManager.builtinCardPoolReference, out _))
                pools.Insert(0, CardManager.builtinCardPoolReference);
            foreach (var poolRef in pools)
            {
                var (_, pool) = await cardManager.getOrLoadCardPool(poolRef);
                // A missing pool throws. startRemoteGame and startReplayGame log the exception;
                // startLocalGame and startPVEGame pass it to their callers.
                if (pool == null)
                    throw new InvalidOperationException($"卡池{poolRef.CardPoolID}不存在");
                cardDefines.AddRange(pool.cardDefineList);
                buffDefines.AddRange(pool.buffDefineList);
                ruleLogics.AddRange(pool.ruleLogicList);
            }

            var newGame = THHGame.create(option, cardDefines, buffDefines, ruleLogics);
            foreach (var playerData in room.playerDataList)
            {
                Deck deck = playerData.getDeck();
                // toDefRefArray(false) leaves out the master card, which is passed separately;
                // getDefine resolves each reference among the new game's defines.
                newGame.addPlayer(playerData.id, newGame.getDefine(deck.masterCardRef),
                    deck.toDefRefArray(false).Select(r => newGame.getDefine(r)));
            }
            game = newGame;
            // If localId isn't one of the game's players, the first player becomes the local
            // player.
            localPlayer = newGame.players.FirstOrDefault(p => p.id == localId) ?? newGame.players.First();
            _aiPlayers.Clear();
            if (answerAI)
            {
                _aiPlayers.AddRange(room.playerDataList.Where(p => p.type == RoomPlayerType.AI)
                    .Select(p => new AIPlayer(newGame, newGame.players.First(q => q.id == p.id))));
            }
            // Replay responses are queued in order; otherwise the queue starts empty and, in
            // remote games, fills from the network.
            _pendingResponses = new Queue<IResponse>(replayResponses ?? new IResponse[0]);
            _recorder = null;
            if (replayResponses == null)
            {
                _recorder = new ReplayRecorder();
                // A recording is made only for new games, not for replays.
                _recorder.startRecord(newGame, room, localPlayer.id);
            }
            if (_isRemote)
            {
                _timedTurn = -1;
                _timedSince = Time.realtimeSinceStartup;
                newGame.answers.onResponse += onResponse;
                nwLogic.onReceive += onReceiveNetworkData;
            }

            var battle = table;
            if (battle != null)
            {
                battle.gameObject.SetActive(true);
                battle.setGame(main, newGame, localPlayer);
                // In replays every card is shown face up.
                battle.canSeeAllCards = replayResponses != null;
                battle.init();
                battle.ui.GameResultDialog.setReplayButtonVisible(replayResponses == null);
                battle.ui.GameResultDialog.onQuitButtonClicked += quitGame;
                battle.ui.GameResultDialog.onSaveReplayButtonClicked += onSaveReplayClicked;
            }
            // runGame is async void and not awaited, so startGame returns as soon as the game
            // starts running.
            runGame(newGame);
        }

        void onSaveReplayClicked()
        {
            _ = saveReplay();
        }

        async void runGame(CardEngine runningGame)
        {
            try
            {
                await runningGame.run();
            }
            catch (Exception e)
            {
                Debug.LogError($"游戏运行时出现异常：{e}");
                return;
            }
            // If this game was quit or another started while it ran, no finish event is raised.
            if (game != runningGame)
                return;
            _recorder?.stopRecord();
            onGameFinished?.Invoke(runningGame.getWinners());
        }

        /// <summary>
        /// 每帧让AI回答询问，把回放或房间中的下一个响应在有询问接受它时交给游戏，远程游戏中替本机玩家回答超时的询问
        /// </summary>
        protected void Update()
        {
            if (game == null || game.isGameEnd())
                return;
            // Iterates over a snapshot, so changes to the list during an update don't break the
            // loop.
            foreach (var ai in _aiPlayers.ToArray())
                ai.update();
            while (_pendingResponses.Count > 0)
            {
                var next = (Response)_pendingResponses.Peek();
                // Stops at the first response that no open request accepts, keeping the queue
                // order: a response queued for turn 2 waits, and so does everything behind it,
                // while turn 1's request is still open.
                if (!game.answers.getAllRequests().OfType<Request>().Any(r => r.playersId.Contains(next.playerId) && r.isValidResponse(next.playerId, next)))
                    break;
                _pendingResponses.Dequeue();
                game.answers.answer(next.playerId, next);
            }
            if (_isRemote)
                answerLocalTimeout();
        }

        void answerLocalTimeout()
        {
            int turn = game.getTurnCount();
            // The timer restarts whenever the turn count changes. Turn 0 is the opening
            // card-replace phase and uses timeoutForInitReplace.
            if (turn != _timedTurn)
            {
                _timedTurn = turn;
                _timedSince = Time.realtimeSinceStartup;
            }
            float timeout = turn == 0 ? _remoteOption.timeoutForInitReplace : _remoteOption.timeoutForTurn;
            // A timeout of 0 or less turns timing off. With timeoutForTurn 60, the local player is
            // answered once 60 seconds have passed since the turn began.
            if (timeout <= 0 || Time.realtimeSinceStartup - _timedSince < timeout)
                return;
            // A FreeActRequest counts only during the local player's own turn; any other request
            // counts if the local player is among those asked.
            var request = game.answers.getAllRequests().OfType<Request>().FirstOrDefault(r => r.playersId.Contains(localPlayer.id) &&
                (!(r is FreeActRequest act) || act.currentPlayerId == localPlayer.id));
            if (request != null)
                game.answers.answer(localPlayer.id, request.getDefaultResponse());
        }

        /// <summary>
        /// 远程游戏中把本机回答的响应发给房间中的其他玩家
        /// </summary>
        void onResponse(IResponse response)
        {
            // Received responses answered through Update also raise this event, but their playerId
            // belongs to another machine, so they aren't sent back.
            if (response is Response r && (r.playerId == localPlayer.id || _aiPlayers.Any(ai => ai.player.id == r.playerId)))
                sendResponse(response);
        }

        async void sendResponse(IResponse response)
        {
            try
            {
                // A failed send is logged and not retried.
                await ((IClient)nwLogic).send<INetworkData>(new ResponseNetworkData { response = response });
            }
            catch (Exception e)
            {
                Debug.LogError($"发送响应时出现异常：{e}");
            }
        }

        Task onReceiveNetworkData(int clientId, object data)
        {
            if (data is ResponseNetworkData responseData && responseData.response != null)
                _pendingResponses?.Enqueue(responseData.response);
            return Task.CompletedTask;
        }

        int localPlayerId(RoomData room)
        {
            // The networked local player is used if it is in the room; otherwise the first non-AI
            // player is used, and First throws if there is none.
            var local = nwLogic?.localPlayer;
            if (local != null && room.getPlayer(local.id) != null)
                return local.id;
            return room.playerDataList.First(p => p.type != RoomPlayerType.AI).id;
        }
    }
}
