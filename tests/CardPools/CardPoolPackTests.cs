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
    /// Images picked in the editor become the pool's own files when it is saved, and travel in
    /// its pack (.dcpp); an entry whose path leaves its folder is not written.
    /// </summary>
    public class CardPoolPackTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "cardpools-" + Guid.NewGuid().ToString("N"));
        private readonly string _pack = Path.Combine(Path.GetTempPath(), "pack-" + Guid.NewGuid().ToString("N") + ".dcpp");

        public void Dispose()
        {
            StandaloneFileBrowser.clearAnswers();
            File.Delete(_pack);
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Creates and saves a pool with one card whose skin shows the given image, then exports
        /// it to the pack.
        /// </summary>
        private async Task<long> exportPoolWithImage(CardManager card, string imageKey)
        {
            card.createCardPool(out CardPoolInfo info, out CardPool pool);
            card.createCard(card.getLocalCardPoolReference(info.cardPoolId), out var define, out var skin);
            card.addCard(info.cardPoolId, define);
            skin.imagePathKey = imageKey;
            card.addCardSkin(info.cardPoolId, skin);
            Assert.True((await card.saveCardPool(info)).success);
            StandaloneFileBrowser.queueAnswer(_pack);
            Assert.Equal(_pack, await card.exportCardPool(info));
            return info.cardPoolId;
        }

        /// <summary>
        /// An image picked from a file, as the editors pick it; returns its resource path.
        /// </summary>
        private async Task<string> pick(CardManager card, string file)
        {
            File.WriteAllBytes(file, new Texture2D(64, 64).EncodeToPNG());
            StandaloneFileBrowser.queueAnswer(file);
            return card.getResourcePath(await card.selectExternalImage());
        }

        [Fact]
        public async Task PickedImagesStayWithTheSavedPoolAfterTheirFilesAreGoneAndTravelInItsPack()
        {
            long id;
            using (var scene = new CardPoolScene(_dir))
            {
                // the pool's picture and a card's image picked for the source language, the pool saved, the picked files deleted
                var card = scene.card;
                card.createCardPool(out CardPoolInfo info, out CardPool pool);
                var poolRef = card.getLocalCardPoolReference(info.cardPoolId);
                card.createCard(poolRef, out var define, out var skin);
                card.addCard(info.cardPoolId, define);
                card.addCardSkin(info.cardPoolId, skin);
                card.setCardPoolImagePath(info, "SOURCE", await pick(card, Path.Combine(_dir, "picture.png")));
                card.setCardImagePath(poolRef, skin, "SOURCE", await pick(card, Path.Combine(_dir, "image.png")));
                Assert.True((await card.saveCardPool(info)).success);
                File.Delete(Path.Combine(_dir, "picture.png"));
                File.Delete(Path.Combine(_dir, "image.png"));
                id = info.cardPoolId;
            }
            using (var scene = new CardPoolScene(_dir))
            {
                // the game started again shows them; their pack imports into an empty data folder with them
                var card = scene.card;
                await card.loadAllCardPoolInfosAsync();
                var (info, _) = await card.getOrLoadCardPool(card.getLocalCardPoolReference(id));
                Assert.NotNull(await card.loadCardPoolImage(info));
                StandaloneFileBrowser.queueAnswer(_pack);
                Assert.Equal(_pack, await card.exportCardPool(info));
            }
            using (var target = new CardPoolScene())
            {
                var card = target.card;
                StandaloneFileBrowser.queueAnswer(_pack);
                Assert.True(await card.importCardPool());
                var poolRef = card.getLocalCardPoolReference(id);
                Assert.NotNull(await card.loadCardPoolImage(poolRef));
                Assert.NotNull(await card.loadCardImage(poolRef, card.getLocalCardPool(id).cardDefineList.Single().id, false));
            }
        }

        [Fact]
        public async Task PackEntryLeavingItsFolderIsNotWritten()
        {
            long id;
            using (var source = new CardPoolScene())
            {
                File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "evil.png"), new Texture2D(2, 2).EncodeToPNG());
                id = await exportPoolWithImage(source.card, "../evil.png");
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
