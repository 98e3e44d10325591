namespace TouhouCardEngine
{
    /// <summary>
    /// A player's answer to an <see cref="IRequest"/>.
    /// </summary>
    public interface IResponse
    {
    }
}
