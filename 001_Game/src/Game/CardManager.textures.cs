/*
 * Manages card-pool images: it swaps pool and skin image keys for compressed copies, saves
 * textures as JPG or PNG resources, and resolves card, buff and pool sprites through their skins
 * and image paths down to loadResource, with a shared default sprite as fallback. Static helpers
 * downscale, resize and center-crop textures, and the PC file picker uses them to fit a chosen
 * file into a requested box, caching the sprite by file path. A second group walks effects and
 * action graphs through one shared FindReferenceContext to collect the card defines that node
 * default values point to, including those reached through buff effects. The remaining static
 * methods upgrade old card data in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using UnityEngine;
using BJSYGameCore;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using TouhouCardEngine.Interfaces;
using MukioI18n;
using Controllers;
using UI;
using TouhouHeartstone;
using SFB;

using ResourceType = TouhouCardEngine.ResourceType;
using Object = UnityEngine.Object;

namespace Game
{
    public partial class CardManager : Manager
    {
        /// <summary>
        /// Replaces the pool's cover image key and every card and buff skin image key with the key
        /// returned by getCompressedImagePath, awaiting each one in turn so only one image is saved
        /// at a time; the objects passed in are changed in place.
        /// </summary>
        public async Task fixLargeImage(CardPoolInfo cardPoolInfo, CardPool cardPool)
        {
            long cardPoolId = cardPoolInfo.cardPoolId;
            ICardPoolReference cardPoolRef = getLocalCardPoolReference(cardPoolId);
            Dictionary<string, string> replacedImages = new Dictionary<string, string>();
            // Builds the compressed path for one key and tries to save it; if saveImageFromPath
            // reports failure the old key is kept, so a failed save never leaves a skin pointing
            // at an image that was not written.
            async Task<string> getCompressedImagePath(
                List<LocalizedResource> localizedResources, string imagePathKey)
            {
                // A skin or pool with no image has nothing to compress.
                if (string.IsNullOrEmpty(imagePathKey))
                    return imagePathKey;
                var path = CardPool.compressGeneratedImagePath(cardPoolId, localizedResources, imagePathKey);
                if (!await saveImageFromPath(cardPoolId, path, true))
                {
                    path = imagePathKey;
                }
                // Records which old key each returned path came from; when the save failed, the
                // entry maps the key to itself.
                replacedImages[path] = imagePathKey;
                return path;
            }

            cardPoolInfo.imageResPathKey = await getCompressedImagePath(cardPoolInfo.localizedResources,
                cardPoolInfo.imageResPathKey);
            foreach (var skin in cardPool.cardSkinList)
                skin.imagePathKey = await getCompressedImagePath(cardPool.localizedResourceList, skin.imagePathKey);
            foreach (var skin in cardPool.buffSkinList)
                skin.imagePathKey = await getCompressedImagePath(cardPool.localizedResourceList, skin.imagePathKey);
        }

        /// <summary>
        /// 保存图片。默认以jpg格式保存
        /// </summary>
        public Task<string> saveImage(long cardPoolId, Texture2D texture, bool saveAsJpg = true, int jpgQuality = 90)
        {
            //Texture => jpeg
            if (saveAsJpg)
            {
                // JPG has no alpha channel, so each pixel is flattened first: it is blended toward
                // (0,0,0) by its transparency and made opaque. With alpha 255 the blend factor is
                // 0 and the color is kept; with alpha 0 it is 1 and the pixel becomes black; with
                // alpha 128 it is about 0.5.
                var colors = texture.GetPixels32();
                Color32 white = new Color32(0, 0, 0, 1);
                for (int i = 0; i < colors.Length; i++)
                {
                    Color32 color = colors[i];
                    color = Color32.Lerp(color, white, 1 - color.a / 255f);
                    color.a = 255;
                    colors[i] = color;
                }

                // Writes the flattened pixels back into the caller's texture, so after a JPG save
                // the passed texture itself has lost its alpha.
                texture.SetPixels32(colors);
                texture.Apply();
            }

            byte[] bytes = saveAsJpg ? texture.EncodeToJPG(jpgQuality) : texture.EncodeToPNG();
            string ext = saveAsJpg ? "jpg" : "png";
            // The returned task yields whatever string saveResourceBytes produces for these bytes
            // under the texture resource type.
            return saveResourceBytes(cardPoolId, bytes, ResourceType.texture, ext);
        }

        /// <summary>
        /// 加载卡牌图片，非静态方法
        /// </summary>
        /// <param name="define">定义</param>
        /// <param name="fallbackDefault">如果加载失败，是否按照卡牌类型提供默认的卡图</param>
        /// <returns>卡牌图片</returns>
        public Task<Sprite> loadCardImage(CardDefine define, bool fallbackDefault = true)
        {
            // Finds the pool the define belongs to and goes on by id, so the image comes from the
            // skin chosen in that pool, not from the define itself.
            var cardPoolRef = getCardPoolReferenceOfCard(define);
            return loadCardImage(cardPoolRef, define.id, fallbackDefault);
        }

        public Task<Sprite> loadCardImage(ICardPoolReference cardPoolRef, int cardId, bool fallbackDefault = true)
        {
            // getCardSkin picks the skin for this id; a null result ends in the default sprite in
            // the next overload.
            CardSkinData skin = getCardSkin(cardPoolRef, cardId);
            return loadCardImage(cardPoolRef, skin, fallbackDefault);
        }

        public Task<Sprite> loadCardImage(ICardPoolReference cardPoolRef, CardSkinData skin,
            bool fallbackDefault = true)
        {
            // Computed first so both early returns give the same result: the default sprite when
            // fallbackDefault is true, otherwise null.
            Sprite defaultImage = fallbackDefault ? getDefaultSprite() : null;
            if (cardPoolRef == null)
                return Task.FromResult(defaultImage);
            if (skin == null)
                return Task.FromResult(defaultImage);
            string imagePath = getCardImagePath(cardPoolRef, skin);
            return loadImage(cardPoolRef, imagePath, fallbackDefault);
        }

        public Task<Sprite> loadBuffImage(BuffDefine define, bool fallbackDefault = true)
        {
            var cardPoolRef = getCardPoolReferenceOfBuff(define);
            return loadBuffImage(cardPoolRef, define.id, fallbackDefault);
        }

        public Task<Sprite> loadBuffImage(ICardPoolReference cardPoolRef, int buffId, bool fallbackDefault = true)
        {
            // Uses the buff's default skin; there is no overload that chooses another buff skin by
            // id.
            var skin = getDefaultBuffSkin(cardPoolRef, buffId);
            return loadBuffImage(cardPoolRef, skin, fallbackDefault);
        }

        public Task<Sprite> loadBuffImage(ICardPoolReference cardPoolRef, BuffSkin skin, bool fallbackDefault = true)
        {
            // Same fallback rule as for cards: a missing pool reference or skin yields the default
            // sprite, or null when fallbackDefault is false.
            Sprite defaultImage = fallbackDefault ? getDefaultSprite() : null;
            if (cardPoolRef == null)
                return Task.FromResult(defaultImage);
            if (skin == null)
                return Task.FromResult(defaultImage);
            string imagePath = getBuffImagePath(cardPoolRef, skin);
            return loadImage(cardPoolRef, imagePath, fallbackDefault);
        }

        public Task<Sprite> loadCardPoolImage(ICardPoolReference cardPoolRef)
        {
            // A pool reference with no known info gives a null sprite rather than the default
            // sprite.
            CardPoolInfo cardPoolInfo = getCardPoolInfo(cardPoolRef);
            if (cardPoolInfo == null)
                return Task.FromResult<Sprite>(null);
            return loadCardPoolImage(cardPoolInfo);
        }

        public Task<Sprite> loadCardPoolImage(CardPoolInfo cardPoolInfo)
        {
            string imagePath = getCardPoolImagePath(cardPoolInfo);
            // The CardPoolInfo is itself passed as the pool reference, and fallback is off, so a
            // missing cover image gives null instead of the default card picture.
            return loadImage(cardPoolInfo, imagePath, false);
        }

        /// <summary>
        /// 加载图片，提供默认图片路径则提供默认图片。
        /// </summary>
        public Task<Sprite> loadImage(ICardPoolReference cardPoolRef, string imagePath, bool fallbackDefault = true)
        {
            // A null path returns null even when fallbackDefault is true; only a failed load of a
            // real path can produce the default sprite.
            if (imagePath == null)
                return Task.FromResult<Sprite>(null);
            Sprite defaultImage = fallbackDefault ? getDefaultSprite() : null;
            return loadResource(cardPoolRef, ResourceType.texture, imagePath, defaultImage);
        }

        public string getExternalImageDirectory()
        {
            return getExternalResourceDirectory(ResourceType.texture);
        }

        public string getExternalImagePath(string path)
        {
            return getExternalResourcePath(ResourceType.texture, path);
        }

        public bool isExternalImageExists(string path)
        {
            // Checks the resolved path under the external texture directory, not the raw path
            // passed in.
            return game.fileManager.isFileExist(getExternalImagePath(path));
        }

        public Sprite getDefaultSprite()
        {
            // Stays null until onAwake_Sprite has finished its asynchronous load, so early callers
            // get null as their fallback.
            return _defaultImage;
        }

        public void setDefaultImagePath(string path)
        {
            // Only changes the path onAwake_Sprite would load; a default sprite that has already
            // been created is not reloaded.
            _defaultImagePath = path;
        }

        public string getDefaultImagePath()
        {
            return _defaultImagePath;
        }

        /// <summary>
        /// Returns the SHA-256 digest as lowercase hex, two characters per byte, so the string is
        /// always 64 characters; the static provider is shared by all callers.
        /// </summary>
        public static string calcHashString(byte[] bytes)
        {
            var hashBytes = _hashProvider.ComputeHash(bytes);
            return string.Join(string.Empty, Array.ConvertAll(hashBytes, b => b.ToString("x2")));
        }

        public static bool isHashNamedImage(string imagePath)
        {
            // The extension check is case-sensitive and accepts only ".jpg" and ".png", so a
            // hash-named ".JPG" or ".jpeg" file does not count.
            return isHashNamedResource(imagePath) &&
                   (imagePath.EndsWith(".jpg") || imagePath.EndsWith(".png"));
        }

        /// <summary>
        /// Halves the texture repeatedly by averaging each 2x2 block into one pixel, stopping as
        /// soon as either side is no longer larger than its limit, and reports the number of
        /// halvings in times. Odd sizes drop their last row or column, since integer division
        /// rounds down.
        /// </summary>
        private static Texture2D RapidDownscale(Texture2D texture, int maxWidth, int maxHeight, out int times)
        {
            times = 0;
            // Both sides must exceed their limits to halve again, which keeps the result at least
            // as large as the limits on the tighter side.
            while (texture.width > maxWidth && texture.height > maxHeight)
            {
                times++;
                var halved = new Texture2D(texture.width / 2, texture.height / 2);
                for (int y = 0; y < halved.height; y++)
                {
                    for (int x = 0; x < halved.width; x++)
                    {
                        int left = x * 2;
                        int bottom = y * 2;
                        int right = left + 1;
                        int top = bottom + 1;
                        Color color = texture.GetPixel(left, bottom) / 4f + texture.GetPixel(right, bottom) / 4f +
                                      texture.GetPixel(left, top) / 4f + texture.GetPixel(right, top) / 4f;
                        halved.SetPixel(x, y, color);
                    }
                }

                texture = halved;
            }

            return texture;
        }

        public static Texture2D ResizeImage(Texture2D original, int maxWidth, int maxHeight)
        {
            // The scale is the smaller of the two size ratios, so the image is shrunk until it
            // covers the box rather than fitting inside it; a zero limit turns its ratio into 1.
            // Example: 2000x1000 into 500x500 gives ratios 4 and 2, scale 2, and a 1000x500
            // result.
            float widthRatio = maxWidth == 0 ? 1f : (float)original.width / maxWidth;
            float scale = Math.Min(maxHeight == 0 ? 1f : (float)original.height / maxHeight, widthRatio);
            // Images already no larger than the box on their tighter side are returned as they
            // are, never enlarged.
            if (scale <= 1f)
                return original;
            // For large scales, cheap halving runs first with twice the limits, leaving room for
            // the bilinear pass. Example: 4096x4096 into 512x512 has scale 8; halving stops at
            // 1024x1024 with times 2, scale becomes 8/4 = 2, and the bilinear pass gives 512x512.
            if (scale >= 2f)
            {
                original = RapidDownscale(original, maxWidth * 2, maxHeight * 2, out int times);
                while (times-- > 0)
                {
                    scale /= 2f;
                }
            }

            // Dividing by the remaining scale gives the final size, truncated to whole pixels.
            var resized = new Texture2D((int)(original.width / scale), (int)(original.height / scale));
            for (int y = 0; y < resized.height; y++)
            {
                for (int x = 0; x < resized.width; x++)
                {
                    // Samples with normalized coordinates, so the bilinear read spans the whole
                    // source regardless of its pixel size.
                    Color color = original.GetPixelBilinear((float)x / resized.width, (float)y / resized.height);
                    resized.SetPixel(x, y, color);
                }
            }

            // Apply uploads the pixels set above; the returned texture is a new object, while the
            // unchanged case returns the caller's own texture.
            resized.Apply();
            return resized;
        }

        public static Texture2D CropImage(Texture2D image, int x, int y, int w, int h)
        {
            // A negative offset is moved to 0 and the width or height is cut by the same amount,
            // so the crop keeps its right or top edge.
            if (x < 0)
            {
                w += x;
                x = 0;
            }

            if (y < 0)
            {
                h += y;
                y = 0;
            }

            // The crop is then clipped to the image bounds, so the result can be smaller than the
            // w and h requested.
            if (x + w > image.width)
                w = image.width - x;
            if (y + h > image.height)
                h = image.height - y;
            var cropped = new Texture2D(w, h);
            for (int row = 0; row < h; row++)
            {
                for (int col = 0; col < w; col++)
                {
                    cropped.SetPixel(col, row, image.GetPixel(col + x, row + y));
                }
            }

            cropped.Apply();
            return cropped;
        }

        public static Texture2D ResizeAndCropImage(Texture2D image, int maxWidth, int maxHeight)
        {
            var resized = ResizeImage(image, maxWidth, maxHeight);
            // Centers the crop on the resized image. Example: a 1000x500 image into 500x500 crops
            // from x 250, y 0. An image already smaller than the box, say 300x200, gets offsets
            // -100 and -150, and the clamping in CropImage leaves the whole 300x200 image.
            return CropImage(resized, (resized.width - maxWidth) / 2, (resized.height - maxHeight) / 2, maxWidth, maxHeight);
        }

        private async void onAwake_Sprite()
        {
            // Runs as async void, so nothing waits for it; until the texture arrives the default
            // sprite stays null.
            if (_defaultImage == null)
            {
                var texture = await getManager<THHResourceManager>().loadTexture(_defaultImagePath, null, null);
                // The sprite rect is fixed at 512x512 from the corner, centered pivot, 100 pixels
                // per unit, whatever the texture's real size.
                _defaultImage = Sprite.Create(texture, new Rect(0, 0, 512, 512), new Vector2(0.5f, 0.5f), 100);
            }
        }

        private Task<Sprite> selectExternalImageForPC(int width, int height)
        {
            var tcs = new TaskCompletionSource<Sprite>();
            var filters = new[] { new ExtensionFilter("Image Files", new[] { "png", "jpg" }) };
            // Opens a blocking native file dialog limited to png and jpg, with single selection.
            string[] paths = StandaloneFileBrowser.OpenFilePanel("", "", filters, false);
            // A cancelled dialog, a missing file or an undecodable file each end in a completed
            // task with a null sprite, not an exception.
            if (paths == null || paths.Length < 1)
            {
                Debug.Log("没有选择文件");
                return Task.FromResult<Sprite>(null);
            }

            string path = paths[0];
            if (!File.Exists(path))
            {
                Debug.Log("选择的文件 " + path + " 不存在");
                return Task.FromResult<Sprite>(null);
            }

            // The cache key is the file path alone, so picking the same file again returns the
            // sprite fitted the first time, even when width and height now differ.
            Sprite sprite = getResourceFromCache<Sprite>(path);
            if (sprite == null)
            {
                try
                {
                    // The 2x2 size is only a placeholder; LoadImage resizes the texture to the
                    // decoded image.
                    var texture = new Texture2D(2, 2);
                    if (!texture.LoadImage(File.ReadAllBytes(path)))
                    {
                        Debug.Log("文件 " + path + " 读取出错");
                        return Task.FromResult<Sprite>(null);
                    }

                    // Resizes to cover the requested box and crops the center, so the sprite is at
                    // most width by height.
                    var fitted = ResizeAndCropImage(texture, width, height);
                    sprite = Sprite.Create(fitted, new Rect(0, 0, fitted.width, fitted.height), Vector2.one * 0.5f);
                    addResourceToCache(path, sprite);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    // Unexpected errors are logged and also returned as a faulted task, so
                    // awaiting callers see the exception.
                    return Task.FromException<Sprite>(e);
                }
            }

            tcs.SetResult(sprite);
            return tcs.Task;
        }

        private Sprite createSprite(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return null;
            // LoadImage replaces the 512x512 starting size with the decoded image size, and the
            // sprite then covers the whole texture.
            var texture = new Texture2D(512, 512);
            texture.LoadImage(bytes);
            return createSprite(texture);
        }

        private Sprite createSprite(Texture2D texture)
        {
            if (texture == null)
                return null;
            // The rect covers the full texture and the pivot is the center.
            return Sprite.Create(texture, new Rect(Vector2.zero, new Vector2(texture.width, texture.height)), Vector2.one * 0.5f);
        }

        public string textureDirName => _textureDirName;
        public string editorTextureDirName => _editorTextureDirName;

        private Dictionary<string, CardPoolInfo> _localCardPoolInfoDict = new Dictionary<string, CardPoolInfo>();
        private Dictionary<ICardPoolReference, CardPool> _localCardPoolDict = new Dictionary<ICardPoolReference, CardPool>();
        private Dictionary<string, CardPoolInfo> _cachedCardPoolInfoDict = new Dictionary<string, CardPoolInfo>();
        private Dictionary<ICardPoolReference, CardPool> _cachedCardPoolDict = new Dictionary<ICardPoolReference, CardPool>();

        [SerializeField] private string _cardPoolFilePostfix = "ddcp";
        [SerializeField] private string _cardPoolDirName = "CardPools";
        [SerializeField] private string _editorCardPoolDirName = "ExternalData/CardPools";
        /// <summary>
        /// Pool ids held in serialized fields; their values can be changed in the Unity inspector.
        /// </summary>
        [SerializeField] private long[] _standardCardPoolsId = {1};
        [SerializeField] private long[] _hiddenCardPoolsId = {2};

        private readonly string[] _effectTypeNames = {"主动效果", "被动效果", "事件效果", "光环效果"};

        /// <summary>
        /// Keyed by card pool id; each entry pairs an I18n instance with an array of cultures.
        /// </summary>
        private Dictionary<long, (I18n, CultureInfo[])> cardPoolI18nDict = new Dictionary<long, (I18n, CultureInfo[])>();
        [SerializeField] private string editorCardPoolMoDirectory = "ExternalData/i18n/cards";
        [SerializeField] private string cardPoolMoDirectory = "i18n/cards";
        [SerializeField] private string cardPoolMoPrefixClassic = "classic";
        private Dictionary<string, KeywordInfo> keywordInfos = new Dictionary<string, KeywordInfo>();
        /// <summary>
        /// Holds resources such as sprites from the external image picker, keyed by source path.
        /// </summary>
        private Dictionary<string, Object> _externalResourcesCacheDict = new Dictionary<string, Object>();
        private Dictionary<string, Sprite> _soundSpriteDict = new Dictionary<string, Sprite>();
        [SerializeField] private string _soundDirName = "Sounds";
        [SerializeField] private string _opusExtension = "ogg";
        [SerializeField] private float _maxSoundDuration = 10f;
        [SerializeField] private long _maxSoundSize = 131072;
        [SerializeField] private string _textureDirName = "Textures";
        [SerializeField] private string _editorTextureDirName = "ExternalData/Textures";
        /// <summary>
        /// Path loaded by onAwake_Sprite to build the default sprite; it can be changed with
        /// setDefaultImagePath.
        /// </summary>
        [SerializeField] private string _defaultImagePath = "Textures/DrBoom.png";

        /// <summary>
        /// Maps English card tag keys to their Chinese display names.
        /// </summary>
        static readonly Dictionary<string, string> _cardTagNames = new Dictionary<string, string>
        {
            {"Fairy", "妖精"},
            {"Machine", "机械"},
            {"Demon", "恶魔"},
            {"Element", "元素"},
            {"Beast", "妖兽"},
            {"God", "神明"},
            {"Ghost", "幽灵"},
        };

        public static readonly CardPoolReference builtinCardPoolReference = new CardPoolReference(0, 0);
        /// <summary>
        /// Shared by every calcHashString call.
        /// </summary>
        private static SHA256 _hashProvider = SHA256.Create();

        /// <summary>
        /// Walks a node default value recursively: single references are inspected, list items and
        /// both sides of a pair are walked again, and values of any other type are ignored.
        /// </summary>
        private void iterateFindCardDefineReferenceInObject(object obj, ref FindReferenceContext frc)
        {
            switch (obj)
            {
                case DefineReference defRef:
                    inspectFindCardDefineReference(defRef, ref frc);
                    break;
                case IList list:
                {
                    foreach (object item in list)
                    {
                        iterateFindCardDefineReferenceInObject(item, ref frc);
                    }
                }
                    break;
                case Pair pair:
                    iterateFindCardDefineReferenceInObject(pair.key, ref frc);
                    iterateFindCardDefineReferenceInObject(pair.value, ref frc);
                    break;
            }
        }

        /// <summary>
        /// Adds the card define a reference points to, resolving its pool within frc.cardPoolSet.
        /// Buff references, unknown defines, duplicates, master cards and the define being searched
        /// from are all skipped.
        /// </summary>
        private void inspectFindCardDefineReference(DefineReference defRef, ref FindReferenceContext frc)
        {
            if (defRef is BuffReference)
                return;
            var cardPoolRef = getCardPoolReferenceInEnv(defRef.cardPoolId, frc.cardPoolSet);
            var def = getCardDefine(cardPoolRef, defRef.defineId);
            if (def == null || frc.cardDefines.Contains(def))
                return;
            if (CardDefineHelper.isMaster(def) || def == frc.define)
                return;
            frc.cardDefines.Add(def);
        }

        /// <summary>
        /// Checks the effect's graph and then each property whose value is directly a
        /// DefineReference; references nested in lists inside properties are not walked here.
        /// </summary>
        private void inspectFindCardDefineReference(GeneratedEffect effect, ref FindReferenceContext frc)
        {
            if (effect == null)
                return;
            inspectFindCardDefineReference(effect.graph, ref frc);
            foreach (var keyValuePair in effect.propDict)
                if (keyValuePair.Value is DefineReference defRef)
                    inspectFindCardDefineReference(defRef, ref frc);
        }

        /// <summary>
        /// Each graph is visited once per context; the checkedGraphs set also stops endless
        /// recursion when buff effects lead back to a graph already being walked.
        /// </summary>
        private void inspectFindCardDefineReference(ActionGraph actionGraph, ref FindReferenceContext frc)
        {
            if (frc.checkedGraphs.Contains(actionGraph))
                return;
            frc.checkedGraphs.Add(actionGraph);
            foreach (var node in actionGraph.nodes)
            {
                // Only action nodes with a define reference are read, and only their input default
                // values, not values arriving through connections.
                if (!(node is ActionNode actionNode) || actionNode.defineRef == null)
                    continue;
                foreach (var input in actionNode.inputPorts)
                {
                    string portName = input.name;
                    // Ports that are not ValueInput use parameter index -1, the plain port lookup.
                    int paramIndex = input is ValueInput paramPort ? paramPort.paramIndex : -1;
                    object obj = actionNode.getInputDefaultValue(portName, paramIndex);
                    if (obj == null)
                        continue;
                    var valueType = NodeValueTypeHelper.getNodeValueType(input.define.type);
                    // The port's declared value type decides whether the default value is walked
                    // as buff references or card references; other types are skipped.
                    switch (valueType.type)
                    {
                        case ActionNodeValueType.buffReference:
                            iterateFindBuffDefineReferenceInObject(obj, ref frc);
                            break;
                        case ActionNodeValueType.cardReference:
                            iterateFindCardDefineReferenceInObject(obj, ref frc);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Same recursive walk as the card version, but any DefineReference found is treated as a
        /// buff reference.
        /// </summary>
        private void iterateFindBuffDefineReferenceInObject(object obj, ref FindReferenceContext frc)
        {
            switch (obj)
            {
                case DefineReference defRef:
                    inspectFindBuffDefineReference(defRef, ref frc);
                    break;
                case IList list:
                {
                    foreach (object item in list)
                    {
                        iterateFindBuffDefineReferenceInObject(item, ref frc);
                    }
                }
                    break;
                case Pair pair:
                    iterateFindBuffDefineReferenceInObject(pair.key, ref frc);
                    iterateFindBuffDefineReferenceInObject(pair.value, ref frc);
                    break;
            }
        }

        /// <summary>
        /// The buff itself is not collected; its effects are walked so that cards referenced from
        /// inside the buff still reach frc.cardDefines. A buff that cannot be found adds nothing.
        /// </summary>
        private void inspectFindBuffDefineReference(DefineReference buffRef, ref FindReferenceContext frc)
        {
            var cardPoolRef = getCardPoolReferenceInEnv(buffRef.cardPoolId, frc.cardPoolSet);
            if (tryGetBuffDefine(cardPoolRef, buffRef.defineId, out var buffDefine))
            {
                foreach (var effect in buffDefine.effectList)
                {
                    inspectFindCardDefineReference(effect, ref frc);
                }
            }
        }

        internal static void upgradeNothing()
        {
        }

        internal static void upgradeActiveEntryTargets(ActiveEntryNode activeEntry)
        {
            // Target checkers with no target type are given "Servant".
            foreach (var targetChecker in activeEntry.targetCheckerList)
            {
                if (string.IsNullOrEmpty(targetChecker.targetType))
                    targetChecker.targetType = "Servant";
            }

            ActionGraph graph = activeEntry.graph;
            // Collected into an array first because disconnect changes graph.connections while the
            // loop runs.
            var invalidConnections = graph.connections.OfType<InvalidNodeConnection>()
                .Where(c => c.srcNodeId == activeEntry.id && c.srcPortName == "目标卡牌")
                .ToArray();
            ValueOutput targetOutput = activeEntry.getOutputPort<ValueOutput>(ActiveEntryNode.getTargetPortName(0));
            foreach (var connection in invalidConnections)
            {
                Node destNode = THHActionGraph.findNodeById(graph, connection.destNodeId);
                IPort destPort;
                // A negative parameter index means the connection went to a plain input port;
                // otherwise it went to a parameter port with that index.
                if (connection.destParamIndex < 0)
                    destPort = destNode.getInputPort(connection.destPortName);
                else
                    destPort = destNode.getParamInputPort(connection.destPortName, connection.destParamIndex);
                // Each invalid connection is reconnected from target port 0 when both ends exist
                // and is removed in every case, so a link whose end can't be found is dropped.
                if (targetOutput != null && destPort != null)
                    graph.connect(targetOutput, destPort);
                graph.disconnect(connection);
            }
        }

        /// <summary>
        /// Replaces an obsolete constant node by copying its value into the default value of every
        /// input it fed, then removing the node; the animation reference step after the loop runs
        /// whether or not a node was replaced.
        /// </summary>
        internal static void upgradeObsoleteConstNode(ActionNode action)
        {
            if (action.defineRef == null)
                return;
            foreach (var pair in EffectEditorLibrary.obsoleteConstNodeDict)
            {
                if (ActionReferenceHelper.isBuiltinReference(action.defineRef, pair.Key))
                {
                    // The constant's first value output carries its connections; only ValueInput
                    // destinations receive the copied value.
                    ValueOutput output = action.getOutputPorts<ValueOutput>().FirstOrDefault();
                    string inputName = pair.Value;
                    foreach (NodeConnection connection in output.connections)
                    {
                        IPort destPort = connection.destination;
                        if (destPort is ValueInput destInput)
                        {
                            object value = action.getInputDefaultValue(inputName);
                            // When the constant has no stored value, the key picks a default of
                            // matching type; keys not listed leave the value null.
                            if (value == null)
                            {
                                switch (pair.Key)
                                {
                                    case 112001:
                                        value = false;
                                        break;
                                    case 112003:
                                        value = 0;
                                        break;
                                    case 112006:
                                        value = string.Empty;
                                        break;
                                    case 103002:
                                        value = new DefineReference(0, 0);
                                        break;
                                    case 106002:
                                        value = new BuffReference(0, 0);
                                        break;
                                }
                            }
                            else if (pair.Key == 106002 && value is DefineReference defRef)
                            {
                                // For this key an old DefineReference is converted to a
                                // BuffReference with the same pool and define ids.
                                value = new BuffReference(defRef.cardPoolId, defRef.defineId);
                            }

                            destPort.node.setInputDefaultValue(destInput.name, destInput.paramIndex, value);
                        }
                    }

                    // The node is removed after all its connections are handled, and the loop
                    // stops since one node matches at most one key here.
                    action.graph.removeNode(action);
                    break;
                }
            }

            // Moves the editor animation reference from an input default value to a node property,
            // keeping the same string.
            string animationRef = action.getInputDefaultValue<string>("EDITOR_ANIMATION_REF");
            if (animationRef != null)
            {
                action.removeInputDefaultValue("EDITOR_ANIMATION_REF", -1);
                action.setProp("EDITOR_ANIMATION_REF", animationRef);
            }
        }

        private static void upgradeCardDefineSelect(ref UpgradeContext context)
        {
            // Reads the stored select value as an int and writes the matching type name to "type";
            // any value not listed becomes "Spell". The old "select" value is left in place.
            var select = (CardDefineSelect)context.actionNode.getInputDefaultValue<int>("select");
            string type;
            switch (select)
            {
                case CardDefineSelect.Servant:
                    type = "Servant";
                    break;
                case CardDefineSelect.Item:
                    type = "Item";
                    break;
                case CardDefineSelect.Master:
                    type = "Master";
                    break;
                case CardDefineSelect.Skill:
                    type = "Skill";
                    break;
                default:
                    type = "Spell";
                    break;
            }

            context.actionNode.setInputDefaultValue("type", type);
        }

        internal static void upgradeSecretKeyword(CardDefine define)
        {
            // Cards with the "secret" keyword lose it and instead have "trap" added to the tags of
            // their first event effect, without adding it twice; a card with no event effect only
            // loses the keyword.
            if (CardDefineHelper.hasKeyword(define, "secret"))
            {
                string[] keywords = CardDefineHelper.getKeywords(define);
                CardDefineHelper.setKeywords(define, keywords.Where(k => k != "secret").ToArray());
                var eventEffect = define.getGeneratedEffects().OfType<GeneratedEventEffect>().FirstOrDefault();
                if (eventEffect != null)
                {
                    string[] tags = eventEffect.getTags();
                    if (!tags.Contains("trap"))
                        eventEffect.setTags(tags.Append("trap").ToArray());
                }
            }
        }
    }
}
