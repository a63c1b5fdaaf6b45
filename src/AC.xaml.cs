/*
 * Plain settings container: four properties each read and write their own private backing field
 * directly, with no validation or change notification, so unset values stay at the type defaults
 * of 0 and false.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CamScan
{
    public class ACInfo
    {
        /// <summary>
        /// 拍摄类型
        /// </summary>
        private int _capturetype;
        /// <summary>
        /// 自动连拍时间间隔
        /// </summary>
        private int _sec;
        /// <summary>
        /// 打开即拍摄
        /// </summary>
        private bool _openaf;
        /// <summary>
        /// 拼接
        /// </summary>
        private int _mergertype;

        public int CaptureType
        {
            get { return _capturetype; }
            set { _capturetype = value; }
        }

        /// <summary>
        /// Any int is accepted, including zero or negative, and stored unchanged.
        /// </summary>
        public int Sec
        {
            get { return _sec; }
            set { _sec = value; }
        }

        /// <summary>
        /// Reads false until assigned.
        /// </summary>
        public bool OpenAf
        {
            get { return _openaf; }
            set { _openaf = value; }
        }

        public int MergerType
        {
            get { return _mergertype; }
            set { _mergertype = value; }
        }
    }
}
