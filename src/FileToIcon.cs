using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace CamScan
{
    /// <summary>
    /// 文件路径转缩略图；图片一次读入内存，不占用文件
    /// </summary>
    public class FileToIcon : IValueConverter
    {
        /// <summary>
        /// Entries are removed only through ClearInstanceCacheStatic, so a file rewritten under the
        /// same path keeps showing its old thumbnail until cleared.
        /// </summary>
        private static readonly Dictionary<string, BitmapImage> _cache = new Dictionary<string, BitmapImage>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = value as string;
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
                return null;
            // The cache is static and shared between converter instances, so every access takes
            // this lock.
            lock (_cache)
            {
                BitmapImage bmp;
                if (!_cache.TryGetValue(path, out bmp))
                {
                    bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    // IgnoreImageCache stops WPF from returning its own earlier decode of the same
                    // file.
                    bmp.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    // Only the width is fixed at 200 pixels; the height follows the image's aspect
                    // ratio.
                    bmp.DecodePixelWidth = 200;
                    bmp.UriSource = new Uri(path);
                    bmp.EndInit();
                    // A frozen bitmap can be handed to any thread and bound without copying.
                    bmp.Freeze();
                    _cache[path] = bmp;
                }
                return bmp;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 清除一个路径的缓存缩略图
        /// </summary>
        public static void ClearInstanceCacheStatic(string path)
        {
            lock (_cache)
            {
                _cache.Remove(path);
            }
        }
    }
}
