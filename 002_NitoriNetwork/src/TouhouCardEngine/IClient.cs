/*
 * Exposes the local client's id and an async send that returns a value of the sent type.
 */
using System.Threading.Tasks;

namespace TouhouCardEngine
{
    /// <summary>
    /// 对局中向其他玩家收发数据的客户端
    /// </summary>
    public interface IClient
    {
        int id { get; }
        Task<T> send<T>(T obj);
    }
}
