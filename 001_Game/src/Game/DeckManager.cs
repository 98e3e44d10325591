/*
 * Stores local decks in an SQL database reached through DatabaseManager. Table Deck holds each
 * deck's name and master card, DeckCard holds one row per card copy, and PresetDeck records preset
 * files already imported. init creates these tables and has to run before any other query. The
 * write methods change only the database; getOrLoadDeckList caches Deck objects built from it, so
 * reloadDeckList must run before new writes show up there, and only RemoveDeck also edits the
 * cache. Deck codes turn a master-first reference array into Base64 and back, and isValidDeck
 * checks deck rules against the local card pools.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelvoTro.Utilities;
using BJSYGameCore;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 本地卡组的存取、卡组代码与卡组合法性检查
    /// </summary>
    public class DeckManager : Manager
    {
        /// <summary>
        /// 预设卡组所在的StreamingAssets文件夹，每个文件第一行是卡组名，第二行是卡组代码
        /// </summary>
        public const string PRESET_DECK_DIRECTORY = "PresetDecks";
        /// <summary>
        /// This is the first byte of every deck code, and StringToDeckWithCardPoolID rejects codes
        /// that start with any other byte.
        /// </summary>
        const byte DECK_CODE_VERSION = 1;

        [SerializeField]
        int _deckValidSize = 30;
        /// <summary>
        /// Null until getOrLoadDeckList fills it. reloadDeckList clears it to force a new read.
        /// </summary>
        List<Deck> _deckList;

        /// <summary>
        /// 可以在游戏中使用的卡组的张数
        /// </summary>
        public int deckValidSize
        {
            get { return _deckValidSize; }
        }

        SqlDatabase db => getManager<DatabaseManager>().Database;
        CardManager cards => getManager<CardManager>();

        public void init()
        {
            db.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS Deck (id INTEGER PRIMARY KEY, name TEXT, masterPoolId INTEGER, masterId INTEGER)");
            // DeckCard has no key, so two copies of a card are two identical rows;
            // getOrLoadDeckList merges them through Deck.addCard.
            db.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS DeckCard (deckId INTEGER, poolId INTEGER, cardId INTEGER)");
            // Stores the preset's file name, not the deck name from its first line, so renaming or
            // deleting the created deck doesn't cause the preset to be imported again.
            db.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS PresetDeck (name TEXT PRIMARY KEY)");
        }

        /// <summary>
        /// 把还没加过的预设卡组加入本地卡组；卡牌不全的预设卡组等卡池齐了再加，删掉的预设卡组不再加回
        /// </summary>
        public async Task checkPresetDecks()
        {
            var fileManager = new FileManager();
            foreach (var path in fileManager.getStreamingFiles(PRESET_DECK_DIRECTORY, "*.txt"))
            {
                string presetName = Path.GetFileNameWithoutExtension(path);
                if (db.ExecuteQuery("SELECT name FROM PresetDeck WHERE name = @name", args(("name", presetName))).Rows.Count > 0)
                    continue;
                try
                {
                    // Per the preset format, lines[0] is the deck name and lines[1] is the deck
                    // code.
                    string[] lines = await fileManager.readStreamingTextFile(path, 0, 2);
                    DefineReference[] refs = StringToDeckWithCardPoolID(lines[1].Trim());
                    // 卡池启动时只读了信息，先载入卡组用到的本地卡池
                    foreach (var poolRef in refs.Select(r => r.cardPoolId).Distinct().Select(cards.getLocalCardPoolReference).Where(r => r != null))
                        await cards.getOrLoadCardPool(poolRef);
                    // If any card, the master included, is still missing, the preset is skipped
                    // without a PresetDeck row, so a later call tries it again.
                    if (refs.Any(r => cards.getLocalCardDefine(r) == null))
                        continue;
                    int deckId = (int)CreateDeck(lines[0].Trim(), refs[0]);
                    foreach (var cardRef in refs.Skip(1))
                        AddCard(deckId, cardRef);
                    // The preset is recorded only after its deck and all its cards are written.
                    db.ExecuteNonQuery("INSERT INTO PresetDeck (name) VALUES (@name)", args(("name", presetName)));
                }
                catch (Exception e)
                {
                    // Any failure, such as bad Base64, a FormatException from the deck code or a
                    // read error, is logged, and the loop goes on to the next file.
                    Debug.LogWarning($"预设卡组{path}加载失败：{e}");
                }
            }
            // CreateDeck and AddCard don't touch the cache, so a reload is needed for the new
            // decks to appear.
            reloadDeckList();
        }

        public List<Deck> getOrLoadDeckList()
        {
            if (_deckList == null)
            {
                _deckList = new List<Deck>();
                foreach (DataRow row in db.ExecuteQuery("SELECT id, name, masterPoolId, masterId FROM Deck ORDER BY id").Rows)
                {
                    int deckId = Convert.ToInt32(row[0]);
                    var deck = new Deck
                    {
                        id = deckId,
                        name = row[1] as string,
                        masterCardRef = new DefineReference(Convert.ToInt64(row[2]), Convert.ToInt32(row[3])),
                    };
                    // ORDER BY rowid reads cards in insertion order; with merging in addCard,
                    // items follow each card's first appearance.
                    foreach (DataRow card in db.ExecuteQuery("SELECT poolId, cardId FROM DeckCard WHERE deckId = @id ORDER BY rowid", args(("id", deckId))).Rows)
                        deck.addCard(new DefineReference(Convert.ToInt64(card[0]), Convert.ToInt32(card[1])));
                    _deckList.Add(deck);
                }
            }
            return _deckList;
        }

        /// <summary>
        /// 丢掉缓存中未保存的修改，从数据库重新读取
        /// </summary>
        public void reloadDeckList()
        {
            // Edits made to the cached Deck objects without writing them are lost.
            _deckList = null;
            getOrLoadDeckList();
        }

        public bool HasDeck(int deckId)
        {
            return db.ExecuteQuery("SELECT id FROM Deck WHERE id = @id", args(("id", deckId))).Rows.Count > 0;
        }

        /// <summary>
        /// 创建卡组并返回它的ID；不会加进已读取的卡组列表
        /// </summary>
        public long CreateDeck(string name, DefineReference masterCardRef)
        {
            // RETURNING gives back the id the database assigned, which is read from the first row.
            var table = db.ExecuteQuery("INSERT INTO Deck (name, masterPoolId, masterId) VALUES (@name, @poolId, @defineId) RETURNING id",
                args(("name", name), ("poolId", masterCardRef.cardPoolId), ("defineId", masterCardRef.defineId)));
            return Convert.ToInt64(table.Rows[0][0]);
        }

        public void CreateDeck(int deckId, string name, DefineReference masterCardRef)
        {
            // Because id is the primary key, inserting an id that already exists fails.
            db.ExecuteNonQuery("INSERT INTO Deck (id, name, masterPoolId, masterId) VALUES (@id, @name, @poolId, @defineId)",
                args(("id", deckId), ("name", name), ("poolId", masterCardRef.cardPoolId), ("defineId", masterCardRef.defineId)));
        }

        public void RenameDeck(int deckId, string name)
        {
            db.ExecuteNonQuery("UPDATE Deck SET name = @name WHERE id = @id", args(("name", name), ("id", deckId)));
        }

        public void SetDeckMasterID(int deckId, DefineReference masterCardRef)
        {
            db.ExecuteNonQuery("UPDATE Deck SET masterPoolId = @poolId, masterId = @defineId WHERE id = @id",
                args(("poolId", masterCardRef.cardPoolId), ("defineId", masterCardRef.defineId), ("id", deckId)));
        }

        public void ClearDeck(int deckId)
        {
            // Removes only the deck's cards; the Deck row stays.
            db.ExecuteNonQuery("DELETE FROM DeckCard WHERE deckId = @id", args(("id", deckId)));
        }

        public void AddCard(int deckId, DefineReference cardRef)
        {
            // Adds one row per copy, so adding a card twice stores two rows.
            db.ExecuteNonQuery("INSERT INTO DeckCard (deckId, poolId, cardId) VALUES (@id, @poolId, @defineId)",
                args(("id", deckId), ("poolId", cardRef.cardPoolId), ("defineId", cardRef.defineId)));
        }

        /// <summary>
        /// 删除卡组与其中的卡，并从已读取的卡组列表中移除
        /// </summary>
        public void RemoveDeck(int deckId)
        {
            ClearDeck(deckId);
            db.ExecuteNonQuery("DELETE FROM Deck WHERE id = @id", args(("id", deckId)));
            // The null check lets this work before the deck list has been loaded.
            _deckList?.RemoveAll(d => d.id == deckId);
        }

        /// <summary>
        /// 卡组代码：版本号后依次是每张卡的卡池ID与卡牌ID（变长整数），整体Base64编码。第一项是角色卡
        /// </summary>
        public string DeckToString(DefineReference[] defRefs)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(DECK_CODE_VERSION);
                // The entry count comes first so the reader knows how many pairs follow. Seven-bit
                // encoding stores values 0 to 127 in one byte, so a master plus 30 cards gives a
                // count of 31 in one byte.
                writer.Write7BitEncodedInt(defRefs.Length);
                foreach (var defRef in defRefs)
                {
                    writer.Write7BitEncodedInt64(defRef.cardPoolId);
                    writer.Write7BitEncodedInt(defRef.defineId);
                }
                // Flush writes all buffered bytes into the stream before ToArray reads them.
                writer.Flush();
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// 读取DeckToString的卡组代码；代码不完整、版本不对或没有角色卡时抛出FormatException
        /// </summary>
        public DefineReference[] StringToDeckWithCardPoolID(string deckString)
        {
            // Bad Base64 throws its own FormatException here, outside the try.
            byte[] bytes = Convert.FromBase64String(deckString);
            try
            {
                using (var reader = new BinaryReader(new MemoryStream(bytes)))
                {
                    if (reader.ReadByte() != DECK_CODE_VERSION)
                        throw new FormatException("Unknown deck code version.");
                    int count = reader.Read7BitEncodedInt();
                    // Count must be at least 1 for the master card. Each pair takes at least two
                    // bytes, so a count above the byte length can't be right, and rejecting it
                    // avoids a huge allocation: a 10-byte code claiming 1000 cards fails here.
                    if (count < 1 || count > bytes.Length)
                        throw new FormatException("Invalid card count in deck code.");
                    var refs = new DefineReference[count];
                    for (int i = 0; i < count; i++)
                        refs[i] = new DefineReference(reader.Read7BitEncodedInt64(), reader.Read7BitEncodedInt());
                    // Leftover bytes are rejected, so only a code of exactly the layout
                    // DeckToString writes is accepted.
                    if (reader.BaseStream.Position != bytes.Length)
                        throw new FormatException("Deck code has trailing data.");
                    return refs;
                }
            }
            catch (EndOfStreamException e)
            {
                // Running out of bytes becomes a FormatException, so callers catch a single
                // exception type.
                throw new FormatException("Deck code is incomplete.", e);
            }
        }

        /// <summary>
        /// 张数正好、角色卡与所有卡都在本地卡池中、每种卡不超过两张（唯一卡一张）、卡牌属于卡组的角色
        /// </summary>
        public bool isValidDeck(Deck deck)
        {
            // getCardCount sums only cardList, so the master card doesn't count toward
            // deckValidSize.
            if (deck == null || deck.masterCardRef == null || deck.getCardCount() != deckValidSize)
                return false;
            CardDefine master = cards.getLocalCardDefine(deck.masterCardRef);
            if (master == null || !CardDefineHelper.isMaster(master))
                return false;
            foreach (var item in deck.cardList)
            {
                CardDefine card = cards.getLocalCardDefine(item.cardRef);
                if (card == null)
                    return false;
                // A count of 3 fails for any card, and a count of 2 fails for a card with the
                // unique keyword.
                if (item.count > 2 || (CardDefineHelper.hasKeyword(card, "unique") && item.count > 1))
                    return false;
                DefineReference characterRef = CATEGORY.getCharacterRef(card);
                // A pool 0 / define 0 reference counts as no character. Any other character
                // reference must match the deck's master card.
                if (characterRef != null && (characterRef.cardPoolId != 0 || characterRef.defineId != 0) && characterRef != deck.masterCardRef)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 本地规则之外，卡组不能用隐藏的卡池（如闯关模式的卡池）中的卡，它们无法同步给其他玩家
        /// </summary>
        public bool isValidDeckForOnlineGame(Deck deck)
        {
            // getCardPools includes the master card's pool, so a master from a hidden pool also
            // fails.
            return isValidDeck(deck) && !deck.getCardPools().Any(cards.isCardPoolHidden);
        }

        /// <summary>
        /// 卡组中不属于标准卡池的卡，每种一项
        /// </summary>
        public DefineReference[] getCustomCardRefs(Deck deck)
        {
            // cardList already holds one item per card, so this gives one entry per card not in an
            // innate pool.
            return deck.cardList.Select(i => i.cardRef).Where(r => !cards.isInnateCardPool(r.cardPoolId)).Distinct().ToArray();
        }

        /// <summary>
        /// 卡组卡牌列表中第index项的卡，列表按cardPoolSet（为null时是本地卡池）中的费用排序
        /// </summary>
        public async Task<DefineReference> getDeckCardReferenceByIndex(Deck deck, int index, IEnumerable<ICardPoolReference> poolSet)
        {
            // A null poolSet sorts by the local pools; otherwise the given pools are used. index
            // refers to this sorted array, not to cardList order.
            DeckItem[] items = poolSet == null ?
                await cards.orderDeckItemsByLocalPools(deck.cardList) :
                await cards.orderDeckItemsByPoolsInEnv(deck.cardList, poolSet);
            return items[index].cardRef;
        }

        static Dictionary<string, object> args(params (string name, object value)[] pairs)
        {
            // ToDictionary throws if two parameters share a name.
            return pairs.ToDictionary(p => p.name, p => p.value);
        }
    }
}
