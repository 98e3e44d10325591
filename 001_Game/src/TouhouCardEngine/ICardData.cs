namespace TouhouCardEngine
{
    /// <summary>
    /// What a card and a snapshot of a card have in common: its id, its define, its owner and its
    /// properties.
    /// </summary>
    public interface ICardData
    {
        int id { get; }
        CardDefine define { get; }
        Player owner { get; }
        T getProp<T>(CardEngine game, string propName);
    }
}
