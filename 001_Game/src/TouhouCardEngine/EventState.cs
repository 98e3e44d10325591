namespace TouhouCardEngine
{
    /// <summary>
    /// How far an event has got: started and not finished yet, or ended.
    /// </summary>
    public enum EventState
    {
        Start,
        End,
    }
}
