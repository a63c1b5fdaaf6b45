// 替身：设备厂商图像库 CmmImageHelper 的替代品，只有程序调用到的函数。
// 真做的：存 JPG（给定质量）、TIF、PDF，把排队的文件合成一个 PDF / TIF，按 Crop* 区域裁切，按 RotateMode 旋转，按 Color 出彩色、灰度、黑白，文字水印，
// 纸张检测 CheckShoootImage（画面连续静止的次数），纸张外框 DetectPaperRect（与画面边缘颜色不同的区域的外接矩形）。
// 替身（什么也不做）：文档处理模式（DocImageProcess）、去噪（Denoise）、纠偏（isAdjustSkew）、文字方向（isTextDirectory）。
// 授权：OpenStanderDevice 只记下调用方给的授权结果（CheckLicense 的句柄或 IsStanderDevice 的个数），
// 不大于 0 即未授权，此时 ProcessImage 失败；本库不替任何设备通过授权。
// 图像缓存与相机帧相同：24 位 BGR，行自下而上，每行按 4 字节对齐。
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Encoder = System.Drawing.Imaging.Encoder;

namespace CmmImageHelper
{
    public class CmmImageHelper
    {
        public class WaterMark
        {
            public bool IsWaterMark;
            public string text;
            public string FontName;
            public int FontSize;
            //逆时针角度
            public int RotateAngle;
            //0-8：3x3 宫格，按行从左上到右下
            public int Position;
            //"RRGGBB"
            public string color;
            //透明度 0-100
            public int Transparent;
        }

        public class ImageProcess
        {
            public int MaxWidthResolution;
            public int MaxHeightResolution;
            public int devXDpi;
            public int devYDpi;
            public int DocImageProcess;
            //顺时针转 90 度的次数
            public int RotateMode;
            public int Color;
            public int Denoise;
            public int isAdjustSkew;
            public int isTextDirectory;
            public float widthScale;
            public float heightScale;
            //裁切区域，预览视频坐标，按 widthScale/heightScale 折算到帧；宽为 0 不裁切
            public int CropLeft;
            public int CropTop;
            public int CropWidth;
            public int CropHeight;
            public WaterMark waterMark;
        }

        private static readonly List<Bitmap> _images = new List<Bitmap>();
        private static readonly List<string> _pdfFiles = new List<string>();
        private static readonly List<string> _tifFiles = new List<string>();
        private static int _nStanderDevice = -1;
        //上一帧的采样值与尺寸，及连续静止的次数
        private static int[] _lastSample;
        private static int _lastWidth, _lastHeight, _stillCount;

        public static void OpenStanderDevice(int nDevice)
        {
            _nStanderDevice = nDevice;
        }

        /// <summary>
        /// 纸张检测：返回画面自上次变化以来连续静止的次数；与上一帧采样点的平均差大于 nParam 即算变化，计数归 0
        /// </summary>
        public static int CheckShoootImage(byte[] data, int width, int height, int bpp, int nParam)
        {
            if (data == null || width <= 0 || height <= 0 || data.Length / height < width * 3)
            {
                _lastSample = null;
                return _stillCount = 0;
            }
            //32x32 个采样点，三个通道
            int n = 32, stride = data.Length / height;
            int[] s = new int[n * n * 3];
            for (int k = 0; k < s.Length; k++)
                s[k] = data[(k / 3 / n * height / n) * stride + (k / 3 % n * width / n) * 3 + k % 3];
            long diff = 0;
            bool same = _lastSample != null && _lastWidth == width && _lastHeight == height;
            for (int k = 0; same && k < s.Length; k++)
                diff += Math.Abs(s[k] - _lastSample[k]);
            _stillCount = same && diff <= (long)nParam * s.Length ? _stillCount + 1 : 0;
            _lastSample = s;
            _lastWidth = width;
            _lastHeight = height;
            return _stillCount;
        }

