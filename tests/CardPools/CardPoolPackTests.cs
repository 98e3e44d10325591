using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Controllers;
using Game;
using SFB;
using UnityEngine;
using Xunit;

namespace Tests.CardPools
{
    /// <summary>
    /// The card-pool pack (.dcpp): a saved pool with a card image is exported and imported into
    /// another, empty data folder; an entry whose path leaves its folder is not written.
    /// </summary>
    public class CardPoolPackTests : IDisposable
    {
        private readonly string _pack = Path.Combine(Path.GetTempPath(), "pack-" + Guid.NewGuid().ToString("N") + ".dcpp");

        public void Dispose()
        {
            StandaloneFileBrowser.clearAnswers();
            File.Delete(_pack);
        }

        /// <summary>
        /// Creates and saves a pool with one card whose skin shows a 600x600 PNG (compressed to a
        /// JPG on save), then exports it to the pack. Returns the pool id and the saved image key.
        /// </summary>
        private async Task<(long id, string image)> exportPoolWithImage(CardPoolScene scene, string imageKey = null)
        {
            var card = scene.card;
            card.createCardPool(out CardPoolInfo info, out CardPool pool);
            var poolRef = card.getLocalCardPoolReference(info.cardPoolId);
            card.createCard(poolRef, out var define, out var skin);
            card.addCard(info.cardPoolId, define);
            var texture = new Texture2D(600, 600);
            skin.imagePathKey = imageKey ?? await card.saveImage(info.cardPoolId, texture, false);
            card.addCardSkin(info.cardPoolId, skin);
            Assert.True((await card.saveCardPool(info)).success);
            StandaloneFileBrowser.queueAnswer(_pack);
            Assert.Equal(_pack, await card.exportCardPool(info));
            return (info.cardPoolId, skin.imagePathKey);
        }

        [Fact]
        public async Task ExportedPackImportsPoolAndImageIntoEmptyDataFolder()
        {
            long id;
            string image;
            using (var source = new CardPoolScene())
            {
                (id, image) = await exportPoolWithImage(source);
                Assert.EndsWith(".jpg", image);
            }
            using (var target = new CardPoolScene())
            {
                StandaloneFileBrowser.queueAnswer(_pack);
                Assert.True(await target.card.importCardPool());

                var pool = target.card.getLocalCardPool(id);
                Assert.NotNull(pool);
                Assert.Single(pool.cardDefineList);
                Assert.Equal(image, pool.cardSkinList.Single().imagePathKey);
                var imagePath = Path.Combine(Application.persistentDataPath, target.card.textureDirName, image);
                var texture = new Texture2D(2, 2);
                Assert.True(texture.LoadImage(File.ReadAllBytes(imagePath)));
                Assert.Equal(512, texture.width);
            }
        }

        [Fact]
        public async Task PackEntryLeavingItsFolderIsNotWritten()
        {
            long id;
            using (var source = new CardPoolScene())
            {
                File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "evil.png"), new Texture2D(2, 2).EncodeToPNG());
                (id, _) = await exportPoolWithImage(source, "../evil.png");
            }
            using (var target = new CardPoolScene())
            {
                StandaloneFileBrowser.queueAnswer(_pack);
                Assert.True(await target.card.importCardPool());
                Assert.NotNull(target.card.getLocalCardPool(id));
                Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "evil.png")));
            }
        }
    }
}
