using System;

namespace AnyTrans_for_Cloud.Utilities.KeyBoard
{
    /// <summary>
    /// 全局键盘事件参数
    /// </summary>
    public class RawKeyEventArgs : EventArgs
    {
    }
}
