using System.Windows;

namespace AnyTrans_for_Cloud.Enumeration
{
	/// <summary>
	/// 对话框按钮种类
	/// </summary>
	public enum ButtonTypeEnum
	{
		/// <summary>
		/// 按钮:确定
		/// </summary>
		Ok,
		/// <summary>
		/// 按钮:确定/取消
		/// </summary>
		OkCancel,
		/// <summary>
		/// 按钮:是
		/// </summary>
		Yes,
		/// <summary>
		/// 按钮:是/否
		/// </summary>
		YesNO,
		/// <summary>
		/// 按钮:关闭
		/// </summary>
		Close,
		/// <summary>
		/// 按钮:重试
		/// </summary>
		Retry,
		/// <summary>
		/// 按钮:继续
		/// </summary>
		Continue,
		/// <summary>
		/// 按钮:没有按钮
		/// </summary>
		NoButton,
		/// <summary>
		/// 按钮:重试/取消
		/// </summary>
		RetryCancel,
		/// <summary>
		/// 按钮:继续/取消
		/// </summary>
		ContinueCancel,
		/// <summary>
		/// 按钮:登陆/取消
		/// </summary>
		LoginCancel,
		/// <summary>
		/// Values follow declaration order: Ok is 0 and the default, DownloadCancel is 11 and
		/// CancelReload is 14. Inserting above any member renumbers all later ones.
		/// </summary>
		DownloadCancel,
		IKnown,
		CancelUpload,
		CancelReload,
	}
}
