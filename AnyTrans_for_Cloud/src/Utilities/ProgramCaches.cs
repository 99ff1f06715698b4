using System.Windows;
using System.Windows.Media;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 程序全局缓存：主窗口、主界面与菜单的视图模型、字体等
    /// </summary>
    public partial class ProgramCaches
    {
        /// <summary>
        /// Created eagerly when the type is first used, and shared by both partial parts of the
        /// class.
        /// </summary>
        private static readonly ProgramCaches _instence = new ProgramCaches();

        public static ProgramCaches getInstence()
        {
            return _instence;
        }

        /// <summary>
        /// 程序字体
        /// </summary>
        public FontFamily GlobalFont { get; set; } = SystemFonts.MessageFontFamily;

        /// <summary>
        /// Set by callers and read back later; nothing in this part writes them.
        /// </summary>
        public double WindowWidth { get; set; }
        public double WindowHeight { get; set; }

        /// <summary>
        /// 主界面显示后是否最大化
        /// </summary>
        public bool InitMax { get; set; }

        /// <summary>
        /// 快捷键复制或剪切
        /// </summary>
        public HotKeyEnum HotkeyOperate { get; set; }

        public bool IsHadSendActivityEmail { get; set; }
    }
}
