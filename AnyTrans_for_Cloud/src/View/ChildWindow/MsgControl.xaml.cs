/*
 * Message child window whose constructor only loads its XAML and applies the program-wide font.
 */
using AnyTrans_for_Cloud.Utilities;
using CloudModernUI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// MsgControl.xaml 的交互逻辑
    /// </summary>
    public partial class MsgControl
    {

        public MsgControl()
        {
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
        }
    }
}
