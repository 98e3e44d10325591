namespace TouhouCardEngine
{
    /// <summary>
    /// 检查修改器在这张卡上是否生效。
    /// </summary>
    public delegate bool CheckConditionDelegate(CardEngine game, Card card);
}
