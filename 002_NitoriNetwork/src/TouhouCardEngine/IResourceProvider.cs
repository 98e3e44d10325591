/*
 * Opens read and write streams for local resources by type and id strings. ResourceInfo reports
 * whether a resource exists and its size.
 */
using System.IO;

namespace TouhouCardEngine
{
    /// <summary>
    /// 房间中传输的资源（卡池、图片、音效）的本地读写
    /// </summary>
    public interface IResourceProvider
    {
        Stream OpenWriteResource(string resType, string resID, long size);
        Stream OpenReadResource(string resType, string resID);
        bool ResourceInfo(string resType, string resID, out long size);
    }
}
