namespace Tags
{
    /// <summary>
    /// Tags naming card properties.
    /// </summary>
    public static class PropNameTag
    {
    }

    /// <summary>
    /// Tags naming triggers.
    /// </summary>
    public static class TriggerTag
    {
    }

    /// <summary>
    /// Tags naming the zones (piles) a card can be in.
    /// </summary>
    public static class ZoneTag
    {
        public static class Deck
        {
        }

        public static class Graveyard
        {
        }

        public static class Library
        {
        }

        public static class Void
        {
        }
    }
}
