using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// The ids of the classic card pool (pool 1) that replace cards of the builtin pool.
    /// </summary>
    public static class ClassicCardID
    {
        /// <summary>
        /// Builtin card id to classic card id. Only pairs whose classic card the shipped pool 1 holds
        /// belong here; the shipped pool replaces no builtin card.
        /// </summary>
        private static readonly Dictionary<int, int> _classicAlternatesOfBuiltin = new Dictionary<int, int>();

        /// <summary>
        /// The id of the classic card replacing a builtin card; false when the builtin card has no
        /// classic alternative.
        /// </summary>
        public static bool tryGetClassicAlternateOfBuiltin(int builtinId, out int classicId)
        {
            return _classicAlternatesOfBuiltin.TryGetValue(builtinId, out classicId);
        }
    }
}
