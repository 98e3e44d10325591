/*
 * Describes two kinds of loadable resource, a card pool file and a sound file, each giving its
 * resource type, an id and an async read of its raw bytes through the game's file manager.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// Bytes come from the card pool path resolved for the pack's reference, and the id is the
    /// pack's resource id.
    /// </summary>
    public class CardPoolFilePlan : ResourcePlan
    {
        public CardPoolInfoPack poolPack;

        public override ResourceType type => ResourceType.CardPool;
        public override string id => poolPack.GetResourceID();

        public CardPoolFilePlan(CardPoolInfoPack pool)
        {
            poolPack = pool;
        }

        public override async Task<byte[]> GetBytes(MainManager game)
        {
            return await game.fileManager.readBinaryFile(
                game.card.getCardPoolPath(poolPack.GetReference())
                );
        }
    }

    public class SoundPlan : ResourcePlan
    {
        private string _path;

        public SoundPlan(string path)
        {
            _path = path;
        }

        /// <summary>
        /// A null or empty path throws FileNotFoundException before any lookup, as does a file
        /// found in neither place.
        /// </summary>
        public override async Task<byte[]> GetBytes(MainManager game)
        {
            if (string.IsNullOrEmpty(_path))
                throw new FileNotFoundException();
            var file = game.fileManager;
            var soundPath = Path.Combine(game.card.soundDirName, _path);
            // The bundled file is read when it exists; otherwise the persistent copy is tried.
            if (file.isFileExist(soundPath))
            {
                return await file.readBinaryFile(soundPath);
            }
            else if (file.isPersistentFileExist(soundPath))
            {
                return await file.readPersistentBinaryFile(soundPath);
            }
            else
            {
                throw new FileNotFoundException();
            }
        }

        public override ResourceType type => ResourceType.Sound;
        /// <summary>
        /// Only the bare file name counts, so voice/hit.ogg gives the id hit.
        /// </summary>
        public override string id => Path.GetFileNameWithoutExtension(_path);
    }
}
