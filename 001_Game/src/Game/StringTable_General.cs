using UnityEngine;
using MukioI18n;

namespace Game {
	/// <summary>
	/// 各种各样的字符串
	/// </summary>
	public partial class StringTable {
		#region 对话框按钮

		/// <summary>
		/// 所有按钮上通用的确认
		/// </summary>
		[TranslateMsg("所有按钮上通用的确认")]
		public const string CONFIRM = "确认";
		/// <summary>
		/// 所有按钮通用的是
		/// </summary>
		[TranslateMsg("所有按钮通用的是")]
		public const string YES = "是";
		/// <summary>
		/// 所有按钮通用的否
		/// </summary>
		[TranslateMsg("所有按钮通用的否")]
		public const string NO = "否";
		/// <summary>
		/// 所有按钮通用的返回
		/// </summary>
		[TranslateMsg("所有按钮通用的返回")]
		public const string RETURN = "返回";
		/// <summary>
		/// 所有提示通用的警告
		/// </summary>
		[TranslateMsg("所有提示通用的警告")]
		public const string WARNING = "警告";
		/// <summary>
		/// 所有提示通用的错误
		/// </summary>
		[TranslateMsg("所有提示通用的错误")]
		public const string ERROR = "错误";
		/// <summary>
		/// 所有玩家非法操作的提示
		/// </summary>
		[TranslateMsg("所有玩家非法操作的提示")]
		public const string INVALID_OPERATION = "非法操作";
		/// <summary>
		/// 通用的无
		/// </summary>
		[TranslateMsg("通用的无")]
		public const string NONE = "无";
		/// <summary>
		/// 通用的对话框标题
		/// </summary>
		[TranslateMsg("通用的对话框标题")]
		public const string HINT_TITLE = "提示";
		/// <summary>
		/// 在发现界面提示玩家选择一张卡牌
		/// </summary>
		[TranslateMsg("在发现界面提示玩家选择一张卡牌")]
		public const string HINT_SELECT_A_CARD = "选择一张卡牌";
		/// <summary>
		/// 所有按钮通用的删除
		/// </summary>
		[TranslateMsg("所有按钮通用的删除")]
		public const string DELETE = "删除";
		/// <summary>
		/// 所有按钮通用的编辑
		/// </summary>
		[TranslateMsg("所有按钮通用的编辑")]
		public const string EDIT = "编辑";
		/// <summary>
		/// 所有按钮通用的取消
		/// </summary>
		[TranslateMsg("所有按钮通用的取消")]
		public const string CANCEL = "取消";
		/// <summary>
		/// 多个内容显示达到上限时的省略写法（{0}：内容列表）
		/// </summary>
		[TranslateMsg("多个内容显示达到上限时的省略写法（{0}：内容列表）")]
		public const string TRIMMED_COTENTS = "{0}...";
		/// <summary>
		/// 通用的重启游戏对话框按钮
		/// </summary>
		[TranslateMsg("通用的重启游戏对话框按钮")]
		public const string RESTART_GAME = "重启游戏";
		/// <summary>
		/// 通用的继续游戏对话框按钮
		/// </summary>
		[TranslateMsg("通用的继续游戏对话框按钮")]
		public const string CONTINUE_GAME = "继续游戏";
		/// <summary>
		/// 通用的未知人物
		/// </summary>
		[TranslateMsg("通用的未知人物")]
		public const string UNKNOWN_CHARACTER = "未知人物";
		/// <summary>
		/// 通用页码模板,{0}为当前页码
		/// </summary>
		[TranslateMsg("通用页码模板,{0}为当前页码")]
		public const string PAGE_NUMBER_TEMPLATE = "第{0}页";
        /// <summary>
        /// 找不到某些内容时的占位符
        /// </summary>
        [TranslateMsg("找不到某些内容时的占位符")]
		public const string UNKNOWN = "未知";
        /// <summary>
        /// 找不到用户时的占位符
        /// </summary>
        [TranslateMsg("找不到用户时的占位符")]
		public const string UNKNOWN_USER = "未知用户";
        /// <summary>
        /// 所有提示通用的重试
        /// </summary>
        [TranslateMsg("所有提示通用的重试")]
		public const string RETRY = "重试";
        /// <summary>
        /// 所有提示通用的跳过
        /// </summary>
        [TranslateMsg("所有提示通用的跳过")]
		public const string SKIP = "跳过";
		#endregion

		#region 提示
		/// <summary>
		/// 网络错误
		/// </summary>
		[TranslateMsg("网络错误")]
		public const string ACCOUNT_EMAIL_OR_PASSWORD_WRONG = "邮箱或密码错误";
		/// <summary>
		/// 网络错误
		/// </summary>
		[TranslateMsg("网络错误")]
		public const string ACCOUNT_PASSWORD_NULL = "密码不能为空";
		#endregion


		#region 各种语言

		/// <summary>
		/// 语言选项，简体中文
		/// </summary>
		[TranslateMsg("语言选项，简体中文")]
		public const string LANGUAGE_ZH_HANS = "简体中文";
		/// <summary>
		/// 语言选项，英文
		/// </summary>
		[TranslateMsg("语言选项，英文")]
		public const string LANGUAGE_EN_US = "英文";
		/// <summary>
		/// 语言选项，日文
		/// </summary>
		[TranslateMsg("语言选项，日文")]
		public const string LANGUAGE_JA = "日文";
        #endregion
        #region 稍后再说
        /// <summary>
        /// The attribute has no note, so translators get only the text "稍后再说".
        /// </summary>
        [TranslateMsg]
        public const string ASK_LATER = "稍后再说";
        #endregion
	}
}
