using System;
using System.Collections.Generic;
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// What the editor reports as obsolete in a card pool: the obsolete action nodes by kind, the
    /// animation clips still valid for each animation element, and the valid effect sounds.
    /// </summary>
    public static class ObsoleteNodes
    {
        /// <summary>
        /// Obsolete action nodes of card effects and card actions.
        /// </summary>
        public static HashSet<string> cardActionNodes
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Obsolete action nodes of buff effects.
        /// </summary>
        public static HashSet<string> buffActionNodes
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Obsolete action nodes of mass builtin actions.
        /// </summary>
        public static HashSet<string> massActionNodes
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Obsolete event entries of rule logics.
        /// </summary>
        public static HashSet<string> ruleLogicNodes
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// For each animation element, the clips still valid for it.
        /// </summary>
        public static Dictionary<string, AnimClipGraph[]> animationElementChecks
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The effect sounds still valid.
        /// </summary>
        public static HashSet<string> animationSoundChecks
        {
            get { throw new NotImplementedException(); }
        }
    }
}