        /// <summary>
        /// 纸张外框：与画面边缘平均色相差明显的采样点的外接矩形，四角按 (x0,y0) (x1,y0) (x1,y1) (x0,y1) 写入 x、y，
        /// y 为缓存中的行号（自下而上）；找到返回 1，找不到返回 0 且不写
        /// </summary>
        public static int DetectPaperRect(byte[] data, int width, int height, int bpp, int[] x, int[] y)
        {
            if (data == null || width <= 0 || height <= 0 || data.Length / height < width * 3 || x == null || y == null || x.Length < 4 || y.Length < 4)
                return 0;
            int stride = data.Length / height, step = Math.Max(1, Math.Min(width, height) / 256), n = 0;
            //边缘平均色
            int[] mean = new int[3];
            Action<int, int> edge = (c, r) => { for (int k = 0; k < 3; k++) mean[k] += data[r * stride + c * 3 + k]; n++; };
            for (int c = 0; c < width; c += step)
            {
                edge(c, 0);
                edge(c, height - 1);
            }
            for (int r = 0; r < height; r += step)
            {
                edge(0, r);
                edge(width - 1, r);
            }
            for (int k = 0; k < 3; k++)
                mean[k] /= n;
            int x0 = width, y0 = height, x1 = -1, y1 = -1, hits = 0;
            for (int r = 0; r < height; r += step)
                for (int c = 0; c < width; c += step)
                {
                    int p = r * stride + c * 3;
                    if (Math.Abs(data[p] - mean[0]) + Math.Abs(data[p + 1] - mean[1]) + Math.Abs(data[p + 2] - mean[2]) <= 60)
                        continue;
                    x0 = Math.Min(x0, c);
                    x1 = Math.Max(x1, c);
                    y0 = Math.Min(y0, r);
                    y1 = Math.Max(y1, r);
                    hits++;
                }
            if (hits < 8 || x1 <= x0 || y1 <= y0)
                return 0;
            x[0] = x[3] = x0;
            x[1] = x[2] = x1;
            y[0] = y[1] = y0;
            y[2] = y[3] = y1;
            return 1;
        }

        /// <summary>
        /// 设定待处理的图像，之前的结果作废
        /// </summary>
        public static bool SetImage(byte[] data, int width, int height, int bpp)
        {
            foreach (Bitmap b in _images)
                b.Dispose();
            _images.Clear();
            if (data == null || width <= 0 || height <= 0)
                return false;
            _images.Add(FromDib(data, width, height));
            return true;
        }

        /// <summary>
        /// 处理当前结果（SetImage 后即原图），可以多次叠加，例如再加一道时间水印
        /// </summary>
        public static bool ProcessImage(ImageProcess ip)
        {
            if (_nStanderDevice <= 0 || _images.Count == 0)
                return false;
            RotateFlipType[] rotate = { RotateFlipType.RotateNoneFlipNone, RotateFlipType.Rotate90FlipNone, RotateFlipType.Rotate180FlipNone, RotateFlipType.Rotate270FlipNone };
            WaterMark wm = ip.waterMark;
            if (ip.CropWidth > 0 && ip.CropHeight > 0)
            {
                for (int i = 0; i < _images.Count; i++)
                {
                    Rectangle rc = Rectangle.Intersect(new Rectangle(0, 0, _images[i].Width, _images[i].Height),
                        new Rectangle((int)(ip.CropLeft / ip.widthScale), (int)(ip.CropTop / ip.heightScale),
                            (int)(ip.CropWidth / ip.widthScale), (int)(ip.CropHeight / ip.heightScale)));
                    if (rc.Width == 0 || rc.Height == 0)
                        continue;
                    Bitmap crop = _images[i].Clone(rc, PixelFormat.Format24bppRgb);
                    _images[i].Dispose();
                    _images[i] = crop;
                }
            }
            foreach (Bitmap bmp in _images)
            {
                bmp.RotateFlip(rotate[((ip.RotateMode % 4) + 4) % 4]);
                if (ip.Color == 1 || ip.Color == 2)
                    ToGray(bmp, ip.Color == 2);
                if (wm == null || !wm.IsWaterMark || string.IsNullOrEmpty(wm.text))
                    continue;
                int rgb = Convert.ToInt32(wm.color, 16);
                using (Graphics g = Graphics.FromImage(bmp))
                using (Font font = new Font(wm.FontName ?? "Arial", wm.FontSize))
                using (Brush brush = new SolidBrush(System.Drawing.Color.FromArgb(255 * (100 - wm.Transparent) / 100, System.Drawing.Color.FromArgb(rgb))))
                {
                    SizeF sz = g.MeasureString(wm.text, font);
                    float[] x = { sz.Width / 2, bmp.Width / 2f, bmp.Width - sz.Width / 2 };
                    float[] y = { sz.Height / 2, bmp.Height / 2f, bmp.Height - sz.Height / 2 };
                    g.TranslateTransform(x[wm.Position % 3], y[wm.Position / 3 % 3]);
                    g.RotateTransform(-wm.RotateAngle);
                    g.DrawString(wm.text, font, brush, -sz.Width / 2, -sz.Height / 2);
                }
            }
            return true;
        }

