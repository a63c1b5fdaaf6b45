/*
 * These partial MainWindow members load two startup flags from an XML file under the application
 * base directory, build plan buttons in sp_plan and start a capture when one is clicked. They also
 * close the video capture display and keep single-image cutting from running while multi-cut is
 * open. A plan button's click finds its position among sp_plan children and uses it to pick the
 * matching SelBTI entry. It then applies that entry's parameters, sets the capture flags and calls
 * CallCapture.
 */
namespace CamScan
{
    using CamScan_Language;
    using Microsoft.Http;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Xml;
    using WinShell;

    public partial class MainWindow
    {
        public void ReadOpenModelXML()
        {
            string str = AppDomain.CurrentDomain.BaseDirectory;
            XmlDocument doc = new XmlDocument();
            doc.Load(str + @"\cfg\CamScan_cfg\OpenModel.xml");
            // The Model read sits outside the try, so a missing file, a missing Model element or
            // an unparsable value throws to the caller; only IsShowTray failures are caught below.
            if (doc.DocumentElement["Model"].HasAttribute("value"))
            {
                // Convert.ToBoolean on a string accepts "true" or "false" in any case, while a
                // value such as "1" throws FormatException.
                this._bOpenModel = Convert.ToBoolean(doc.DocumentElement["Model"].Attributes["value"].Value);
            }

            try
            {
                if (doc.DocumentElement["IsShowTray"].HasAttribute("value"))
                {
                    this._bIsShowTray = Convert.ToBoolean(doc.DocumentElement["IsShowTray"]
                        .Attributes
                        ["value"]
                        .Value);
                }
            }
            catch (Exception ex)
            {
                // Any IsShowTray failure, including a missing element, falls back to false and is
                // logged instead of thrown.
                this._bIsShowTray = false;
                LogHelper.WriteErrorLog("读取是否支持精简窗口配置出错。" + ex.Message);
            }
        }

        /// <summary>
        /// 加入方案按钮
        /// </summary>
        /// <param name="bti"></param>
        public void AddPlanBT(ButtonInfo bti)
        {
            // Fixed 62x72 tile holding a 30px icon above a white caption that wraps.
            Button btn = new Button();
            btn.Width = 62;
            btn.Height = 72;
            btn.IsEnabled = bti.IsEnabled;
            StackPanel sp = new StackPanel();
            sp.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            sp.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            System.Windows.Controls.Image imgOSD = new System.Windows.Controls.Image();
            imgOSD.Width = imgOSD.Height = 30;
            imgOSD.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            imgOSD.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            imgOSD.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(bti.Path, UriKind.RelativeOrAbsolute));

            TextBlock tb = new TextBlock();
            tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            tb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            tb.TextWrapping = TextWrapping.WrapWithOverflow;
            tb.Text = bti.EffecName;
            tb.Foreground = Brushes.White;
            tb.Margin = new Thickness(0, 5, 0, 0);

            sp.Children.Add(imgOSD);
            sp.Children.Add(tb);

            btn.Content = sp;
            // A resource reference resolves the style at runtime and follows it if the resource is
            // replaced.
            btn.SetResourceReference(System.Windows.FrameworkElement.StyleProperty, "ButtonStyle_MainBT");

            btn.Click +=
                delegate(object a, RoutedEventArgs b)
                {
                    // The button ID is stored before the index checks, so it changes even when no
                    // capture follows.
                    this.nCaptureButtonID = bti.ID;
                    // The button's position among sp_plan children is its SelBTI index, so buttons
                    // must be added in SelBTI order; for example, the third button gives index 2.
                    int index = -1;
                    foreach (Button bt in this.sp_plan.Children)
                    {
                        index++;
                        if (bt == btn) break;
                    }

                    if (index >= 0 && index < this.SelBTI.Count)
                    {
                        if (index >= 0 && index < this.SelBTI.Count)
                        {
                            if (this.SetPlanCaptureParameter(this.SelBTI[index]))
                            {
                                this.IsPlanCaperture = true;
                                // With CaptureStyle 1, a new capture starts only while
                                // _byteDoubleCapture is null; any other style always starts a new
                                // one.
                                if (this.Capture_LBI.CaptureStyle == 1)
                                {
                                    if (null == this._byteDoubleCapture)
                                    {
                                        this._bNewCapture = true;
                                    }
                                    else
                                    {
                                        this._bNewCapture = false;
                                    }
                                }
                                else
                                {
                                    this._bNewCapture = true;
                                }

                                // The caption is recorded globally before CallCapture runs.
                                GlobalHelper._strCapBtnName = bti.EffecName;
                                this.CallCapture();
                            }
                        }
                    }
                };
            btn.ToolTip = bti.EffectTips;
            this.sp_plan.Children.Add(btn);
            // Buttons are tracked in _planBt as well as shown in sp_plan.
            this._planBt.Add(btn);
        }

        /// <summary>
        /// 关闭视频展台
        /// </summary>
        public void CloseVCap()
        {
            // The display is hidden and the flag cleared before the helper closes the device and
            // the thread is stopped.
            this.canvas_vcap.Visibility = Visibility.Hidden;
            this.con_vcap.Visibility = Visibility.Hidden;
            _bIsVcapOpen = false;
            CaptureHelper.CloseVCap();
            if (null != _vcapThread)
            {
                // Clearing the reference lets a later open create a new thread, and the null check
                // lets this run when no thread exists.
                _vcapThread.Abort();
                _vcapThread = null;
            }

            //关闭镜头绘图线程
            if (CaptureHelper._bIsDrawingVCaptrue)
            {
                CaptureHelper._bIsDrawingVCaptrue = false;
            }

            CaptureHelper._curVDevName = null;
        }

        /// <summary>
        /// 多次连续裁切功能与单图裁切互斥
        /// </summary>
        /// <returns></returns>
        private bool MutexMultiCut()
        {
            if (this.IsOpenMultiCut)
            {
                wAlreadyOpenMulti win = new wAlreadyOpenMulti();
                bool bRe = false;
                win.Closed +=
                    delegate(object a, EventArgs b)
                    {
                        if (win._bIsOK)
                        {
                            // Skew is set first, then toggling IsChecked off and on forces the
                            // Checked event to fire even if the button was already checked.
                            this._leftBorderInfo.Skew = 1;
                            this.rb_dantucaiqie.IsChecked = false;
                            this.rb_dantucaiqie.IsChecked = true;
                            bRe = true;
                        }
                    };
                // ShowDialog blocks until the window closes, so the Closed handler has set bRe
                // before it is returned.
                win.ShowDialog();
                return bRe;
            }
            else
            {
                // With no multi-cut open, single-image cutting may proceed.
                return true;
            }
        }
    }
}
