using System.Windows;
using System.Windows.Media;
using AnyTrans_for_Cloud.Controls;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 界面元素帮助
    /// </summary>
    public static class UITools
    {
        /// <summary>
        /// 在可视树中找第一个 T 类型的子元素
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // Depth-first: each child's whole subtree is searched before the next sibling, so
                // the first match in that order wins, not the shallowest one. The parent itself is
                // never tested.
                T found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// 用样式键创建文字按钮
        /// </summary>
        public static FontButtonControl CreateFontBtn(string styleKey)
        {
            FontButtonControl button = new FontButtonControl();
            // A missing key or no Application leaves Style null, so the button keeps its default
            // style.
            button.Style = Application.Current?.TryFindResource(styleKey) as Style;
            return button;
        }
    }
}
