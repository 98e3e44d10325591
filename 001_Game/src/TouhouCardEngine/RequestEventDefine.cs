namespace TouhouCardEngine
{
    /// <summary>
    /// The game asks players a request and waits for their responses.
    /// </summary>
    public class RequestEventDefine : EventDefine
    {
    }
}
