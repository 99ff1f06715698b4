using System.Windows;
using System.Windows.Controls;
using AnyTrans_for_Cloud.Controls;
using ToolHelper.Common;

namespace AnyTrans_for_Cloud.View.CustomControl
{
    /// <summary>
    /// What an empty list shows: a tip for the kind of list, and upload buttons where files can be uploaded
    /// </summary>
    public class NoDataControl : UserControl
    {
        /// <summary>
        /// Upload files; null where the list takes no upload
        /// </summary>
        public FontButtonControl uploadFileBtn;

        /// <summary>
        /// Upload a folder; null where the list takes no upload
        /// </summary>
        public FontButtonControl uploadFolderBtn;

        /// <param name="sourceType">the list that is empty</param>
        /// <param name="cloudType">its drive (UnKnown for lists over all drives)</param>
        public NoDataControl(ListViewSourceTypeEnum sourceType, CloudEnum cloudType = CloudEnum.UnKnown)
        {
            // Built in code rather than XAML. SetResourceReference follows the resource, so the
            // tip text changes with the language.
            StackPanel panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            TextBlock tip = new TextBlock { TextWrapping = TextWrapping.Wrap, HorizontalAlignment = HorizontalAlignment.Center };
            tip.SetResourceReference(TextBlock.TextProperty, GetTipKey(sourceType));
            panel.Children.Add(tip);

            // Only these three list kinds get upload buttons. For every other kind both button
            // fields stay null, so callers must check them before hooking Click.
            if (sourceType == ListViewSourceTypeEnum.ListView_DetailViewValue || sourceType == ListViewSourceTypeEnum.ListView_iCloudDetailValue
                || sourceType == ListViewSourceTypeEnum.iCloudPhotoView)
            {
                StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 12, 0, 0) };
                uploadFileBtn = new FontButtonControl { Margin = new Thickness(8, 0, 8, 0) };
                uploadFileBtn.SetResourceReference(FontButtonControl.ButtonTextProperty, "NOData_UploadFile");
                uploadFolderBtn = new FontButtonControl { Margin = new Thickness(8, 0, 8, 0) };
                uploadFolderBtn.SetResourceReference(FontButtonControl.ButtonTextProperty, "NOData_UploadFolder");
                buttons.Children.Add(uploadFileBtn);
                buttons.Children.Add(uploadFolderBtn);
                panel.Children.Add(buttons);
            }
            Content = panel;
        }

        /// <summary>
        /// Any kind not named here, folder views included, gets the empty-folder tip.
        /// </summary>
        private static string GetTipKey(ListViewSourceTypeEnum sourceType)
        {
            switch (sourceType)
            {
                case ListViewSourceTypeEnum.HistoryView:
                    return "NOData_History";
                case ListViewSourceTypeEnum.Favorite:
                    return "NOData_Favorite";
                // Favorites (plural) is the starred-shares list and is not the same as Favorite.
                case ListViewSourceTypeEnum.Favorites:
                    return "NOData_StarredShare";
                case ListViewSourceTypeEnum.ShareCloud:
                    return "NOData_Share";
                case ListViewSourceTypeEnum.SearchDataFromNoCloudDrive:
                    return "NOData_Search";
                default:
                    return "NOData_EmptyFolder";
            }
        }
    }
}
