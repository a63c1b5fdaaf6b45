/*
 * Runs a timed-capture countdown shown in two labels. CapTimer starts a one-second
 * DispatcherTimer, and each tick parses the number shown in lbl_sc and counts it down. When the
 * count reaches 1, a tick raises EventCapture_ByTime unless GlobalHelper._SaveImg is set and shows
 * a capture message. The next tick finds no number, resets the label to Sec and increments
 * CurCount. The label itself holds the countdown state, and the stop button halts the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CamScan
{
    /// <summary>
    /// UserControl_SC.xaml 的交互逻辑
    /// </summary>
    public partial class UserControl_SC : UserControl
    {

        public event EventHandler EventCapture_ByTime;
        /// <summary>
        /// 时间间隔
        /// </summary>
        private int _sec;

        /// <summary>
        /// 倒计时
        /// </summary>
        private int _curCount;

        /// <summary>
        /// 中止事件传递
        /// </summary>
        private EventArgs _stop;
        /// <summary>
        /// 时间间隔
        /// </summary>
        public int Sec
        {
            get { return _sec; }
            // The setter writes the label through Dispatcher.Invoke so it works from other
            // threads. It also restarts the visible countdown, because each tick reads the label.
            set { _sec = value; this.Dispatcher.Invoke(new Action(() => { this.lbl_sc.Content = this.Sec; })); }
        }
        /// <summary>
        /// 倒计时
        /// </summary>
        public int CurCount
        {
            get { return _curCount; }
            // The counter label is likewise updated through the dispatcher, so CurCount can be set
            // from any thread.
            set { _curCount = value; this.Dispatcher.Invoke(new Action(() => { this.lbl_curcount.Content = CurCount.ToString(); })); }
        }
        /// <summary>
        /// 中止按钮
        /// </summary>
        public EventArgs Stop
        {
            get { return _stop; }
            set { _stop = value; }
        }

        public DispatcherTimer timer;
        public UserControl_SC()
        {
            InitializeComponent();
            this.btn_stop.Click += (a, b) =>
            {
                if (this.timer.IsEnabled)
                {
                    this.timer.Stop();
                }
            };

            this.grid_move.MouseDown += (a, b) =>
            {
                
            };
        }
        /// <summary>
        /// 定时拍照
        /// </summary>
        public void CapTimer()
        {
            // DispatcherTimer ticks run on the UI thread, so timer_Tick can touch the labels
            // directly.
            this.timer = new DispatcherTimer();
            this.timer.Interval = TimeSpan.FromMilliseconds(1000);
            this.timer.Tick += new EventHandler(timer_Tick);
            this.timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            int curValue;
             
            try
            {
                // The label holds an int after a countdown step or a string after a reset, and
                // Convert.ToInt32 accepts both. The capture message fails to parse and becomes -1.
                curValue = Convert.ToInt32(lbl_sc.Content);
            }
            catch
            { 
                curValue = -1;
            }

            //如果显示为0
            if (curValue<= 0)
            {
                // Trace with Sec 3: the label goes 3 to 2, then 2 to 1, and the capture fires at
                // 1. The message then reads as -1, so the label returns to "3" and CurCount rises
                // by one, a cycle of four ticks.
                lbl_sc.Content = Sec.ToString();
                this.CurCount += 1;
            }
                //如果大于0
                
            else if (curValue > 0)
            {
                //如果等于1，则拍照
                if (curValue-1 == 0)
                {
                    // While _SaveImg is true the label stays at 1, so each following tick tries
                    // the capture again.
                    if (GlobalHelper._SaveImg == false)
                    {
                        LogHelper.WriteLog("---------");
                        lbl_sc.Content = System.Windows.Application.Current.Resources["string_SC_Capture"] as string;
                        if (this.EventCapture_ByTime != null)
                        {
                            this.EventCapture_ByTime(this, new EventArgs());
                        } 
                      
                    }
                    else
                    {
                        LogHelper.WriteLog("*****");
                    }
                }
                else
                {
                    // This stores an int, which the next tick parses again.
                    lbl_sc.Content = curValue - 1;
                }
            }
        }
    }
}
