/*
 * Captures a game for replay. startRecord saves the room options, card pools and players into meta
 * and replay data, then appends each response the engine reports until stopRecord unhooks the
 * handler. startRecord must run before stopRecord, because stopRecord dereferences game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BJSYGameCore;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using UnityEngine.SceneManagement;

namespace Game.Replays {
    public class ReplayRecorder {
        public const int REPLAY_VERSION = 0;

        public void startRecord(CardEngine game, RoomData roomData, int localPlayerId) {
            if (game == null) throw new ArgumentNullException(nameof(game));

            this.game = game;

            var players = roomData.playerDataList.ToArray();

            // Player A is the local player and player B is the first other player. If either is
            // missing, FirstOrDefault yields null and the master card lookup below throws.
            var playerA = players.FirstOrDefault(p => p.id == localPlayerId);
            var playerB = players.FirstOrDefault(p => p.id != localPlayerId);
            
            meta = new ReplayMeta {
                playerAMasterDefRef = playerA.getDeck().masterCardRef,
                playerBMasterDefRef = playerB.getDeck().masterCardRef,
                requiredCardPools = roomData.getCardPools(),
                name = ReplayManager.getNowReplayFileName()
            };

            replay = new ReplayData {
                version = REPLAY_VERSION,
                option = roomData.getOption(),
                players = players.Select(p => new ReplayPlayerData(p)).ToArray(),
                playerAId = playerA.id,
                playerBId = playerB.id,
                responses = new List<IResponse>(),
            };

            game.answers.onResponse += onPlayerResponseCallback;
        }

        public void stopRecord() {
            game.answers.onResponse -= onPlayerResponseCallback;
            // Clearing game makes isRecording false; meta and replay stay readable after stopping.
            game = null;
        }

        void onPlayerResponseCallback(IResponse response) {
            replay.responses.Add(response);
        }

        public bool isRecording => game != null;
        CardEngine game { get; set; }
        
        public ReplayMeta meta { get; private set; }
        public ReplayData replay { get; private set; }
    }
}
