/*
 * Shows the product version and home-page address in the About panel, and opens the home or
 * support pages when the user clicks. Every handler reads localized strings from
 * LanguageResManager and formats them with the culture's domain name. A culture name containing
 * "ar" switches to separate resource keys and, for the element using Part_R_Loaded, to a different
 * margin. The support link first tries a native mail call and opens the contact web page only if
 * that call reports failure.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AnyTrans_for_Cloud.Utilities;
using ToolHelper.SysLog;
using ToolHelper.Public;
using System.Runtime.InteropServices;

namespace AnyTrans_for_Cloud.View.ChildWindow.AboutUpdateView
{
    /// <summary>
    /// AboutControl.xaml 的交互逻辑
    /// </summary>
    public partial class AboutControl : UserControl
    {
        public AboutControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The font is set here, not in the constructor, because it is read from the shared
            // cache each time the control loads.
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
            string version = LanguageResManager.GetResourceValue("Product_Version");
            string releaseDate = LanguageResManager.GetResourceValue("Product_ReleaseDate");
            string pfmc1 = LanguageResManager.GetResourceValue("Update_Window_Text4");
            // The resource string supplies the surrounding text; for example, version "2.1" and
            // release value "5" fill its placeholder with "2.1.5".
            txtVersion.Text = string.Format(pfmc1, version + "." + releaseDate);
            string domainName = LanguageResManager.GetCultureDomainName();
            string url = LanguageResManager.GetResourceValue("atc_aboutimobie_home");
            // This is a substring test, so any culture name containing "ar" takes the Arabic key,
            // and that key is formatted without an emptiness check.
            if (LanguageResManager.Culture.Contains("ar"))
            {
                TxthomeLink.Text = string.Format(LanguageResManager.GetResourceValue("atc_aboutimobie_home_ar"), domainName);
            }
            else if (!string.IsNullOrEmpty(url))
            {
                url = string.Format(url, domainName);
                TxthomeLink.Text = url;
            }
            else
            {
                // Used only when the non-Arabic resource is null or empty, so the text never stays
                // blank.
                TxthomeLink.Text = "http://cloud.example";
            }
        }

        private void supportLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string productName = LanguageResManager.GetResourceValue("Product_Name");
                string version = LanguageResManager.GetResourceValue("Product_Version");
                // The mail address comes from resources, with an empty subject and header and no
                // attachment (null).
                bool result = SendMail(LanguageResManager.GetResourceValue("sendlog_url"), "", "", null);
                // Only a false return from the native call falls back to the browser; a true
                // return means the mail client handled it.
                if (result == false)
                {
                    if (LanguageResManager.Culture.Contains("ar"))
                    {
                        string domainName = LanguageResManager.GetCultureDomainName();
                        ToolsHelperView.OpenWebPage(string.Format(LanguageResManager.GetResourceValue("atc_contactus_ar_url"), domainName));
                    }
                    else
                    {
                        string domainName = LanguageResManager.GetCultureDomainName();
                        ToolsHelperView.OpenWebPage(string.Format(LanguageResManager.GetResourceValue("atc_contactus_url"), domainName));
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Open support mail exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Cdecl must match the export of the native library; the bool return uses default
        /// marshalling as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("SendMail.dll", EntryPoint = "SendMail", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SendMail(string address, string subject, string head, string attach);

        private void homeLink_Click(object sender, RoutedEventArgs e)
        {
            string domainName = LanguageResManager.GetCultureDomainName();
            string url = LanguageResManager.GetResourceValue("atc_aboutimobie_home");
            if (LanguageResManager.Culture.Contains("ar"))
            {
                // The Arabic key replaces the default URL even when the default is non-empty.
                url = LanguageResManager.GetResourceValue("atc_aboutimobie_home_ar");
            }
            if (string.IsNullOrEmpty(url))
            {
                // Reached only when the chosen resource is null or empty.
                domainName = "com";
            }
            url = string.Format(url, domainName);
            ToolsHelperView.OpenWebPage(url);
        }

        private void Part_R_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock != null)
            {
                if (LanguageResManager.Culture.Contains("ar"))
                {
                    // The margin is adjusted only for Arabic cultures; if the sender is not a
                    // TextBlock, nothing changes.
                    textBlock.Margin = new Thickness(-2, -10, -10, 0);
                }
            }
        }

    }
}
