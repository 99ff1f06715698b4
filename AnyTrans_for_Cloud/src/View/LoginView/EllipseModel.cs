using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AnyTrans_for_Cloud.View.LoginView
{
	/// <summary>
	/// 登录页动画圆点的参数
	/// </summary>
	public class EllipseModel
	{
		public Brush PanelBackground { get; set; }

		public Panel ParentPanel { get; set; }

		/// <summary>
		/// The two points one dot moves between.
		/// </summary>
		public Point StartPoint { get; set; }

		public Point EndPoint { get; set; }
	}
}
