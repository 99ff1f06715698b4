/*
 * Builds a language-picker menu from the subfolders of a "Language" folder under the startup path,
 * then switches the application culture when one of its entries is clicked. UserControl_Loaded
 * finds the folder and calls GetLanguageInfos, which turns each subfolder holding both a .png and
 * a .xaml file into a LanguageDetailViewModel and a styled button in menuBtnPanel. Each button's
 * DataContext carries that model to Button_Click, which updates LanguageResManager and raises
 * RadioNotification's language update. MenuBtn_Click opens the popup only when entries exist, and
 * MenuPopupListCallBack positions it below the menu button, shifted by the popup's width for an
 * "ar" culture domain.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ToolHelper.Common;
using ToolHelper.SysLog;
using GoogleTracing;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;

namespace AnyTrans_for_Cloud.View.CustomControl
{
    /// <summary>
    /// Interaction logic for LanguageMenuControl.xaml
    /// </summary>
    public partial class LanguageMenuControl : UserControl
    {
        public LanguageMenuControl()
        {
            this.InitializeComponent();
            // The control's font comes from the shared program cache rather than from inherited
            // settings.
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as Button;
            // The sender is always one of the buttons built in GetLanguageInfos, whose DataContext
            // is set to the model for that language.
            if (item.DataContext is LanguageDetailViewModel)
            {
                var data = item.DataContext as LanguageDetailViewModel;
                string strCurrLang = LanguageResManager.GetCultureValues();
                // Picking the language already in use changes nothing, but the popup still closes
                // below.
                if (data.LanguageName != strCurrLang)
                {
                    this.MenuBtn.Content = data.CountryName;
                    // The resource path is assigned before SetCurrCulture, so it is already in
                    // place when the new culture is applied.
                    LanguageResManager.ResourcePath = data.ResourcePath;
                    LanguageResManager.SetCurrCulture(data.LanguageName);

                    RadioNotification.GetInstence().OnLanguageUpdated();
                }
            }
            // The popup closes on every click, including clicks on the current language.
            this.LanguagePopup.IsOpen = false;
        }

        /// <summary>
        /// Reads one subfolder per language, and the folder's name becomes the display text; any IO
        /// exception is logged and sent to analytics, leaving the entries added so far in the
        /// panel.
        /// </summary>
        private void GetLanguageInfos(string DirectoryPath)
        {
            if (!string.IsNullOrEmpty(DirectoryPath) && Directory.Exists(DirectoryPath))
            {
                try
                {
                    string[] strNames = Directory.GetDirectories(DirectoryPath);
                    if (strNames != null && strNames.Count() > 0)
                    {
                        // Clearing happens only when subfolders exist, so an empty Language folder
                        // leaves the panel as it was.
                        this.menuBtnPanel.Children.Clear();
                        foreach (string name in strNames)
                        {
                            string[] files = Directory.GetFiles(name);
                            if (files != null && files.Count() > 0)
                            {
                                string pictureFile = "";
                                string resourceFile = "";
                                string languageName = "";
                                foreach (var item in files)
                                {
                                    // When a folder holds several matching files, the one listed
                                    // last by GetFiles wins for both the picture and the resource.
                                    if (item.EndsWith(".png"))
                                    {
                                        pictureFile = item;
                                    }
                                    else if (item.EndsWith(".xaml"))
                                    {
                                        FileInfo fileInfo = new FileInfo(item);
                                        string fileName = fileInfo.Name;
                                        if (!string.IsNullOrEmpty(fileName))
                                        {
                                            // The language code is the text before the first dot,
                                            // so "en.xaml" gives "en" and "zh-CN.lang.xaml" gives
                                            // "zh-CN".
                                            string[] DtStrs = fileName.Split('.');
                                            if (DtStrs != null && DtStrs.Count() > 0)
                                            {
                                                languageName = DtStrs[0];
                                            }
                                            if (string.IsNullOrEmpty(languageName))
                                            {
                                                // A file named like ".xaml" yields an empty code and
                                                // is skipped without becoming the resource file.
                                                continue;
                                            }
                                        }
                                        resourceFile = item;
                                    }
                                }

                                // A folder missing either the picture or the resource file gets no
                                // menu entry.
                                if (!string.IsNullOrEmpty(pictureFile) && !string.IsNullOrEmpty(resourceFile))
                                {
                                    LanguageDetailViewModel model = new LanguageDetailViewModel(languageName, pictureFile, resourceFile);

                                    DirectoryInfo info = new DirectoryInfo(name);
                                    model.CountryName = info.Name;

                                    // The comparison ignores case, and a null current culture
                                    // counts as no match, so the menu button keeps its existing
                                    // label.
                                    if (LanguageResManager.Culture?.ToLower().Equals(model.LanguageName.ToLower()) ?? false)
                                    {
                                        this.MenuBtn.Content = model.CountryName;
                                    }
                                    Button btnTmp = new Button();
                                    btnTmp.Style = TryFindResource("btnMenuItemStyle") as Style;
                                    btnTmp.Content = model.CountryName;
                                    btnTmp.Height = 34;
                                    btnTmp.Padding = new Thickness(22, 0, 22, 0);
                                    btnTmp.VerticalAlignment = VerticalAlignment.Center;
                                    btnTmp.DataContext = model;
                                    btnTmp.Click += Button_Click;
                                    this.menuBtnPanel.Children.Add(btnTmp);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Get language exception:" + ex.Message);
                    TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.ERROR,
                                               "Method Name: GetLanguageInfos(); Exception:" + ex.Message);
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            string strLanFilePath = "";
            string filePath = CommonTools.GetStartUpPath();
            if (!string.IsNullOrEmpty(filePath))
            {
                // If no startup path is found, the path stays empty and GetLanguageInfos adds
                // nothing.
                strLanFilePath = Path.Combine(filePath, "Language");
            }
            this.menuBtnPanel.Children.Clear();
            GetLanguageInfos(strLanFilePath);
            this.LanguagePopup.CustomPopupPlacementCallback += this.MenuPopupListCallBack;
        }

        /// <summary>
        /// Returns a single placement relative to the menu button: directly below it, with the
        /// popup's top-left at the button's left edge, or for a domain name containing "ar" moved
        /// left by the full popup width; a 120-wide popup under a 34-high button is placed at
        /// (-120, 34).
        /// </summary>
        private CustomPopupPlacement[] MenuPopupListCallBack(Size popupSize, Size targetSize, Point offset)
        {
            CustomPopupPlacement[] placement = new CustomPopupPlacement[1];
            if (LanguageResManager.GetCultureDomainName().Contains("ar"))
            {
                placement[0].Point = new Point(-popupSize.Width, targetSize.Height);
            }
            else
            {
                placement[0].Point = new Point(0, targetSize.Height);
            }
            return placement;
        }

        private void MenuBtn_Click(object sender, RoutedEventArgs e)
        {
            // With no language entries loaded, clicking the menu button opens nothing.
            if (this.menuBtnPanel.Children != null && this.menuBtnPanel.Children.Count > 0)
            {
                this.LanguagePopup.IsOpen = true;
            }
        }
    }
}
