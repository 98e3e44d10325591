using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Cards are sealed (silenced).
    /// </summary>
    public class SilenceEventDefine : EventDefine
    {
    }
}
