namespace CamScan
{
    public static class GlobalEnum
    {
        /// <summary>
        /// 多张图片合并成的文件类型（MergerInfo.FileMergeType）：0 PDF、1 不合并（保留 JPG）、2 TIF
        /// </summary>
        public static class FileMergeType
        {
            public const int PDF = 0;
            public const int None = 1;
            public const int TIF = 2;
        }
    }
}
