namespace TouhouCardEngine
{
    public interface ITimer
    {
        /// <summary>
        /// The whole time of the timer, in seconds.
        /// </summary>
        float time { get; }
        /// <summary>
        /// The time left, in seconds.
        /// </summary>
        float remainedTime { get; }
    }
}
