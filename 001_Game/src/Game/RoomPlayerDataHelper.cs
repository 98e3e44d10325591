/*
 * Keeps a room player's loading state in its property bag as an int under one key, converting to
 * and from PlayerLoadState.
 */
using NitoriNetwork.Common;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using UnityEngine;

namespace Game
{
    public static class RoomPlayerDataHelper
    {
        public const string PROP_LOAD_STATE = "load_state";
        public static PlayerLoadState getLoadState(this IRoomPlayer playerData)
        {
            // A player whose property was never set reads as None instead of being fetched.
            if (!playerData.hasProp(PROP_LOAD_STATE))
                return PlayerLoadState.None;
            else
                return (PlayerLoadState)playerData.getProp<int>(PROP_LOAD_STATE);
        }

        public static void setLoadState(this IRoomPlayer playerData, PlayerLoadState val)
        {
            playerData.setProp(PROP_LOAD_STATE, (int)val);
        }
    }
}
