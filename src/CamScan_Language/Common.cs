using System.Globalization;

namespace CamScan_Language
{
    public static class Common
    {
        /// <summary>
        /// 当前语言文件名：界面语言为中文时用中文字典，否则用英文字典
        /// </summary>
        public static string CurrentLanguageFile
        {
            get
            {
                // Every Chinese variant, such as zh-CN or zh-TW, gets the Chinese dictionary; any
                // other UI language falls back to English.
                return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh"
                    ? "Dictionary_Language_CN.xaml"
                    : "Dictionary_Language_EN.xaml";
            }
        }
    }
}
