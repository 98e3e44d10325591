using System.Collections.Generic;
using TouhouCardEngine;
using TouhouCardEngine.Shared;

namespace Game
{
    /// <summary>
    /// The state of a search for the cards a card define refers to: the define searched from, the
    /// card pools references are looked up in, the cards found so far, and the graphs already
    /// walked.
    /// </summary>
    public struct FindReferenceContext
    {
        public CardDefine define;
        public IEnumerable<ICardPoolReference> cardPoolSet;
        public List<CardDefine> cardDefines;
        public HashSet<ActionGraph> checkedGraphs;
    }
}
