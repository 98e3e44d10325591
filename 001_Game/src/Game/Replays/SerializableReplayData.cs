/*
 * Converts a ReplayData to a MessagePack-keyed form and back. The constructor wraps the option and
 * each player in their serializable types, and toData unwraps them again. The version, both player
 * ids and the response list pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game.Replays {
    /// <summary>
    /// Keys 0 to 5 fix the stored layout; keep them stable so saved replays still load.
    /// </summary>
    [Serializable]
    [MessagePackObject()]
    public class SerializableReplayData {

        [Key(0)]
        public int version;

        [Key(1)]
        public SerializableHearthstoneOption option;

        [Key(2)]
        public SerializableReplayPlayerData[] players;

        [Key(3)]
        public int playerAId;

        [Key(4)]
        public int playerBId;

        [Key(5)]
        public List<IResponse> responses;

        public SerializableReplayData() { }

        /// <summary>
        /// data.players must not be null, since Select on a null array throws.
        /// </summary>
        public SerializableReplayData(ReplayData data) {
            version = data.version;
            option = new SerializableHearthstoneOption(data.option);
            players = data.players.Select(p => new SerializableReplayPlayerData(p)).ToArray();
            playerAId = data.playerAId;
            playerBId = data.playerBId;
            // Assigns the same list instance, so later changes to either object's responses show
            // in the other; toData does the same in the other direction.
            responses = data.responses;
        }

        public ReplayData toData() {
            return new ReplayData {
                version = version,
                option = option.toOption(),
                players = players.Select(p => p.toData()).ToArray(),
                playerAId = playerAId,
                playerBId = playerBId,
                responses = responses,
            };
        }
    }
}
