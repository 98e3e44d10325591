using System;
using System.IO;
using System.Threading.Tasks;
using BJSYGameCore;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using UnityEngine;

namespace Game
{
    public class PictureFilePlan : ResourcePlan
    {
        public string path;
        public override ResourceType type => ResourceType.texture;

        /// <summary>
        /// The id is the file name without its folder or extension, so a path of "cards/hero.png"
        /// gives "hero".
        /// </summary>
        public override string id => Path.GetFileNameWithoutExtension(path);

        public PictureFilePlan(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Resolves the path under the card texture folder and reads it from the regular file store
        /// first, then from the persistent store.
        /// </summary>
        public override async Task<byte[]> GetBytes(MainManager game)
        {
            if (path == null) throw new FileNotFoundException();
            var fm = game.fileManager;
            string path1 = Path.Combine(game.card.textureDirName, path);
            if (fm.isFileExist(path1))
            {
                return await fm.readBinaryFile(path1);
            }

            if (fm.isPersistentFileExist(path1))
            {
                return await fm.readPersistentBinaryFile(path1);
            }

            // Reached only when neither store has the file.
            throw new FileNotFoundException();
        }
    }
}
