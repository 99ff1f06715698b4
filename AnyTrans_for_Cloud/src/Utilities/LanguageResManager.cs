using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ToolHelper.Common;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 语言资源：从 Language 目录下的 ResourceDictionary 文件读取文字、画刷与图片
    /// </summary>
    public static class LanguageResManager
    {
        private static readonly object locker = new object();
        private static ResourceDictionary languageDictionary;
        /// <summary>
        /// Set once the first load is tried, whether or not it succeeds.
        /// </summary>
        private static bool isLoaded = false;

        /// <summary>
        /// 当前语言资源文件的路径
        /// </summary>
        public static string ResourcePath = Path.Combine(CommonTools.GetStartUpPath(), "Language", "English", "en.xaml");

        /// <summary>
        /// 当前语言名（资源文件名，如 en）
        /// </summary>
        public static string Culture { get; private set; } = "en";

        public static string GetResourceValue(string key)
        {
            // Missing or non-string values give "", never null.
            return FindValue(key) as string ?? "";
        }

        public static Brush GetBrushValue(string key)
        {
            return FindValue(key) as Brush;
        }

        /// <summary>
        /// 图片资源：字典中的 ImageSource，或相对程序目录的图片路径（文件不存在时为 null）
        /// </summary>
        public static ImageSource GetImageSourceValue(string key)
        {
            object value = FindValue(key);
            if (value is ImageSource)
            {
                return value as ImageSource;
            }
            string path = value as string;
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            // Path.Combine keeps an absolute path from the resource as it is.
            path = Path.Combine(CommonTools.GetStartUpPath(), path);
            if (!File.Exists(path))
            {
                return null;
            }
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // OnLoad reads the whole file during EndInit, so the file is not held open. Freeze
            // lets the image be used from any thread.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(path);
            image.EndInit();
            image.Freeze();
            return image;
        }

        public static string GetCultureValues()
        {
            EnsureLoaded();
            return Culture;
        }

        /// <summary>
        /// 当前语言对应的网站域名后缀
        /// </summary>
        public static string GetCultureDomainName()
        {
            EnsureLoaded();
            // Example: "ja-JP" gives "jp", "de-DE" gives "de", and "zh-CN" gives "com".
            string lang = Culture.Split('-')[0].ToLower();
            switch (lang)
            {
                case "ar":
                case "de":
                case "fr":
                case "es":
                case "jp":
                    return lang;
                case "ja":
                    return "jp";
                default:
                    return "com";
            }
        }

        /// <summary>
        /// 切换语言：载入 ResourcePath 的资源文件并记入设置
        /// </summary>
        public static void SetCurrCulture(string culture)
        {
            // ResourcePath must already point at the new file, and settings are saved only if it
            // loads. Culture is the name passed in, not read from the file.
            if (LoadDictionary(ResourcePath, culture))
            {
                SoftwareConfiguration config = SoftwareConfiguration.GetInstance();
                config.language = culture;
                config.languagePath = ResourcePath;
                config.SaveSettings();
            }
        }

        private static object FindValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            EnsureLoaded();
            lock (locker)
            {
                // The loaded dictionary is read under the lock from any thread, before the
                // application resources are tried.
                if (languageDictionary != null && languageDictionary.Contains(key))
                {
                    return languageDictionary[key];
                }
            }
            Application app = Application.Current;
            if (app == null)
            {
                return null;
            }
            // TryFindResource must run on the UI thread, so other threads wait on an Invoke.
            return app.Dispatcher.CheckAccess() ? app.TryFindResource(key) : app.Dispatcher.Invoke(() => app.TryFindResource(key));
        }

        private static void EnsureLoaded()
        {
            lock (locker)
            {
                if (isLoaded)
                {
                    return;
                }
                // Set before loading so a failed load is not retried on every lookup. The lock is
                // reentrant, so LoadDictionary can take it again.
                isLoaded = true;
                SoftwareConfiguration config = SoftwareConfiguration.GetInstance();
                // The saved path and language are used only if both are set and the file exists.
                // Otherwise the English default loads.
                if (!string.IsNullOrEmpty(config.languagePath) && File.Exists(config.languagePath) && !string.IsNullOrEmpty(config.language))
                {
                    ResourcePath = config.languagePath;
                    LoadDictionary(ResourcePath, config.language);
                }
                else
                {
                    LoadDictionary(ResourcePath, Culture);
                }
            }
        }

        private static bool LoadDictionary(string path, string culture)
        {
            try
            {
                ResourceDictionary dictionary;
                using (FileStream stream = File.OpenRead(path))
                {
                    dictionary = (ResourceDictionary)XamlReader.Load(stream);
                }
                // The dictionary is built on the calling thread but read from others through
                // FindValue, so values are frozen to be shareable.
                foreach (Freezable item in dictionary.Values.OfType<Freezable>())
                {
                    if (item.CanFreeze)
                    {
                        item.Freeze();
                    }
                }
                ResourceDictionary old;
                lock (locker)
                {
                    old = languageDictionary;
                    languageDictionary = dictionary;
                    Culture = culture;
                }
                Application app = Application.Current;
                if (app != null)
                {
                    // Merged dictionaries may only change on the UI thread. The old one is removed
                    // so its keys no longer resolve.
                    app.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (old != null)
                        {
                            app.Resources.MergedDictionaries.Remove(old);
                        }
                        app.Resources.MergedDictionaries.Add(dictionary);
                    }));
                }
                return true;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Load language resource exception:" + path + " " + ex.Message);
                return false;
            }
        }
    }
}
