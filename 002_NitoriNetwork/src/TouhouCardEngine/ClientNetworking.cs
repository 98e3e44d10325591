using System.Threading.Tasks;
using NitoriNetwork.Common;
using TouhouCardEngine.Shared;

namespace TouhouCardEngine
{
    /// <summary>
    /// 客户端所在房间的网络（局域网或在线房间）：开始游戏，向房间发送对局数据
    /// </summary>
    public abstract class ClientNetworking : Networking
    {
        protected ClientNetworking(string name, ILogger logger = null) : base(name, logger)
        {
        }

        /// <summary>
        /// 房主开始游戏
        /// </summary>
        public abstract Task GameStart();

        /// <summary>
        /// 发送对局数据并等待回复
        /// </summary>
        public abstract Task<byte[]> Send(byte[] data);
    }
}
