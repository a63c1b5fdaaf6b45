namespace CamScan
{
    /// <summary>
    /// DevResInfo.xml 中一台设备的 VID、PID、分辨率和图像类型
    /// </summary>
    public class DevResInfo
    {
        /// <summary>
        /// RecordResolution writes VID and PID as four uppercase hex digits; they are compared in
        /// lowercase against the device display name.
        /// </summary>
        public string Dev_VID { get; set; }
        public string Dev_PID { get; set; }
        public int Dev_Width { get; set; }
        public int Dev_Height { get; set; }
        public string Dev_Type { get; set; }
    }
}
