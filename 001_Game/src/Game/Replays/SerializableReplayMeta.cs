/*
 * Mirrors ReplayMeta as a MessagePack object with four fields on fixed keys 0 to 3, and copies
 * each field across in both directions.
 */
using System;
using MessagePack;
using TouhouCardEngine;

namespace Game.Replays {
    [Serializable]
    [MessagePackObject()]
    public class SerializableReplayMeta {

        /// <summary>
        /// The key numbers define the binary layout, so renumbering or reusing a key makes
        /// previously saved replay meta load into the wrong fields.
        /// </summary>
        [Key(0)]
        public DefineReference playerAMasterDefRef;

        [Key(1)]
        public DefineReference playerBMasterDefRef;

        [Key(2)]
        public CardPoolInfoPack[] requiredCardPools;

        [Key(3)]
        public string name;

        public SerializableReplayMeta() { }

        public SerializableReplayMeta(ReplayMeta meta) {
            playerAMasterDefRef = meta.playerAMasterDefRef;
            playerBMasterDefRef = meta.playerBMasterDefRef;
            requiredCardPools = meta.requiredCardPools;
            name = meta.name;
        }

        public ReplayMeta toMeta() {
            return new ReplayMeta {
                playerAMasterDefRef = playerAMasterDefRef,
                playerBMasterDefRef = playerBMasterDefRef,
                requiredCardPools = requiredCardPools,
                name = name
            };
        }
    }
}
