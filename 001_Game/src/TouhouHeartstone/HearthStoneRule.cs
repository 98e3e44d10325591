namespace TouhouHeartstone
{
    /// <summary>
    /// The rules of the game. Its assembly is where the built-in rule actions are looked for.
    /// </summary>
    public class HearthStoneRule
    {
    }
}
