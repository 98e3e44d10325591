/*
 * Manager holding debug toggles; its one property, SkipCardNumberCheck, starts false and can be
 * changed at runtime.
 */
using BJSYGameCore;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using UnityEngine;

namespace Game
{
    public class DebugManager : Manager
    {
        const bool debugMode = false;
        #region DEBUG开关
        /// <summary>
        /// 跳过卡池数量验证
        /// </summary>
        public bool SkipCardNumberCheck {
            get;
            set;
        } = false;
		#endregion
	}
}
