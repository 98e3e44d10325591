using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// What an upgrade step of old card-pool data works on: the action node being upgraded.
    /// </summary>
    public struct UpgradeContext
    {
        public ActionNode actionNode;
    }
}
