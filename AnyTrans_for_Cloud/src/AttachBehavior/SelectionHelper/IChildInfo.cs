/*
 * Declares a lookup returning a Rect for the child at an item index.
 */
using System.Windows;
using AnyTrans_for_Cloud.VirutalPanel;

namespace AnyTrans_for_Cloud.AttachBehavior.SelectionHelper
{
	public interface IChildInfo
	{
		Rect GetChildRect(int itemIndex);
	}
}
