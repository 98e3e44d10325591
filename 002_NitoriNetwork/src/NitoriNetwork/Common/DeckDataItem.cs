namespace NitoriNetwork.Common {
    /// <summary>
    /// 大厅预设卡组项目
    /// </summary>
    public class DeckDataItem {

        /// <summary>
        /// 预设卡组ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 预设卡组名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 预设卡组内容
        /// </summary>
        public string Content { get; set; }
    }
}
