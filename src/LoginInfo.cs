namespace CamScan
{
    /// <summary>
    /// 云服务器地址与账号
    /// </summary>
    public class LoginInfo
    {
        public string Url { get; set; }
        public string User { get; set; }
        public string Pwd { get; set; }
    }
}
