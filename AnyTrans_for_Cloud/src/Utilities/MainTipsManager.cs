using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 主界面与分享界面顶部提示的创建
    /// </summary>
    public static class MainTipsManager
    {
        /// <summary>
        /// 操作进行中的顶部提示，文字为 0/总数 的进度
        /// </summary>
        public static FlyOutTipsModel CreateTopTipsModel(FlyOutEnum flyOutType, int totalCount = 0, string fileName = "")
        {
            // Every tip starts from the same state: a new guid, marked as operating, status Start
            // and the loading spinner shown.
            FlyOutTipsModel model = CreateOperatingModel();
            string key = null;
            switch (flyOutType)
            {
                case FlyOutEnum.Delete:
                    key = "MainTopTips_DeleteFileProgress";
                    break;
                case FlyOutEnum.Favorite:
                    key = "MainTopTips_CollectFileProgressTips";
                    break;
                case FlyOutEnum.CancelFavorite:
                    key = "MainTopTips_DeleteFavoriteProgressTips";
                    break;
                case FlyOutEnum.Cancel:
                    key = "MainTopTips_DeleteShareProgressTips";
                    break;
                case FlyOutEnum.CancelStarredShare:
                    key = "MainTopTips_DeleteStarredShareProgressTips";
                    break;
            }
            // Types with a progress key fill the resource text with {0} = 0 and {1} = totalCount.
            // Any other type shows fileName instead, which is empty unless given.
            model.AlertText = key != null ? string.Format(LanguageResManager.GetResourceValue(key), 0, totalCount) : fileName;
            return model;
        }

        /// <summary>
        /// 失败的顶部提示
        /// </summary>
        public static FlyOutTipsModel CreateTopTipsFailedModel(string message)
        {
            FlyOutTipsModel model = CreateOperatingModel();
            // The failed tip keeps the guid and IsOperating from CreateOperatingModel, but its
            // status is Error and the spinner is hidden.
            model.FlyOutStatus = FlyOutStatusEnum.Error;
            model.VisibilityLoading = Visibility.Collapsed;
            model.UpdateTopTipsError(message);
            return model;
        }

        /// <summary>
        /// 分享设置界面上的提示
        /// </summary>
        public static FlyOutTipsModel CreateShareSettingTipsModel(FlyOutEnum flyOutType)
        {
            FlyOutTipsModel model = CreateOperatingModel();
            // Only Copy and CopyFailed set any text. Other types return the operating model with
            // no AlertText.
            if (flyOutType == FlyOutEnum.Copy)
            {
                model.AlertText = LanguageResManager.GetResourceValue("ShareSetting_CopyLink_Success");
            }
            else if (flyOutType == FlyOutEnum.CopyFailed)
            {
                model.UpdateTopTipsError();
            }
            return model;
        }

        /// <summary>
        /// 在 tipBorder 中显示或隐藏一行提示文字；isAutoClose 时 4 秒后隐藏
        /// </summary>
        public static void OpenFlayOutTip(Border tipBorder, bool isOpen, bool isAutoClose, string tipText)
        {
            // With no border there is nothing to show, so the call does nothing and does not
            // throw.
            if (tipBorder == null)
            {
                return;
            }
            // Invoke runs synchronously on the border's dispatcher, so this can be called from
            // worker threads.
            tipBorder.Dispatcher.Invoke(new Action(() =>
            {
                // The child is replaced on every call, including calls that close the tip.
                tipBorder.Child = new TextBlock { Text = tipText, TextWrapping = TextWrapping.Wrap };
                tipBorder.Visibility = isOpen ? Visibility.Visible : Visibility.Collapsed;
                if (isOpen && isAutoClose)
                {
                    // Each auto-close call starts its own timer. An earlier timer still hides the
                    // border when it ticks, even if a later call has opened it again.
                    DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(4) };
                    timer.Tick += (s, e) =>
                    {
                        // The timer is stopped on its first tick, so it hides the border only
                        // once.
                        timer.Stop();
                        tipBorder.Visibility = Visibility.Collapsed;
                    };
                    timer.Start();
                }
            }));
        }

        private static FlyOutTipsModel CreateOperatingModel()
        {
            return new FlyOutTipsModel
            {
                TopTipsGuid = Guid.NewGuid().ToString(),
                IsOperating = true,
                FlyOutStatus = FlyOutStatusEnum.Start,
                VisibilityLoading = Visibility.Visible
            };
        }
    }
}
