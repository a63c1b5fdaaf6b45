// 替身：设备厂商 SDK 的条码 / 身份证识别库，只有程序调用到的函数。
// ReadBarCode 用 ZXing.Net 真正识别条码；ReadCard 是什么也识别不出的替身（结果为空）。
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using ZXing;

public static class CmRecongizeHelper
{
    /// <summary>
    /// 识别各文件中的条码，结果（文件,格式,内容）写到 strSavePath + ".csv"，返回识别到的内容，
    /// 没有条码时返回空串且不写文件；读不出的文件（如 PDF）跳过
    /// </summary>
    public static string ReadBarCode(string[] files, string strSavePath)
    {
        BarcodeReader reader = new BarcodeReader();
        reader.Options.TryHarder = true;
        List<string> texts = new List<string>();
        StringBuilder csv = new StringBuilder();
        foreach (string file in files)
        {
            Result[] results;
            try
            {
                using (Bitmap bmp = new Bitmap(file))
                    results = reader.DecodeMultiple(bmp);
            }
            catch (System.Exception)
            {
                continue;
            }
            if (results == null)
                continue;
            foreach (Result r in results)
            {
                texts.Add(r.Text);
                csv.AppendLine(Quote(file) + "," + r.BarcodeFormat + "," + Quote(r.Text));
            }
        }
        if (texts.Count > 0)
            File.WriteAllText(strSavePath + ".csv", csv.ToString(), Encoding.UTF8);
        return string.Join(" ", texts);
    }

    private static string Quote(string s)
    {
        return "\"" + s.Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// 替身：不识别证件，总是返回空串
    /// </summary>
    public static string ReadCard(string[] files, int nCardType, string strSavePath)
    {
        return "";
    }
}
