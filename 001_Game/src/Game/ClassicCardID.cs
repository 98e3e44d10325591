using System;

namespace Game
{
    /// <summary>
    /// The ids of the classic card pool (pool 1) that replace cards of the builtin pool.
    /// </summary>
    public static class ClassicCardID
    {
        /// <summary>
        /// The id of the classic card replacing a builtin card; false when the builtin card has no
        /// classic alternative.
        /// </summary>
        public static bool tryGetClassicAlternateOfBuiltin(int builtinId, out int classicId)
        {
            throw new NotImplementedException();
        }
    }
}
