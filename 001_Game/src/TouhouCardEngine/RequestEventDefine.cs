namespace TouhouCardEngine
{
    /// <summary>
    /// The game asks players a request and waits for their responses.
    /// </summary>
    public class RequestEventDefine : EventDefine
    {
        public const string VAR_REQUEST = "询问";
        public const string VAR_RESPONSE = "回应";
        public RequestEventDefine()
        {
            setVariables(var<IRequest>(VAR_REQUEST), var<IResponse>(VAR_RESPONSE));
        }
    }
}
