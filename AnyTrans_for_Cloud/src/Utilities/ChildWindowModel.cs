using System;
using System.Windows.Controls;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// A child window's content and the answer it closes with
    /// </summary>
    public class ChildWindowModel
    {
        /// <summary>
        /// Raised with the answer (true: confirmed) when the window closes
        /// </summary>
        public event Action<bool> WindowClosedEvent;

        public Control ContentControl { get; set; }

        /// <summary>
        /// Closes with the answer (null: no answer, raised as false); isCloseWindow closes the top child window too,
        /// for content not opened through this model
        /// </summary>
        public void OnWindowClosedEvent(bool? result, bool isCloseWindow = true)
        {
            // The close is queued on the UI thread, so handlers below run before the window is
            // actually closed.
            if (isCloseWindow)
            {
                ChildWindowManager.GetInstance().CloseChildWindow();
            }
            // Null and false are both raised as false.
            WindowClosedEvent?.Invoke(result == true);
        }
    }
}
