/*
 * Mirrors ReplayPlayerData as a MessagePack object with id, name and deck on keys 0 to 2. Both
 * conversions pass the deck array by reference rather than copying it.
 */
using System;
using MessagePack;
using TouhouCardEngine;

namespace Game.Replays {
    [Serializable]
    [MessagePackObject()]
    public class SerializableReplayPlayerData {

        [Key(0)]
        public int id;

        [Key(1)]
        public string name;

        [Key(2)]
        public DefineReference[] deck;

        public SerializableReplayPlayerData() { }

        public SerializableReplayPlayerData(ReplayPlayerData replayData) {
            id = replayData.id;
            name = replayData.name;
            deck = replayData.deck;
        }

        public ReplayPlayerData toData() {
            return new ReplayPlayerData {
                id = id,
                name = name,
                deck = deck,
            };
        }
    }
}