        //灰度：亮度写到三个通道；黑白：亮度对 128 取 0 或 255；仍为 24 位
        private static void ToGray(Bitmap bmp, bool bw)
        {
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte[] buf = new byte[bd.Stride * bd.Height];
            Marshal.Copy(bd.Scan0, buf, 0, buf.Length);
            for (int y = 0; y < bd.Height; y++)
                for (int p = y * bd.Stride, end = p + bd.Width * 3; p < end; p += 3)
                {
                    int l = (buf[p] * 114 + buf[p + 1] * 587 + buf[p + 2] * 299) / 1000;
                    buf[p] = buf[p + 1] = buf[p + 2] = (byte)(bw ? (l < 128 ? 0 : 255) : l);
                }
            Marshal.Copy(buf, 0, bd.Scan0, buf.Length);
            bmp.UnlockBits(bd);
        }

        public static int GetImageCount()
        {
            return _images.Count;
        }

        public static void GetImageSizeAt(int index, ref int width, ref int height, ref int bpp, ref int size)
        {
            width = _images[index].Width;
            height = _images[index].Height;
            bpp = 24;
            size = (width * 3 + 3) / 4 * 4 * height;
        }

        public static void GetImageAt(byte[] buffer, int index, int size)
        {
            Bitmap bmp = _images[index];
            int w = bmp.Width, h = bmp.Height, stride = (w * 3 + 3) / 4 * 4;
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            for (int y = 0; y < h; y++)
                Marshal.Copy(bd.Scan0 + y * bd.Stride, buffer, (h - 1 - y) * stride, w * 3);
            bmp.UnlockBits(bd);
        }

        //本库出的图像都是 24 位，bpp 不另作处理
        private static Bitmap FromDib(byte[] data, int width, int height)
        {
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            int stride = data.Length / height;
            for (int y = 0; y < height; y++)
                Marshal.Copy(data, (height - 1 - y) * stride, bd.Scan0 + y * bd.Stride, width * 3);
            bmp.UnlockBits(bd);
            return bmp;
        }

