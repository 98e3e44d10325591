using System;
using System.Threading.Tasks;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 登录服务（Kratos）的客户端
    /// </summary>
    public class KratosClient
    {
        /// <summary>
        /// 获取当前会话的信息
        /// </summary>
        public Task<KratosSession> WhoAmI()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 登录服务的会话
    /// </summary>
    [Serializable]
    public class KratosSession
    {
        public KratosIdentity identity;
    }

    /// <summary>
    /// 登录服务的身份
    /// </summary>
    [Serializable]
    public class KratosIdentity
    {
        public KratosIdentityMetadata metadata_public;
    }

    /// <summary>
    /// 身份的公开元数据
    /// </summary>
    [Serializable]
    public class KratosIdentityMetadata
    {
        public string steamid;
    }

    /// <summary>
    /// 登录服务回复的一条消息
    /// </summary>
    [Serializable]
    public class KratosMessage
    {
        public string text;
    }
}
