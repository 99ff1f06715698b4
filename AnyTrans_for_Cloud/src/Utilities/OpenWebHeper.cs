namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 在浏览器中打开产品网页，地址取自语言资源（{0} 为当前语言的域名后缀）
    /// </summary>
    public class OpenWebHeper
    {
        /// <summary>
        /// Created once when the type is first used. It holds no state, so every caller shares it.
        /// </summary>
        private static readonly OpenWebHeper _instance = new OpenWebHeper();

        public static OpenWebHeper GetInstance()
        {
            return _instance;
        }

        public void OpenAccount()
        {
            OpenPage("atc_account_url");
        }

        public void OpenAccountUpgrade()
        {
            OpenPage("atc_upgrade_url");
        }

        public void OpenFormalBuyPlan()
        {
            OpenPage("atc_buy_plan_url");
        }

        public void OpenFormalBuyTraffic()
        {
            OpenPage("atc_buy_traffic_url");
        }

        public void OpenActivityBuy()
        {
            OpenPage("atc_activity_buy_url");
        }

        /// <summary>
        /// 同步方式的帮助页：1 顺序同步，2 单向上传，3 双向同步
        /// </summary>
        public void OpenSyncHelpWebPage(int helpMode)
        {
            // The mode is appended to the key, so 2 gives "atc_sync_help_url2".
            OpenPage("atc_sync_help_url" + helpMode);
        }

        private void OpenPage(string key)
        {
            string url = LanguageResManager.GetResourceValue(key);
            // The resource value is a format string; {0} becomes the domain suffix of the current
            // culture.
            ToolsHelperView.OpenWebPage(string.Format(url, LanguageResManager.GetCultureDomainName()));
        }
    }
}
