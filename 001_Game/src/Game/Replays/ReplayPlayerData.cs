/*
 * Stores a room player's id, name and deck as definition references for a replay, and rebuilds
 * room player data from them.
 */
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game.Replays {
    public class ReplayPlayerData {
        public int id;
        public string name;
        public DefineReference [] deck;

        public ReplayPlayerData() { }

        public ReplayPlayerData(RoomPlayerData data) {
            id = data.id;
            name = data.name;
            deck = data.getDeck().toDefRefArray(true);
        }

        public RoomPlayerData toRoomData() {
            // The rebuilt player is always typed as Guest, whatever type the recorded player had.
            RoomPlayerData data = new RoomPlayerData(
                id, name, RoomPlayerType.Guest);
            data.setDeck(new Deck(deck));
            return data;
        }
    }
}
