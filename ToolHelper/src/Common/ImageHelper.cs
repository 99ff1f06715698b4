using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using ToolHelper.SysLog;

namespace ToolHelper.Common
{
    /// <summary>
    /// 图片读写与缩略图
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// 读取本地图片，thumbnailSize 大于 0 时返回该尺寸的缩略图
        /// </summary>
        public static byte[] LocalImgByte(string filePath, int thumbnailSize = 0)
        {
            try
            {
                // A read failure returns null, but a thumbnail failure returns the original bytes,
                // so a non-null result is not always resized.
                byte[] data = File.ReadAllBytes(filePath);
                return thumbnailSize > 0 ? GetThumbnailDataFromStream(data, thumbnailSize) : data;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Read local image exception:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 图片数据写入本地文件
        /// </summary>
        public static void WriterImgByteToLocal(byte[] data, string filePath)
        {
            try
            {
                File.WriteAllBytes(filePath, data);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Write local image exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 按最长边生成 PNG 缩略图，失败时返回原数据
        /// </summary>
        public static byte[] GetThumbnailDataFromStream(byte[] data, int size)
        {
            try
            {
                using (Image image = Image.FromStream(new MemoryStream(data)))
                {
                    // Scale is capped at 1.0, so small images are never enlarged. Example:
                    // 4000x3000 with size 200 gives 0.05, so 200x150.
                    double scale = Math.Min(1.0, (double)size / Math.Max(image.Width, image.Height));
                    // Keeps each side at least 1 px, e.g. 1000x2 at size 100 would otherwise give
                    // height 0.
                    int width = Math.Max(1, (int)(image.Width * scale));
                    int height = Math.Max(1, (int)(image.Height * scale));
                    using (Bitmap thumb = new Bitmap(width, height))
                    using (MemoryStream output = new MemoryStream())
                    {
                        using (Graphics g = Graphics.FromImage(thumb))
                        {
                            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            g.DrawImage(image, 0, 0, width, height);
                        }
                        // Always PNG, whatever the source format.
                        thumb.Save(output, ImageFormat.Png);
                        return output.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Create thumbnail exception:" + ex.Message);
                return data;
            }
        }

        /// <summary>
        /// 图片数据转为 WPF 图像
        /// </summary>
        public static BitmapSource ConvertBytesToBitmapSource(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // OnLoad decodes during EndInit, so the stream is not read later. Invalid data throws
            // here, and nothing catches it.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(data);
            image.EndInit();
            // Frozen so the image can be used from threads other than the one that built it.
            image.Freeze();
            return image;
        }
    }
}
