namespace UI
{
    /// <summary>
    /// A card selection choosing the skill of the edited card.
    /// </summary>
    public class CardSelectSourceSkill : ICardSelectSource
    {
    }
}
