namespace Game.Replays {
    /// <summary>
    /// 无法读取的回放，只有名字和路径
    /// </summary>
    public class InvalidReplayMeta : ReplayMeta {
    }
}
