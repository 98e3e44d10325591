using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BJSYGameCore;
using TouhouCardEngine;
using TouhouCardEngine.Shared;

namespace Game
{
    /// <summary>
    /// 本地卡组的存取、卡组代码与卡组合法性检查
    /// </summary>
    public class DeckManager : Manager
    {
        /// <summary>
        /// 可以在游戏中使用的卡组的张数
        /// </summary>
        public int deckValidSize
        {
            get { throw new NotImplementedException(); }
        }

        public void init()
        {
            throw new NotImplementedException();
        }

        public Task checkPresetDecks()
        {
            throw new NotImplementedException();
        }

        public List<Deck> getOrLoadDeckList()
        {
            throw new NotImplementedException();
        }

        public void reloadDeckList()
        {
            throw new NotImplementedException();
        }

        public bool HasDeck(int deckId)
        {
            throw new NotImplementedException();
        }

        public long CreateDeck(string name, DefineReference masterCardRef)
        {
            throw new NotImplementedException();
        }

        public void CreateDeck(int deckId, string name, DefineReference masterCardRef)
        {
            throw new NotImplementedException();
        }

        public void RenameDeck(int deckId, string name)
        {
            throw new NotImplementedException();
        }

        public void SetDeckMasterID(int deckId, DefineReference masterCardRef)
        {
            throw new NotImplementedException();
        }

        public void ClearDeck(int deckId)
        {
            throw new NotImplementedException();
        }

        public void AddCard(int deckId, DefineReference cardRef)
        {
            throw new NotImplementedException();
        }

        public void RemoveDeck(int deckId)
        {
            throw new NotImplementedException();
        }

        public string DeckToString(DefineReference[] defRefs)
        {
            throw new NotImplementedException();
        }

        public DefineReference[] StringToDeckWithCardPoolID(string deckString)
        {
            throw new NotImplementedException();
        }

        public bool isValidDeck(Deck deck)
        {
            throw new NotImplementedException();
        }

        public bool isValidDeckForOnlineGame(Deck deck)
        {
            throw new NotImplementedException();
        }

        public DefineReference[] getCustomCardRefs(Deck deck)
        {
            throw new NotImplementedException();
        }

        public Task<DefineReference> getDeckCardReferenceByIndex(Deck deck, int index, IEnumerable<ICardPoolReference> poolSet)
        {
            throw new NotImplementedException();
        }
    }
}
