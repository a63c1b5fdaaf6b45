namespace CamScan
{
    public static class GlobalEnum
    {
        /// <summary>
        /// 多张图片合并成的文件类型（MergerInfo.FileMergeType）：0 PDF、1 不合并（保留 JPG）、2 TIF，
        /// 与 MergerInfo 注释 "0:PDF ,1:JPG,2:DOC" 一致
        /// </summary>
        public static class FileMergeType
        {
            public const int PDF = 0;
            public const int None = 1;
            public const int TIF = 2;
        }
    }
}
