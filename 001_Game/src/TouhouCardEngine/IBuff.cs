namespace TouhouCardEngine
{
    /// <summary>
    /// A buff on a card.
    /// </summary>
    public interface IBuff
    {
        int instanceID { get; }
    }
}
