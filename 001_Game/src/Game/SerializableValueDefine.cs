using System;

namespace Game
{
    /// <summary>
    /// 旧版自定义动作的一个输入、常量或输出：名字与类型名。Only read from old json files.
    /// </summary>
    [Serializable]
    public class SerializableValueDefine
    {
        public string name;
        public string typeName;
    }
}
