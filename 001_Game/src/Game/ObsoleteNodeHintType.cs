namespace Game
{
    /// <summary>
    /// 过期节点所在定义的类型
    /// </summary>
    public enum ObsoleteNodeHintType
    {
        Card,
        Buff,
        Action,
        Rule,
    }
}
