namespace TouhouCardEngine
{
    /// <summary>
    /// A question the game asks some players, answered by an <see cref="IResponse"/>.
    /// </summary>
    public interface IRequest
    {
    }
}
