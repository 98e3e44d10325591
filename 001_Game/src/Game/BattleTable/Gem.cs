using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// The gem display beside a hand; it expands while the hand is zoomed in.
    /// </summary>
    public class Gem : GemUI
    {
        public void setExpand(bool expand)
        {
            GetComponent<Animator>().SetBool("isExpand", expand);
        }
    }
}
