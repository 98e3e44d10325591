using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A trap triggers.
    /// </summary>
    public class SecretTriggerEventDefine : EventDefine
    {
    }
}