        /// <summary>
        /// 按扩展名存：.pdf 单页 PDF，.tif/.tiff TIF，.png、.bmp，其余 JPG；quality 为 JPG 质量
        /// </summary>
        public static bool SaveImage(string path, int quality, byte[] buffer, int width, int height, int bpp)
        {
            try
            {
                using (Bitmap bmp = FromDib(buffer, width, height))
                {
                    string ext = Path.GetExtension(path).ToLower();
                    if (ext == ".pdf")
                        WritePdf(path, new Image[] { bmp }, quality);
                    else if (ext == ".tif" || ext == ".tiff")
                        bmp.Save(path, ImageFormat.Tiff);
                    else if (ext == ".png")
                        bmp.Save(path, ImageFormat.Png);
                    else if (ext == ".bmp")
                        bmp.Save(path, ImageFormat.Bmp);
                    else
                        File.WriteAllBytes(path, ToJpeg(bmp, quality));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static ImageCodecInfo Codec(string mime)
        {
            return ImageCodecInfo.GetImageEncoders().First(c => c.MimeType == mime);
        }

        private static byte[] ToJpeg(Image img, int quality)
        {
            EncoderParameters ep = new EncoderParameters(1);
            ep.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
            using (MemoryStream ms = new MemoryStream())
            {
                img.Save(ms, Codec("image/jpeg"), ep);
                return ms.ToArray();
            }
        }

        //像素折算为 PDF 的点；文件没记 DPI 时按 96
        private static string ToPoint(int px, float dpi)
        {
            return (px * 72f / (dpi > 0 ? dpi : 96)).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
        }

        //每页一张 JPEG 图（DCTDecode），页面大小按图像 DPI 折算
        private static void WritePdf(string path, IEnumerable<Image> pages, int quality)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                List<long> offsets = new List<long>();
                Action<string> write = s => { byte[] b = System.Text.Encoding.ASCII.GetBytes(s); fs.Write(b, 0, b.Length); };
                Action<int> begin = n => { offsets.Add(fs.Position); write(n + " 0 obj\n"); };
                write("%PDF-1.4\n");
                offsets.Add(0);
                offsets.Add(0);
                int count = 0;
                foreach (Image page in pages)
                {
                    int n = 3 + count * 3;
                    byte[] jpg;
                    using (Bitmap rgb = new Bitmap(page))
                        jpg = ToJpeg(rgb, quality);
                    string w = ToPoint(page.Width, page.HorizontalResolution);
                    string h = ToPoint(page.Height, page.VerticalResolution);
                    string content = "q " + w + " 0 0 " + h + " 0 0 cm /Im0 Do Q";
                    begin(n);
                    write("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + w + " " + h + "] /Resources << /XObject << /Im0 " + (n + 2) + " 0 R >> >> /Contents " + (n + 1) + " 0 R >>\nendobj\n");
                    begin(n + 1);
                    write("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream\nendobj\n");
                    begin(n + 2);
                    write("<< /Type /XObject /Subtype /Image /Width " + page.Width + " /Height " + page.Height + " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length " + jpg.Length + " >>\nstream\n");
                    fs.Write(jpg, 0, jpg.Length);
                    write("\nendstream\nendobj\n");
                    count++;
                }
                offsets[0] = fs.Position;
                write("1 0 obj\n<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");
                offsets[1] = fs.Position;
                write("2 0 obj\n<< /Type /Pages /Count " + count + " /Kids [");
                for (int i = 0; i < count; i++)
                    write((3 + i * 3) + " 0 R ");
                write("] >>\nendobj\n");
                long xref = fs.Position;
                write("xref\n0 " + (offsets.Count + 1) + "\n0000000000 65535 f \n");
                foreach (long o in offsets)
                    write(o.ToString("D10") + " 00000 n \n");
                write("trailer\n<< /Size " + (offsets.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            }
        }

        public static void AddFileToPdf(string path)
        {
            _pdfFiles.Add(path);
        }

        /// <summary>
        /// 把排队的图像文件依次作为页写成一个 PDF，然后清空队列
        /// </summary>
        public static void ConvertToPDF(string path, int quality)
        {
            List<Image> pages = new List<Image>();
            try
            {
                foreach (string file in _pdfFiles)
                    pages.Add(Image.FromFile(file));
                WritePdf(path, pages, quality);
            }
            finally
            {
                foreach (Image img in pages)
                    img.Dispose();
                _pdfFiles.Clear();
            }
        }

        public static void AddFileToTif(string path)
        {
            _tifFiles.Add(path);
        }

        /// <summary>
        /// 把排队的图像文件依次作为页写成一个多页 TIF，然后清空队列
        /// </summary>
        public static void ConvertToTif(string path)
        {
            //先把各页读进内存，不锁文件，输出路径可以是排队的页之一
            List<Image> pages = new List<Image>();
            try
            {
                foreach (string file in _tifFiles)
                    pages.Add(Image.FromStream(new MemoryStream(File.ReadAllBytes(file))));
                if (pages.Count == 0)
                    return;
                EncoderParameters ep = new EncoderParameters(1);
                ep.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
                pages[0].Save(path, Codec("image/tiff"), ep);
                for (int i = 1; i < pages.Count; i++)
                {
                    ep.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
                    pages[0].SaveAdd(pages[i], ep);
                }
                ep.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.Flush);
                pages[0].SaveAdd(ep);
            }
            finally
            {
                foreach (Image img in pages)
                    img.Dispose();
                _tifFiles.Clear();
            }
        }
    }
}
