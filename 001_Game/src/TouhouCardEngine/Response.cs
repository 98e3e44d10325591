using System;
using MessagePack;

namespace TouhouCardEngine
{
    /// <summary>
    /// Base of the players' responses.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class Response : IResponse
    {
    }
}
