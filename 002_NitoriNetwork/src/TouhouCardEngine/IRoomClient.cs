/*
 * The room operations that ClientLogic implements by forwarding each one as a named call to the
 * room host. Resource types are enums here but are turned into strings before sending.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TouhouCardEngine
{
    /// <summary>
    /// 房间内的操作：房间与玩家属性、卡池提议、资源传输
    /// </summary>
    public interface IRoomClient
    {
        Task SetRoomProp(string name, object value);
        Task SetRoomPropBatch(List<KeyValuePair<string, object>> props);
        Task SetPlayerProp(string name, object value);
        Task SuggestCardPools(CardPoolSuggestion suggestion);
        Task AnwserCardPoolsSuggestion(int playerId, CardPoolSuggestion suggestion, bool agree);
        Task<bool> ResourceExistsAsync(ResourceType type, string id);
        Task<bool[]> ResourceBatchExistsAsync(Tuple<ResourceType, string>[] res);
        Task UploadResourceAsync(ResourceType type, string id, byte[] data);
        Task<byte[]> GetResourceAsync(ResourceType type, string id);
    }
}
