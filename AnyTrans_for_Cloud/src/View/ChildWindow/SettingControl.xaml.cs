/*
 * Code-behind for a settings child window. On load it subscribes to key notifications, locks the
 * auto-login and sign-record options for third-party accounts, and fills a font combo box with the
 * installed system fonts. Picking a font previews it on this control and marks the font as
 * changed. Saving copies the chosen font into configuration, the global font cache and a
 * font-updated notification, then asks the view model to save. Escape runs cancel, which closes
 * the child window, and Return runs save.
 */
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;
using GoogleTracing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ToolHelper;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// SettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class SettingControl : UserControl
    {
        bool IsChanageFont;
        /// <summary>
        /// Symbol fonts left out of the list. Each family name is lowercased before it is compared
        /// with these, so the entries must stay lowercase.
        /// </summary>
        private List<string> skipFonts = new List<string>() { "segoe mdl2 assets", "wingdings", "webdings", "hololens mdl2 assets", "mt extra", "marlett"};
        public SettingControl()
        {
            IsChanageFont = false;
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Keys pressed in the child window reach this control through this notification rather
            // than through its own key events.
            RadioNotification.GetInstence().ChildWindowKeyDownEvent += SettingControl_ChildWindowKeyDownEvent;

            // For a third-party account, auto-login is forced off and disabled, and clearing the
            // sign record is disabled.
            if (SoftwareConfiguration.GetInstance().isThirdAccount)
            {
                Part_AutoLogin.IsEnabled = false;
                Part_AutoLogin.IsChecked = false;
                Part_ClearSignRecord.IsEnabled = false;
            }

            LoadWindowFonts();
        }

        private void LoadWindowFonts()
        {
            try
            {
                bool isSelected = false;
                FontFamily selectedFont = ProgramCaches.getInstence().GlobalFont;
                // Each kept family becomes an item whose Content shows its source name and whose
                // DataContext holds the FontFamily that GetSelectFont reads back.
                foreach (FontFamily family in Fonts.SystemFontFamilies)
                {
                    if (!string.IsNullOrEmpty(family.Source) && !skipFonts.Contains(family.Source.ToLower()))
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = family.Source;
                        item.DataContext = family;
                        // The match is exact and case-sensitive, so "Arial" would not select an
                        // item named "arial".
                        if (family.Source == selectedFont.Source)
                        {
                            item.IsSelected = true;
                            isSelected = true;
                        }                       
                        fontBox.Items.Add(item);
                    }
                }
                // If the current global font is not among the listed fonts, the first listed font
                // is selected instead.
                if(!isSelected)
                {
                    fontBox.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and reported to analytics. Any items added before the
                // exception stay in the combo box.
                LogMessager.WriteInfo("Load Window Font Exception:" + ex.Message);

                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Exception, "Method Name: LoadWindowFonts(); Exception:" + ex.Message);
            }
        }

        private void SettingControl_ChildWindowKeyDownEvent(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Both handlers ignore their arguments, so null is passed.
                Cancel_Click(null, null);
            }
            else if (e.Key == Key.Return)
            {
                Save_Click(null, null);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ChildWindowManager.GetInstance().CloseChildWindow();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Without a SettingViewModel as DataContext, nothing is saved, not even the font.
            SettingViewModel setting = this.DataContext as SettingViewModel;
            if (setting != null)
            {                
                // The cache is updated before the notification is raised, so listeners that read
                // the cache see the new font.
                if (IsChanageFont)
                {
                   FontFamily font = GetSelectFont();
                    if (font != null)
                    {
                        SoftwareConfiguration.GetInstance().fontFamily = font.Source;
                        ProgramCaches.getInstence().GlobalFont = font;                                    
                        RadioNotification.GetInstence().OnFontUpdated(font);
                    }
                }
                setting.SaveSettings();
            }
        }

        private void fontBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {            
            // This changes only this control as a preview. The global font changes only on save.
            FontFamily font = GetSelectFont();
            if(font != null)
            {
                this.FontFamily = font;
                IsChanageFont = true;
            }
        }

        /// <summary>
        /// Returns null when nothing is selected or when the selected item does not carry a
        /// FontFamily.
        /// </summary>
        private FontFamily GetSelectFont()
        {
            FontFamily font = null;
            if (fontBox.SelectedItem != null)
            {
                ComboBoxItem item = fontBox.SelectedItem as ComboBoxItem;
                if (item.DataContext is FontFamily)
                {
                    font = item.DataContext as FontFamily;
                }
            }
            return font;
        }

        private void Part_AutoLogin_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox item = sender as CheckBox;
            // The checked template is applied only for state changes made before the checkbox is
            // loaded. Later toggles keep the current template.
            if(!item.IsLoaded)
            {
                item.Template = (ControlTemplate)this.FindResource("CTCBChecked");
            }
        }

        private void Part_AutoLogin_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox item = sender as CheckBox;
            if(!item.IsLoaded)
            {
                // Mirrors the checked handler, using the unchecked template.
                item.Template = (ControlTemplate)this.FindResource("CTCBUnChecked");
            }
        }
    }
}
