using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// Base of the players' responses.
    /// </summary>
    [Serializable]
    public class Response : IResponse
    {
    }
}
