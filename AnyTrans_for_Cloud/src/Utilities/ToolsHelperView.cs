using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.View.ChildWindow;
using ToolHelper.Common;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 界面常用帮助：确认框、打开网页、选择文件夹、文件类型与大小文字
    /// </summary>
    public static class ToolsHelperView
    {
        private static readonly string[] pictureExtensions = { "jpg", "jpeg", "png", "gif", "bmp", "tif", "tiff", "ico", "heic", "webp" };
        private static readonly string[] videoExtensions = { "mp4", "mov", "avi", "wmv", "mkv", "flv", "m4v", "3gp", "mpg", "mpeg", "rmvb" };
        private static readonly string[] audioExtensions = { "mp3", "wav", "wma", "aac", "flac", "m4a", "ogg", "ape" };
        private static readonly string[] recordExtensions = { "amr", "m4r" };
        private static readonly string[] wordExtensions = { "doc", "docx", "rtf" };
        private static readonly string[] excelExtensions = { "xls", "xlsx", "csv" };
        /// <summary>
        /// doc, docx, rtf, xls, xlsx and csv are also in the word and excel lists. GetFileType
        /// gives them WORD or XLS, while CheckFileTypeIsDocument is true for them.
        /// </summary>
        private static readonly string[] documentExtensions = { "doc", "docx", "rtf", "xls", "xlsx", "csv", "ppt", "pptx", "pdf", "txt", "pages", "numbers", "key" };
        private static readonly string[] units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// 打开确认对话框；childWindow 为空时只用于关闭对话框
        /// </summary>
        public static void OpenConfirmWindow(ChildWindowModel childWindow, ButtonTypeEnum buttonType, string titleMessage, string tipsMessage)
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // With no model given, a new one is created just for this dialog.
                ChildWindowModel windowModel = childWindow ?? new ChildWindowModel();
                windowModel.ContentControl = new ConfirmDialogControl(windowModel, buttonType, titleMessage, tipsMessage);
                ChildWindowManager.GetInstance().OpenChildWindow(windowModel, true);
            }));
        }

        /// <summary>
        /// 用默认浏览器打开网页
        /// </summary>
        public static void OpenWebPage(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            try
            {
                // Starting a url opens it with its shell handler. A failure is only logged.
                Process.Start(url);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Open web page exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 选择文件夹，取消时返回空
        /// </summary>
        public static string FolderChooseDialog(string selectedPath)
        {
            // Uses the WinForms dialog, which is disposed once the choice is made.
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                // null becomes "", so the dialog opens at its own default folder.
                dialog.SelectedPath = selectedPath ?? "";
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : "";
            }
        }

        /// <summary>
        /// 由扩展名得到文件类型
        /// </summary>
        public static FileTypeEnum GetFileType(string extension)
        {
            // Leading dots are stripped and case is lowered, so ".JPG" becomes "jpg". null becomes
            // "" and gives Other.
            string ext = (extension ?? "").TrimStart('.').ToLower();
            if (pictureExtensions.Contains(ext)) return FileTypeEnum.Image;
            if (videoExtensions.Contains(ext)) return FileTypeEnum.Video;
            if (audioExtensions.Contains(ext)) return FileTypeEnum.Audio;
            if (recordExtensions.Contains(ext)) return FileTypeEnum.Record;
            if (wordExtensions.Contains(ext)) return FileTypeEnum.WORD;
            if (excelExtensions.Contains(ext)) return FileTypeEnum.XLS;
            return FileTypeEnum.Other;
        }

        public static bool CheckFileTypeIsDocument(string extension)
        {
            return documentExtensions.Contains((extension ?? "").TrimStart('.').ToLower());
        }

        /// <summary>
        /// 字节数的文字，如 1.5 MB
        /// </summary>
        public static string GetByteUnit(long size)
        {
            return GetFileSizeString(size, 2, true);
        }

        /// <summary>
        /// 字节数的文字，保留 decimals 位小数，withUnit 时带单位
        /// </summary>
        public static string GetFileSizeString(long size, int decimals, bool withUnit)
        {
            double value = size;
            int unit = 0;
            // Divides by 1024 until the value drops below 1024 or TB is reached. For example,
            // 1,572,864 becomes 1.5 MB, and 2048 TB stays "2048 TB".
            while (value >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            // Plain bytes are never given decimals: 500 gives "500 B". Math.Round rounds halves to
            // even, and ToString uses the current culture's decimal separator.
            string text = Math.Round(value, unit == 0 ? 0 : decimals).ToString();
            return withUnit ? text + " " + units[unit] : text;
        }

        /// <summary>
        /// 以 GB 为单位的文字
        /// </summary>
        public static string GetByteGB(long size)
        {
            // Always in GB, even for small sizes: 536,870,912 gives "0.5 GB".
            return Math.Round(size / 1024d / 1024d / 1024d, 2) + " GB";
        }
    }
}
