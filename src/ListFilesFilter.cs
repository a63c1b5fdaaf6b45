using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace CamScan
{
    class ListFilesFilter
    {
        /// <summary>
        /// By default only image extensions are enabled.
        /// </summary>
        static ListFilesFilter() {
            ImageFilesFilter = ".jpg,.jpeg,.png,.gif,.bmp,.tif";
            ExeFilesFilter = ".docx,.pdf,.txt";

            ImageEnable = true;
            ExeFilesEnable = false;
            FolderEnable = false;
        }

        /// <summary>
        /// Returns an empty string when neither list is enabled.
        /// </summary>
        public static string FilesFilter
        {
            get
            {
                string requestURI = "";

                if (ImageEnable)
                {
                    requestURI += ImageFilesFilter;
                }

                if (ExeFilesEnable)
                {
                    requestURI += (requestURI == "" ? "" : ",") + ExeFilesFilter;
                }

                return requestURI;
            }
        }


        /// <summary>
        /// The file's extension is matched, in any case, as a substring of ImageFilesFilter; a name
        /// with no extension gives false.
        /// </summary>
        public static bool IsImage(string szImg)
        {
            FileInfo fi = new FileInfo(szImg);
            if (fi == null)
            {
                return false;
            }

            string sExt = fi.Extension;

            if (sExt.Length > 0 && ImageFilesFilter.IndexOf(sExt, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            return false;
        }


        public static string ImageFilesFilter { get;set;}


        public static string ExeFilesFilter { get; set; }

        public static bool ImageEnable { get; set; }

        public static bool ExeFilesEnable { get; set; }

        public static bool FolderEnable { get; set; }
    }
}
