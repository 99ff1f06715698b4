using System;
using System.Windows.Input;
using System.Windows.Media;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 程序内的广播通知：语言、字体、子窗口按键、账户与网盘的变化
    /// </summary>
    public class RadioNotification
    {
        public delegate void LanguageUpdatedHandler();
        public delegate void ChildWindowKeyDownHandler(KeyEventArgs e);
        public delegate void UserInfoUpdatedHandle();
        public delegate void SendActivityAccountMailHandle(bool isSuccess);
        public delegate void AccountActivitiedHandle();

        /// <summary>
        /// Handlers run synchronously on the raiser's thread, in the order they subscribed. A
        /// handler that throws stops the rest, and the exception reaches the raiser.
        /// </summary>
        public event LanguageUpdatedHandler LanguageUpdatedEvent;
        public event ChildWindowKeyDownHandler ChildWindowKeyDownEvent;
        public event UserInfoUpdatedHandle UserInfoUpdatedEvent;
        public event SendActivityAccountMailHandle SendActivityAccountMailEvent;
        public event AccountActivitiedHandle AccountActivitiedEvent;
        public event Action<FontFamily> FontUpdatedEvent;
        public event Action<string> UnbindCloudEvent;

        /// <summary>
        /// The single instance lives for the whole program, so a subscriber stays referenced until
        /// it unsubscribes.
        /// </summary>
        private static readonly RadioNotification _instence = new RadioNotification();

        public static RadioNotification GetInstence()
        {
            return _instence;
        }

        public void OnLanguageUpdated()
        {
            // With no subscribers the event is null and the call does nothing.
            LanguageUpdatedEvent?.Invoke();
        }

        public void OnChildWindowKeyDown(KeyEventArgs e)
        {
            ChildWindowKeyDownEvent?.Invoke(e);
        }

        public void OnUserInfoUpdated()
        {
            UserInfoUpdatedEvent?.Invoke();
        }

        public void OnSendActivityAccountMail(bool isSuccess)
        {
            SendActivityAccountMailEvent?.Invoke(isSuccess);
        }

        public void OnAccountActivitied()
        {
            AccountActivitiedEvent?.Invoke();
        }

        public void OnFontUpdated(FontFamily font)
        {
            FontUpdatedEvent?.Invoke(font);
        }

        /// <summary>
        /// 解绑网盘后通知历史、收藏等列表
        /// </summary>
        public void OnUnbindCloudEvent(string cloudId)
        {
            // cloudId is passed on exactly as given; no check is made here.
            UnbindCloudEvent?.Invoke(cloudId);
        }
    }
}
