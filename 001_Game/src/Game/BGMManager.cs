using BJSYGameCore;

namespace Game
{
    /// <summary>
    /// 背景音乐管理器
    /// </summary>
    public class BGMManager : Manager
    {
    }
}
