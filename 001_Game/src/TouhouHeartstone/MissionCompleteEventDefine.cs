/*
 * Defines the mission-complete event, which carries only the completed card.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A mission is completed.
    /// </summary>
    public class MissionCompleteEventDefine : THHEventDefine
    {
        public MissionCompleteEventDefine()
        {
            setVariables(var<Card>(VAR_CARD));
        }
        protected override string logName => "任务完成";
    }
}
