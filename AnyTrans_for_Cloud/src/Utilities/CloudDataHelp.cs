using System.Linq;
using System.Windows.Media;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Model.CloudDetail;
using CloudManagerment;
using ToolHelper.Common;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 网盘数据帮助：服务名与 CloudEnum、显示名、图标
    /// </summary>
    public static class CloudDataHelp
    {
        /// <summary>
        /// 添加网盘界面中的个人网盘（名称小写即服务名）
        /// </summary>
        public static readonly string[] RecommendCloudList = { "Google", "Dropbox", "OneDrive", "Box", "pCloud", "iCloud" };

        /// <summary>
        /// 添加网盘界面中的社交应用
        /// </summary>
        public static readonly string[] SocialList = { "Facebook", "Instagram", "GooglePhoto" };

        /// <summary>
        /// 服务名转 CloudEnum
        /// </summary>
        public static CloudEnum GetCloudEnum(string service)
        {
            // Null becomes "" and maps to UnKnown. Matching ignores case, so "Google" from
            // RecommendCloudList gives GoogleDrive and "GooglePhoto" gives Photos.
            switch ((service ?? "").ToLower())
            {
                case "google":
                case "googledrive":
                    return CloudEnum.GoogleDrive;
                case "dropbox":
                    return CloudEnum.Dropbox;
                case "onedrive":
                    return CloudEnum.OneDrive;
                case "box":
                    return CloudEnum.Box;
                case "pcloud":
                    return CloudEnum.pCloud;
                case "icloud":
                    return CloudEnum.iCloud;
                case "googlephoto":
                    return CloudEnum.Photos;
                case "yandex":
                    return CloudEnum.Yandex;
                // Both social apps share Other, so the service name cannot be recovered from the
                // enum.
                case "facebook":
                case "instagram":
                    return CloudEnum.Other;
                default:
                    return CloudEnum.UnKnown;
            }
        }

        public static string GetCloudDisplayName(CloudEnum cloudType)
        {
            switch (cloudType)
            {
                case CloudEnum.GoogleDrive:
                    return "Google Drive";
                case CloudEnum.Box:
                    return "Box";
                case CloudEnum.iCloud:
                case CloudEnum.Apple:
                    return "iCloud Drive";
                case CloudEnum.Photos:
                    return "Google Photos";
                default:
                    // Other values show the enum name as is, e.g. pCloud shows as "pCloud".
                    return cloudType.ToString();
            }
        }

        /// <summary>
        /// 网盘图标，资源键 ATC_CloudIcon_类型
        /// </summary>
        public static ImageSource CreatCloudIcon(CloudEnum cloudType, CloudIConSize size)
        {
            // Example: GoogleDrive gives the key "ATC_CloudIcon_GoogleDrive". A missing icon falls
            // back to the UnKnown one, and the result is null only if that is missing too.
            return LanguageResManager.GetImageSourceValue("ATC_CloudIcon_" + cloudType)
                ?? LanguageResManager.GetImageSourceValue("ATC_CloudIcon_UnKnown");
        }

        /// <summary>
        /// 文件类型图标，资源键 ATC_FileType_类型_img 或 _img32
        /// </summary>
        public static ImageSource GetFileTypeImage(FileTypeEnum fileType, string imageKind)
        {
            string type;
            switch (fileType)
            {
                // All four folder spellings share one icon.
                case FileTypeEnum.Folder:
                case FileTypeEnum.folder:
                case FileTypeEnum.FOLDER:
                case FileTypeEnum.File_Folder:
                    type = "Folder";
                    break;
                case FileTypeEnum.Image:
                    type = "Picture";
                    break;
                case FileTypeEnum.Video:
                    type = "Video";
                    break;
                case FileTypeEnum.Audio:
                case FileTypeEnum.Record:
                    type = "Audio";
                    break;
                case FileTypeEnum.WORD:
                case FileTypeEnum.DOCX:
                    type = "Word";
                    break;
                case FileTypeEnum.XLS:
                    type = "Excel";
                    break;
                default:
                    type = "Other";
                    break;
            }
            // Example: Image with "img32" gives "ATC_FileType_Picture_img32". The result is null
            // when the key has no value.
            return LanguageResManager.GetImageSourceValue("ATC_FileType_" + type + "_" + imageKind);
        }

        /// <summary>
        /// 账户下没有可用网盘（CloudManager.Clouds 中没有，左侧菜单中也没有 iCloud 网盘）时为 true
        /// </summary>
        public static bool CheckCloudIsLost()
        {
            // An iCloud entry in the menu counts as available even when Clouds is empty. A null
            // MenuControlVM counts as no iCloud.
            return (CloudManager.Clouds == null || CloudManager.Clouds.Count == 0)
                && !(ProgramCaches.getInstence().MenuControlVM?.MyCloudList.Any(c => c.CloudType == CloudEnum.iCloud) ?? false);
        }

        /// <summary>
        /// 项目所在的网盘仍在账户中时为 true
        /// </summary>
        public static bool CheckItemInCloudIsLost(CloudDetailEntityModel item)
        {
            // False for a null item or a null Clouds list. Items are matched by CloudId against
            // CloudIdentifyId.
            return item != null && CloudManager.Clouds != null && CloudManager.Clouds.Any(c => c.CloudId == item.CloudIdentifyId);
        }
    }
}
