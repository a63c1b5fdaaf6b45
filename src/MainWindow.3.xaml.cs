/*
 * Handles the capture side of the main window. It shows the selected image's size, merges captured
 * files into one PDF or TIF, and builds per-capture settings by laying a plan button over the main
 * settings. It also runs automatic capture from a detection count, re-captures into an existing
 * file, handles Ctrl+digit hotkeys through a low-level keyboard hook, fits the preview to the
 * window, switches device or resolution, and loads a device resolution list from XML. The hotkey
 * path fills the Capture_* fields, merges them through SetPlanCaptureParameter and then calls
 * CallCapture. Much of the state is shared through static CaptureHelper fields, such as preview
 * sizes, the scale tempAM and the raw frame buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Diagnostics;
using CmmImageHelper;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using Application = System.Windows.Application;
using Microsoft.Win32;

namespace CamScan
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shows "width X height ; size Kb" for the image file when exactly one list item is
        /// selected. The work is posted with BeginInvoke, so it runs later on the UI thread. The
        /// outer try only covers the posting, not the delegate body.
        /// </summary>
        private void SetPicSize()
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(delegate
                {
                    // With no selection or more than one selected item, the size text is hidden
                    // and cleared.
                    if (listbox_img.SelectedIndex < 0 || listbox_img.SelectedItems.Count > 1)
                    {
                        text_size.Visibility = Visibility.Hidden;
                        tb_size.Text = "";
                        return;
                    }
                    // The list box index is used directly as the index into _photos, so the two
                    // must stay in the same order.
                    string path = _photos[listbox_img.SelectedIndex].Path;

                    if (System.IO.File.Exists(path))
                    {
                        // The extension is lowercased before comparing, so ".JPG" matches too. Any
                        // other type, such as a PDF, falls through to the hiding code at the end.
                        string ext = System.IO.Path.GetExtension(path).ToLower();
                        if (ext == ".jpg" || ext == ".bmp" || ext == ".tif" || ext == ".png")
                        {
                            FileInfo info = new FileInfo(path);
                            // Whole kilobytes, truncated: a 1536-byte file shows as 1.
                            long size = info.Length / 1024;
                            System.Drawing.Image img = null;
                            try
                            {
                                // If the image cannot be loaded, the size text is hidden.
                                img = new Bitmap(path);
                            }
                            catch (Exception e)
                            {
                                // When the file cannot be decoded as a bitmap, the text is hidden,
                                // just as for an unsupported type.
                                img = null;
                                text_size.Visibility = Visibility.Hidden;
                                tb_size.Text = "";
                                return;
                            }
                            text_size.Visibility = Visibility.Visible;
                            // For example, 2480X3508 ; 1200Kb.
                            tb_size.Text = img.Width + "X" + img.Height + " ; " + size + "Kb";
                            // A Bitmap loaded from a path keeps the file open until it is
                            // disposed, so it is released right after its size is read.
                            img.Dispose();
                            return;
                        }

                    }
                    // Reached when the file does not exist or its extension is not one of the four
                    // listed.
                    text_size.Visibility = Visibility.Hidden;
                    tb_size.Text = "";
                }));
            }
            catch (Exception e)
            {

            }
        }

        //OCR
        public List<string> MutiCaptureImgPro(string strFilePath, MergerInfo mi, List<string> listFilePath)
        {
            // When a merge type is set, all files in listFilePath are combined into one output,
            // the source files are deleted, and the same list is returned holding only the merged
            // path. With FileMergeType.None the list comes back untouched.
            if (mi.FileMergeType != GlobalEnum.FileMergeType.None)
            {
                if (mi.FileMergeType == GlobalEnum.FileMergeType.PDF)
                {
                    foreach (string filePath in listFilePath)
                    {
                        // Each file is queued into the helper's pending PDF in list order, and
                        // ConvertToPDF below writes them out as one document.
                        CmmImageHelper.CmmImageHelper.AddFileToPdf(filePath);
                    }

                    //合并PDF
                    if (listFilePath.Count > 0)
                    {
                        // The PDF takes the first file's path with its extension swapped:
                        // "D:\scan\001.jpg" becomes "D:\scan\001.PDF".
                        strFilePath = listFilePath[0].Substring(0, listFilePath[0].LastIndexOf(".")) + ".PDF";
                    }
                    else
                    {
                        // An empty list falls back to the passed path for the PDF name.
                        strFilePath = strFilePath.Substring(0, strFilePath.LastIndexOf(".")) + ".PDF";
                    }
                    // Writes the queued files to strFilePath, passing this.ipi.PDFP along.
                    CmmImageHelper.CmmImageHelper.ConvertToPDF(strFilePath, this.ipi.PDFP);
                    LogHelper.WriteLog("合并pdf完成");
                }
                else if (mi.FileMergeType == GlobalEnum.FileMergeType.TIF)
                {

                    // Pages are queued in list order before ConvertToTif writes the combined file.
                    foreach (string filePath in listFilePath)
                    {
                        CmmImageHelper.CmmImageHelper.AddFileToTif(filePath);
                    }

                    // Unlike the PDF branch, the TIF name always comes from the strFilePath
                    // argument: "D:\scan\001.jpg" becomes "D:\scan\001.TIF".
                    strFilePath = strFilePath.Substring(0, strFilePath.LastIndexOf(".")) + ".TIF";
                    CmmImageHelper.CmmImageHelper.ConvertToTif(strFilePath);
                    LogHelper.WriteLog("合并tif完成");
                }
                // Removes the source files after merging. A file that cannot be deleted is skipped
                // silently and stays on disk.
                foreach (string filePath in listFilePath)
                {
                    try
                    {
                        // TIF 页合并成 TIF 时结果以第一页命名，在 Windows 上就是这一页的文件，不能删
                        if (string.Compare(filePath, strFilePath, true) != 0)
                            File.Delete(filePath);
                    }
                    catch (Exception ep)
                    {

                    }
                }
                // The caller's list object is changed in place, so any other reference to it also
                // ends up holding only the merged path.
                listFilePath.Clear();
                listFilePath.Add(strFilePath);
            }

            return listFilePath;
        }

        /// <summary>
        /// Builds the settings for one capture. Each field takes the button's value unless it
        /// equals SpecialControl, in which case the main window's current value is used. For
        /// example, a button whose IPI.Format equals SpecialControl captures with this.IPI.Format.
        /// The results go into new Capture_* objects, so the main settings are not changed.
        /// </summary>
        public bool SetPlanCaptureParameter(ButtonInfo bntInfo)
        {
            try
            {
                ImgProInfo tmpIPI = new ImgProInfo();
                tmpIPI.Word = bntInfo.IPI.Word != SpecialControl ? bntInfo.IPI.Word : this.IPI.Word;
                tmpIPI.WM = bntInfo.IPI.WM != SpecialControl ? bntInfo.IPI.WM : this.IPI.WM;
                tmpIPI.Type = bntInfo.IPI.Type != SpecialControl ? bntInfo.IPI.Type : this.IPI.Type;
                tmpIPI.Noisy = bntInfo.IPI.Noisy != SpecialControl ? bntInfo.IPI.Noisy : this.IPI.Noisy;
                tmpIPI.JpgP = bntInfo.IPI.JpgP != SpecialControl ? bntInfo.IPI.JpgP : this.IPI.JpgP;
                tmpIPI.Format = bntInfo.IPI.Format != SpecialControl ? bntInfo.IPI.Format : this.IPI.Format;
                tmpIPI.FontHV = bntInfo.IPI.FontHV != SpecialControl ? bntInfo.IPI.FontHV : this.IPI.FontHV;
                tmpIPI.Font = bntInfo.IPI.Font != SpecialControl ? bntInfo.IPI.Font : this.IPI.Font;
                tmpIPI.Distort = bntInfo.IPI.Distort != SpecialControl ? bntInfo.IPI.Distort : this.IPI.Distort;
                tmpIPI.Bk = bntInfo.IPI.Bk != SpecialControl ? bntInfo.IPI.Bk : this.IPI.Bk;
                tmpIPI.AdjustSkew = bntInfo.IPI.AdjustSkew != SpecialControl ? bntInfo.IPI.AdjustSkew : this.IPI.AdjustSkew;

                // Capture_IPI is assigned before the other groups are built. If a later line
                // throws, this group stays set while the later groups keep their earlier values.
                this.Capture_IPI = tmpIPI;

                LeftBordInfo tmpLBI = new LeftBordInfo();
                tmpLBI.CaptureSize = bntInfo.LBI.CaptureSize != SpecialControl ? bntInfo.LBI.CaptureSize : this.LeftBorderInfo.CaptureSize;
                tmpLBI.CaptureStyle = bntInfo.LBI.CaptureStyle != SpecialControl ? bntInfo.LBI.CaptureStyle : this.LeftBorderInfo.CaptureStyle;
                tmpLBI.Exp = bntInfo.LBI.Exp != SpecialControl ? bntInfo.LBI.Exp : this.LeftBorderInfo.Exp;
                tmpLBI.Skew = bntInfo.LBI.Skew != SpecialControl ? bntInfo.LBI.Skew : this.LeftBorderInfo.Skew;
                this.Capture_LBI = tmpLBI;

                MergerInfo tmpMI = new MergerInfo();
                tmpMI.CaptureType = bntInfo.MI.CaptureType != SpecialControl ? bntInfo.MI.CaptureType : this.MI.CaptureType;
                tmpMI.FileMergeType = bntInfo.MI.FileMergeType != SpecialControl ? bntInfo.MI.FileMergeType : this.MI.FileMergeType;
                tmpMI.MergerType = bntInfo.MI.MergerType != SpecialControl ? bntInfo.MI.MergerType : this.MI.MergerType;
                tmpMI.OpenAF = bntInfo.MI.OpenAF != SpecialControl ? bntInfo.MI.OpenAF : this.MI.OpenAF;
                tmpMI.Sec = bntInfo.MI.Sec != SpecialControl ? bntInfo.MI.Sec : this.MI.Sec;
                tmpMI.Sensitivity = bntInfo.MI.Sensitivity != SpecialControl ? bntInfo.MI.Sensitivity : this.MI.Sensitivity;

                this.Capture_MI = tmpMI;

                // A FunType equal to SpecialControl becomes 0 here, not the main window's value.
                this.Capture_FunType = bntInfo.FunType != SpecialControl ? bntInfo.FunType : 0;

                // Video settings have no per-button override; the main window's VI is used as is.
                this.Capture_VI = this.VI;

                SaveInfo tmpSI = new SaveInfo();
                // Proix treats null, not SpecialControl, as "not set by the button".
                tmpSI.Proix = bntInfo.SI.Proix != null ? bntInfo.SI.Proix : this.SI.Proix;
                tmpSI.Barcode = bntInfo.SI.Barcode != SpecialControl ? bntInfo.SI.Barcode : this.SI.Barcode;
                tmpSI.Data = bntInfo.SI.Data != SpecialControl ? bntInfo.SI.Data : this.SI.Data;
                tmpSI.SN = bntInfo.SI.SN != SpecialControl ? bntInfo.SI.SN : this.SI.SN;
                // The folder and the folder per plan always come from the main settings; a button
                // cannot override them.
                tmpSI.Folder = this.SI.Folder;
                tmpSI.SaveByPlan = this.SI.SaveByPlan;
                this.Capture_SI = tmpSI;

                return true;
            }
            catch (Exception e)
            {
                // Any exception is shown in full in a message box, and false tells the caller the
                // capture settings may be incomplete.
                System.Windows.MessageBox.Show(e.ToString());
                return false;
            }
        }

        //检查纸张
        public void AutoCapture()
        {
            // Asks the image helper for a detection count on the current preview frame. The count
            // is stored even when the auto-capture panel is hidden.
            _nAutoCaptureResult = CmmImageHelper.CmmImageHelper.CheckShoootImage(CaptureHelper._mainDevVideo, CaptureHelper._mainDevVideoWidthPreview, CaptureHelper._mainDevVideoHeigthPreview, 24, 10);

            if (uAC.Visibility == Visibility.Visible)
            {
                // Scales the count so the bar fills as it reaches Sensitivity. With Sensitivity 5,
                // each step adds 20, so a count of 3 shows 60.
                uAC.pro_load.Value = (_nAutoCaptureResult * (100 / Capture_MI.Sensitivity));

                // Below the threshold, the panel shows the detecting text along with the progress
                // bar.
                if (_nAutoCaptureResult < Capture_MI.Sensitivity)
                {
                    uAC.lbl_acStaic.Content = System.Windows.Application.Current.Resources["string_Detecting"] as string;
                    uAC.pro_load.Visibility = Visibility.Visible;
                }
                else if (_nAutoCaptureResult == Capture_MI.Sensitivity)
                {
                    // Exactly at the threshold, one capture is triggered. _bIsACing is set first,
                    // so higher counts that arrive during the capture do not switch the label to
                    // the paging text.
                    _bIsACing = true;
                    // The bar is forced to 100 here rather than taken from the scaled count.
                    uAC.pro_load.Value = 100;
                    uAC.lbl_acStaic.Content = System.Windows.Application.Current.Resources["string_Capturing"] as string;
                    CallCapture();
                }
                else
                {

                    // Counts above the threshold mean paging. That text, with the bar collapsed,
                    // shows only while no auto-capture is running.
                    if (!_bIsACing)
                    {
                        uAC.lbl_acStaic.Content = System.Windows.Application.Current.Resources["string_Paging"] as string;//付纸
                        uAC.pro_load.Visibility = Visibility.Collapsed;//付纸只显示滚动条，不显示进度
                    }

                }

            }
        }

        //从注册表里拿组件的安装位置
        public string GetValueRegEdit(string path, string name)
        {
            // Reads a named value under HKEY_LOCAL_MACHINE and returns it as a string. A missing
            // key, missing value or any read error gives "".
            string result = "";
            try
            {
                RegistryKey localmachine = Registry.LocalMachine;
                using (RegistryKey key = localmachine.OpenSubKey(path))
                {
                    result = key.GetValue(name).ToString();
                }
            }
            catch (Exception ep)
            {
                return "";
            }
            return result;
        }

        public string TryGetSoftwarePath(string softName)
        {
            // Looks up softName + ".exe" under the App Paths key and returns the key's default
            // value when it is a string. Otherwise it returns "". Registry errors are rethrown,
            // wrapped.
            string SoftWarePath = string.Empty;
            string GivePath = string.Empty;
            string section = "";
            object rv = null;
            RegistryKey localmachine = null;
            RegistryKey key = null;
            try
            {
                localmachine = Registry.LocalMachine;
                // The key is opened read-only (false). A name such as "WINWORD" is looked up as
                // "...\App Paths\WINWORD.exe".
                key = localmachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + softName + ".exe", false);

                // An absent App Paths entry returns "" at once; the finally block still closes the
                // handles.
                if (null == key)
                    return "";

                // The empty value name reads the key's default value. If the key has no default
                // value, GetValueKind throws, and the exception comes out wrapped as "Reading
                // registry error!".
                rv = key.GetValue(section);
                RegistryValueKind rk = key.GetValueKind(section);

                // Only the plain String kind is accepted. An ExpandString default value is left
                // unread, and the method returns "".
                if (RegistryValueKind.String == rk)
                    GivePath = rv.ToString();

            }
            catch (System.Security.SecurityException ex)
            {
                // Unlike GetValueRegEdit, this method does not swallow errors, so callers must
                // handle these exceptions.
                throw new System.Security.SecurityException("You have no right to read the registry!", ex);

            }
            catch (Exception ex)
            {
                throw new Exception("Reading registry error!", ex);
            }
            finally
            {
                //close the registry key

                if (localmachine != null)
                {
                    localmachine.Close();
                    localmachine = null;
                }

                if (key != null)
                {
                    key.Close();
                    key = null;
                }
            }

            // An empty path, whether not found or not a string, is reported as "".
            if (GivePath != string.Empty)
            {
                SoftWarePath = GivePath;
            }
            else
            {
                SoftWarePath = null;
                return "";
            }

            return SoftWarePath;

        }

        /// <summary>
        /// Captures one frame from the current device, runs it through the image-processing
        /// pipeline with the main window's settings, and writes the first result over oldPath.
        /// Returns true only if the save succeeded. _bReplace is false and GlobalHelper._SaveImg is
        /// true while this runs.
        /// </summary>
        public bool ReplaceCapture(string oldPath)
        {
            _bReplace = false;

            bool result = false;
            GlobalHelper._SaveImg = true;

            string newpath = oldPath;
            CmmCaptureHelper.CaptureImage(CaptureHelper._curDevHandle);
            // The raw frame size is read from CaptureHelper only after CaptureImage has run.
            int _nWidth = CaptureHelper._nRWidth;
            int _nHeight = CaptureHelper._nRHeight;
            // Three bytes per pixel, so a 1920 x 1080 frame needs 6,220,800 bytes.
            int buffersize = _nWidth * _nHeight * 3;
            byte[] data = new byte[buffersize];
            // If no raw frame is available, the zero-filled buffer is still passed on to
            // processing.
            if (CaptureHelper._byteRDev != null)
                CaptureHelper._byteRDev.CopyTo(data, 0);

            CaptureHelper.SetImg(data, _nWidth, _nHeight);

            CmmImageHelper.CmmImageHelper.SetImage(data, _nWidth, _nHeight, 24);
            

            CmmImageHelper.CmmImageHelper.WaterMark waterMark = new CmmImageHelper.CmmImageHelper.WaterMark();
            CmmImageHelper.CmmImageHelper.ImageProcess imgpro = new CmmImageHelper.CmmImageHelper.ImageProcess();

            float devxdpi = 0;
            float devydpi = 0;
            // Fills the device DPI locals and imgpro's maximum resolution fields through ref.
            CaptureHelper.GetDPI(ref devxdpi, ref devydpi, ref imgpro.MaxWidthResolution, ref imgpro.MaxHeightResolution);
            CmmCaptureHelper.GetCurResolution(CaptureHelper._curDevHandle, ref CaptureHelper._mainDevVideoWidthEffect, ref CaptureHelper._mainDevVideoHeigthEffect, 0);
            CmmImageHelper.CmmImageHelper.OpenStanderDevice(CmmCaptureHelper.CheckLicense(CaptureHelper._curDevHandle));
            imgpro.devXDpi = (int)devxdpi;
            imgpro.devYDpi = (int)devydpi;
            LeftBordInfo leftBorderInfo_tmp = _leftBorderInfo;
            // The crop rectangle is computed from the current left-panel settings before the other
            // processing options are set.
            imgpro = CaculateCropRect(imgpro, leftBorderInfo_tmp);
            imgpro.DocImageProcess = _leftBorderInfo.CaptureSize;
            // The angle becomes quarter turns: 0, 90, 180 and 270 map to 0, 1, 2 and 3.
            imgpro.RotateMode = Convert.ToInt32(_captureAngle) / 90;
            imgpro.Color = ipi.Type;
            imgpro.Denoise = ipi.Noisy;
            imgpro.isAdjustSkew = ipi.AdjustSkew;
            imgpro.isTextDirectory = ipi.FontHV;
            // Ratio of the video size to the captured frame size. For a 3840-wide video and a
            // 1920-wide frame, widthScale is 2.0.
            imgpro.widthScale = (float)CaptureHelper._mainDevVideoWidth / _nWidth;
            imgpro.heightScale = (float)CaptureHelper._mainDevVideoHeigth / _nHeight;

            imgpro.waterMark = waterMark;

            // Processing can produce several images, but only the one at index 0 is saved.
            CmmImageHelper.CmmImageHelper.ProcessImage(imgpro);

            int count = CmmImageHelper.CmmImageHelper.GetImageCount();
            bool open = false;
            if (count >= 1)
            {
                int width = 0, height = 0, stride = 0;
                int buffer_size = stride;
                // Fills width, height, stride and the needed buffer size through ref. That buffer
                // size then sets the array length below.
                CmmImageHelper.CmmImageHelper.GetImageSizeAt(0, ref width, ref height, ref stride, ref buffer_size);
                //转为位图数据
                byte[] buffer = new byte[buffer_size];
                CmmImageHelper.CmmImageHelper.GetImageAt(buffer, 0, buffer_size);
                // Writes the first processed image to the original path using ipi.JpgP, replacing
                // the old file.
                open = CmmImageHelper.CmmImageHelper.SaveImage(newpath, ipi.JpgP, buffer, width, height, stride);
            }
            // _SaveImg is cleared even when processing produced no image.
            GlobalHelper._SaveImg = false;

            if (open)
            {
                result = true;//the file has saved ok.
                // The capture sound plays only after a successful save.
                CaptureSound();

            }
            else
            {
                result = false;
            }
            _bReplace = true;

            return result;

        }

        #region 快捷键
        //安装键盘处理函数
        private void InstallKeyBoardHook()
        {
            // A nonzero hKeyBoardHook means the hook is already installed, so calling this again
            // does nothing.
            if (hKeyBoardHook == 0)
            {
                // The delegate is kept in a field so it stays referenced for as long as Windows
                // holds the native callback. A collected delegate would crash the hook.
                KeyboardHookProcedure = new HookProc(KeyboardHookProc);
                // WH_KEYBOARD_LL with thread id 0 installs a low-level hook that sees key events
                // from all applications on the desktop, not just this window.
                Process threadResult = Process.GetCurrentProcess();
                ProcessModule processModule = threadResult.MainModule;
                //设置线程的键盘钩子监控
                hKeyBoardHook = SetWindowsHookEx(WH_KEYBOARD_LL, KeyboardHookProcedure, GetModuleHandle(processModule.ModuleName), 0);
            }
        }
        /// <summary>
        /// Called by Windows for each keyboard event. Ctrl+1, Ctrl+2 and Ctrl+3 start a capture
        /// with the matching plan or tray button, and Ctrl+0 brings up the main window. Returning 1
        /// stops a key from going further; other keys go on through CallNextHookEx.
        /// </summary>
        private int KeyboardHookProc(int nCode, int wParam, IntPtr lParam)
        {

            if (nCode >= 0 && wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN)
            {
                // lParam points to the low-level keyboard data, and vkCode is the virtual-key
                // code, which is cast to Keys.
                KeyboardHookStruct KeyDataFromHook = (KeyboardHookStruct)Marshal.PtrToStructure(lParam, typeof(KeyboardHookStruct));

                //判断Ctrl组合键
                Keys keyData = (Keys)KeyDataFromHook.vkCode;


                //Ctrl+1
                if ((System.Windows.Forms.Control.ModifierKeys == Keys.Control && keyData == Keys.D1))
                {
                    // The first press starts a one-second timer that clears itself. Further
                    // presses within that second are swallowed, which stops key repeat from firing
                    // several captures. Ctrl+1, Ctrl+2 and Ctrl+3 share this one timer, so any of
                    // them blocks the others for that second.
                    if (timerHotKey == null)
                    {
                        timerHotKey = new System.Windows.Threading.DispatcherTimer();
                        timerHotKey.Interval = TimeSpan.FromMilliseconds(1000);
                        timerHotKey.Tick += (a, b) =>
                        {
                            timerHotKey.Stop();
                            timerHotKey = null;
                        };
                        timerHotKey.Start();
                    }
                    else
                    {
                        return 1;
                    }

                    // In tray mode, the tray window is activated. If its camera is already
                    // running, it captures with tray button 0; otherwise it is opened and started.
                    if (GlobalHelper.g_main._bIsShowTray)//托盘状态
                    {
                        w_floatTray.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            w_floatTray.Activate();
                        }));

                        if (win_FloatTray.bTrayState)//托盘拍照
                        {
                            w_floatTray.CaptureButtonMothod(0);
                        }
                        else//打开摄像头
                        {
                            // The window changes are posted to the dispatcher so the hook returns
                            // without waiting on UI work. Buzzer2 runs on its own thread.
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ShowTray_HideMain();
                                win_FloatTray.bTrayState = true;
                            }));
                            Thread t = new Thread(Buzzer2);
                            t.Start();
                        }
                    }
                    else//主界面
                    {
                        // When the main window is hidden, the hotkey only brings it back and takes
                        // no picture.
                        if (this.Visibility == Visibility.Hidden)
                        {
                            w_floatTray.HideTray_ShowMain();
                            Activate();
                        }
                        else if (SelBTI.Count >= 1)//主界面下的组合方案
                        {
                            // These direct assignments are replaced right after by the merged
                            // copies from SetPlanCaptureParameter. They remain only if that call
                            // fails.
                            Capture_IPI = SelBTI[0].IPI;
                            Capture_LBI = SelBTI[0].LBI;
                            Capture_MI = SelBTI[0].MI;
                            Capture_FunType = SelBTI[0].FunType;
                            Capture_SI = SelBTI[0].SI;
                            IsPlanCaperture = false;
                            GlobalHelper._strCapBtnName = "";

                            SetPlanCaptureParameter(SelBTI[0]);
                            CallCapture();
                        }
                    }

                    // Returning 1 keeps the handled hotkey from reaching other windows. Passing it
                    // to the next hook at the end lets the key through.
                    return 1;
                }


                //Ctrl+2
                if ((System.Windows.Forms.Control.ModifierKeys == Keys.Control && keyData == Keys.D2))
                {
                    // Same flow as Ctrl+1, using tray button 1 and the second selected plan, which
                    // needs at least two selected.
                    if (timerHotKey == null)
                    {
                        timerHotKey = new System.Windows.Threading.DispatcherTimer();
                        timerHotKey.Interval = TimeSpan.FromMilliseconds(1000);
                        timerHotKey.Tick += (a, b) =>
                        {
                            timerHotKey.Stop();
                            timerHotKey = null;
                        };
                        timerHotKey.Start();
                    }
                    else
                    {
                        return 1;
                    }

                    if (GlobalHelper.g_main._bIsShowTray)//托盘状态
                    {
                        w_floatTray.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            w_floatTray.Activate();
                        }));


                        if (win_FloatTray.bTrayState)
                        {
                            w_floatTray.CaptureButtonMothod(1);
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ShowTray_HideMain();
                                win_FloatTray.bTrayState = true;
                            }));

                            Thread t = new Thread(Buzzer2);
                            t.Start();
                        }
                    }
                    else
                    {
                        if (this.Visibility == Visibility.Hidden)
                        {
                            w_floatTray.HideTray_ShowMain();
                            Activate();
                        }
                        else if (SelBTI.Count >= 2)
                        {
                            Capture_IPI = SelBTI[1].IPI;
                            Capture_LBI = SelBTI[1].LBI;
                            Capture_MI = SelBTI[1].MI;
                            Capture_FunType = SelBTI[1].FunType;
                            Capture_SI = SelBTI[1].SI;
                            IsPlanCaperture = false;
                            GlobalHelper._strCapBtnName = "";

                            SetPlanCaptureParameter(SelBTI[1]);
                            CallCapture();
                        }
                    }
                    return 1;
                }



                //Ctrl+3
                if ((System.Windows.Forms.Control.ModifierKeys == Keys.Control && keyData == Keys.D3))
                {
                    // Same flow as Ctrl+1, using tray button 2 and the third selected plan, which
                    // needs at least three selected.
                    if (timerHotKey == null)
                    {
                        timerHotKey = new System.Windows.Threading.DispatcherTimer();
                        timerHotKey.Interval = TimeSpan.FromMilliseconds(1000);
                        timerHotKey.Tick += (a, b) =>
                        {
                            timerHotKey.Stop();
                            timerHotKey = null;
                        };
                        timerHotKey.Start();
                    }
                    else
                    {
                        return 1;
                    }

                    if (GlobalHelper.g_main._bIsShowTray)//托盘状态
                    {
                        w_floatTray.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            w_floatTray.Activate();
                        }));

                        if (win_FloatTray.bTrayState)
                        {
                            w_floatTray.CaptureButtonMothod(2);
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ShowTray_HideMain();
                                win_FloatTray.bTrayState = true;
                            }));

                            Thread t = new Thread(Buzzer2);
                            t.Start();
                        }
                    }
                    else
                    {
                        if (this.Visibility == Visibility.Hidden)
                        {
                            w_floatTray.HideTray_ShowMain();
                            Activate();
                        }
                        else if (SelBTI.Count >= 3)
                        {
                            Capture_IPI = SelBTI[2].IPI;
                            Capture_LBI = SelBTI[2].LBI;
                            Capture_MI = SelBTI[2].MI;
                            Capture_FunType = SelBTI[2].FunType;
                            Capture_SI = SelBTI[2].SI;
                            IsPlanCaperture = false;
                            GlobalHelper._strCapBtnName = "";

                            SetPlanCaptureParameter(SelBTI[2]);
                            CallCapture();
                        }
                    }
                    return 1;
                }

                //Ctrl+0 唤醒主窗体
                if ((System.Windows.Forms.Control.ModifierKeys == Keys.Control && keyData == Keys.D0))
                {
                    // Ctrl+0 brings the main window back from the tray when it is hidden or when
                    // _bOpenModel is false. There is no return 1 here, so the key still goes on to
                    // the next hook.
                    if (!GlobalHelper.g_main._bOpenModel || this.Visibility == Visibility.Hidden)
                    {
                        GlobalHelper._Wwin_FloatTray.HideTray_ShowMain();
                    }

                    Activate();
                }
            }
            //否则就进入系统消息队列
            return CallNextHookEx(hKeyBoardHook, nCode, wParam, lParam);
        }
        #endregion 快捷键


        /// <summary>
        /// Estimates a size from a percentage times the video pixel count times a fixed factor,
        /// divided by 1000. With ratio 50 and a 1920 x 1080 video: 0.5 x 2,073,600 x 0.6853739 /
        /// 1000 ≈ 710.6.
        /// </summary>
        public static double GetJPGSize(double ratio)
        {
            double result = ratio / 100 * CaptureHelper._mainDevVideoHeigth * CaptureHelper._mainDevVideoWidth * 0.6853739;
            return result / 1000;

        }

        public void FitCapture5Win()
        {
            // The old scale is saved before InitCameraPreviewWithVideoWindow updates tempAM
            // through ref. Both are needed to move the overlays from the old scale to the new one.
            double dOld = CaptureHelper.tempAM;
            int videoW, videoH;
            videoW = 0;
            videoH = 0;
            // The ref arguments are passed height first, then width.
            CaptureHelper.GetCurResolution(ref videoH, ref videoW);
            InitCameraPreviewWithVideoWindow(grid_capture_all.ActualWidth, grid_capture_all.ActualHeight, videoW, videoH,
                  ref CaptureHelper._dVideoCtrl_W,
                  ref CaptureHelper._dVideoCtrl_H, ref CaptureHelper.tempAM, ref pro_11);
            // Pro_Max is inversely tied to the new scale: a tempAM of 0.5 gives 16.
            Pro_Max = 8 / CaptureHelper.tempAM;

            //显示分辨率
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The resolution index is clamped into the list: 7 with five entries shows entry
                // 4, and a negative index shows entry 0.
                int index = CaptureHelper.GetCurResolution();
                if (index >= CaptureHelper._resList.Count)
                {
                    index = CaptureHelper._resList.Count - 1;
                }
                else if (index < 0)
                {
                    index = 0;
                }
                label_Resolution.Content = CaptureHelper._resList[index];
            }));

            // Invoke, not BeginInvoke, so the image control is resized before the overlays are
            // rescaled below.
            this.Dispatcher.Invoke(new Action(() =>
            {
                ZoomTooltip(CurrentVideoRadio + "%");
                //必须适应窗体后再设置缩略图的大小
                if (dSaveVideoCtrl_W == 0 || dSaveVideoCtrl_H == 0)
                {
                    // The first time through, the control's unrotated size is stored as the
                    // baseline for 0 and 180 degrees.
                    dSaveVideoCtrl_H = CaptureHelper._imgCapture.Height;
                    dSaveVideoCtrl_W = CaptureHelper._imgCapture.Width;
                }
                // At 90 or 270 degrees the preview is turned, so width takes the video control's
                // height and height ends up equal to its width. An 800 x 600 control becomes 600
                // wide and 800 tall.
                if (_captureAngle == 90 || _captureAngle == 270)
                {
                    CaptureHelper._imgCapture.Width = (double)CaptureHelper._dVideoCtrl_H;
                    double B = (double)CaptureHelper._dVideoCtrl_W / CaptureHelper._dVideoCtrl_H;
                    CaptureHelper._imgCapture.Height = B * CaptureHelper._dVideoCtrl_H;
                }
                else
                {
                    CaptureHelper._imgCapture.Width = dSaveVideoCtrl_W;
                    CaptureHelper._imgCapture.Height = dSaveVideoCtrl_H;
                }
            }));

            // Overlays are rescaled only when there was an earlier scale, which also keeps the
            // division below off zero, and the window size has changed.
            if (dOld != 0)
                if (CaptureHelper._bIsWindowSizeChanged == true)
                {
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        if (_bIsVcapOpen == true)
                        {
                            // Each position and size is divided by the old scale to get unscaled
                            // units, then multiplied by the new one. A left of 100 at scale 0.5
                            // becomes 200 units, then 160 at scale 0.8.
                            double LeftOld = (double)con_vcap.GetValue(Canvas.LeftProperty) / dOld;
                            double TopOld = (double)con_vcap.GetValue(Canvas.TopProperty) / dOld;
                            double widthOld = con_vcap.ActualWidth / dOld;
                            double heightOld = con_vcap.ActualHeight / dOld;
                            con_vcap.Width = widthOld * CaptureHelper.tempAM;
                            con_vcap.Height = heightOld * CaptureHelper.tempAM;
                            con_vcap.SetValue(Canvas.TopProperty, TopOld * CaptureHelper.tempAM);
                            con_vcap.SetValue(Canvas.LeftProperty, LeftOld * CaptureHelper.tempAM);
                        }
                        if (con_shoudong != null)
                        {
                            double LeftOld1 = (double)con_shoudong.GetValue(Canvas.LeftProperty) / dOld;
                            double TopOld1 = (double)con_shoudong.GetValue(Canvas.TopProperty) / dOld;
                            double widthOld1 = con_shoudong.Width / dOld;
                            double heightOld1 = con_shoudong.Height / dOld;
                            con_shoudong.Width = widthOld1 * CaptureHelper.tempAM;
                            con_shoudong.Height = heightOld1 * CaptureHelper.tempAM;
                            con_shoudong.SetValue(Canvas.TopProperty, TopOld1 * CaptureHelper.tempAM);
                            con_shoudong.SetValue(Canvas.LeftProperty, LeftOld1 * CaptureHelper.tempAM);

                        }
                    }));
                }
            CaptureHelper.xList.Initialize();
            CaptureHelper.yList.Initialize();
            CaptureHelper.anglist.Initialize();
            // Both flags are reset so the next window resize is picked up again.
            CaptureHelper._bIsSetCapWH = false;
            CaptureHelper._bIsWindowSizeChanged = false;

        }


        private void img_capture_video_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 摄像头窗口隐藏至托盘，点击托盘图标显示窗口后，托盘自动隐藏
        /// </summary>
        public void ShowTray_HideMain()
        {
            _bOpenModel = false;//屏蔽醒目框，用于保证托盘执行正常

            // Hides the main window and hands capture to the floating tray window at the top right
            // of the primary screen. The tray gets the main window's current settings, and the
            // main window's draw thread is stopped after the tray starts capturing.
            w_floatTray.nTime = 0;
            if (w_floatTray == null)
            {
                return;
            }

            if (ws != null)
            {
                // An open ws window is closed before the main window hides.
                ws.Close();
            }

            Hide();

            // The tray receives the main window's save, left-panel, image-processing and merge
            // settings, so tray captures use them.
            w_floatTray.SI = this.SI;
            w_floatTray.LBI = this.LeftBorderInfo;
            w_floatTray.IPI = this.IPI;
            w_floatTray.MI = this.MI;

            w_floatTray.Top = 21;
            // The position is fixed from the top-right corner of the primary screen only.
            w_floatTray.Left = SystemParameters.PrimaryScreenWidth - 262;

            _bOpenModel = false;
            w_floatTray.Show();

            if (w_floatTray._drawThread == null)
            {
                w_floatTray.lbl_cap_tip.Content = System.Windows.Application.Current.Resources["string_main_OpenVideoNow_Plans"] as string;//托盘模式下不包含智能拍摄的时候需要提示”摄像头启动中“
            }

            // The tray camera is started before the main draw thread is aborted below.
            w_floatTray.RunCapture();

            if (_drawThread != null)
            {
                _drawThread.Abort();
            }
        }

        /// <summary>
        /// 摄像头换更改事件
        /// </summary>
        public void DevChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Switches to the camera chosen in the device list. If the same device is open in
                // the vcap view, that view is closed first and a tip is shown.
                string strDispalyName = this.listbox_DeviceItem.SelectedItem.ToString();

                if (GlobalHelper._vDevOpen == true)//vcap
                {
                    String dispName = CmmCaptureHelper.GetDisplayName(listbox_DeviceItem.SelectedIndex, 0);
                    if (CaptureHelper._devSubList[CaptureHelper._curVDevIndex].DeviceDisplayName.ToString() == dispName)
                    {
                        wtpNocamer = new win_Tip(System.Windows.Application.Current.Resources["string_main_Switching_Plans"] as string);
                        wtpNocamer.Show();
                        CloseVCap();
                    }
                }
                // Keeps the text after the last colon and the one character that follows it: "0:
                // USB Camera" becomes "USB Camera".
                strDispalyName = strDispalyName.Substring(strDispalyName.LastIndexOf(":") + 2);
                popup_DeviceName.IsOpen = false;
                if (OpenDev(listbox_DeviceItem.SelectedIndex))//打开摄像头
                {
                    string content = strDispalyName.ToString();
                    if (content.Length > 15)
                    {
                        // Long names are cut to 15 characters plus "...", while the tooltip keeps
                        // the full name.
                        content = content.Substring(0, 15) + "...";
                    }

                    label_DeviceName.Content = content;
                    label_DeviceName.ToolTip = strDispalyName.ToString();
                }
                // ShowCapture(1) runs whether or not OpenDev succeeded. An exception in this
                // handler is logged and shown.
                ShowCapture(1);
            }
            catch (Exception ep)
            {
                // The error is logged and a failure tip is shown. The device list selection keeps
                // the new entry.
                LogHelper.WriteErrorLog("切换摄像头出错：" + ep.Message);
                new win_Tip(Application.Current.Resources["string_main_NoVideoFaile_Plans"] as string).Show();
            }
        }

        /// <summary>
        /// 分辨率,图像类型发生变更
        /// </summary>
        public void VideoTypeResolutionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early when either list is empty, has no selection, or has an index past its
            // items, so the parsing below always has a selected entry.
            if (listbox_Resolution.Items.Count == 0 || listbox_VideoType.Items.Count == 0 || listbox_Resolution.Items.Count <= listbox_Resolution.SelectedIndex ||
                listbox_VideoType.Items.Count <= listbox_VideoType.SelectedIndex || listbox_Resolution.SelectedIndex == -1 || listbox_VideoType.SelectedIndex == -1)
            {
                return;
            }

            string strResolution = this.listbox_Resolution.SelectedItem.ToString();
            // "3: 1920X1080" becomes "1920X1080".
            strResolution = strResolution.Substring(strResolution.LastIndexOf(":") + 2);
            this.label_Resolution.Content = strResolution;
            //重新显示

            string strVideoType = this.listbox_VideoType.SelectedItem.ToString();
            strVideoType = strVideoType.Substring(strVideoType.LastIndexOf(":") + 2);
            this.label_VideoType.Content = strVideoType;
            popup_Resolution.IsOpen = false;
            popup_VideoType.IsOpen = false;

            // The resolution text must use an uppercase X between width and height: "1920X1080"
            // gives 1920 and 1080.
            string[] strMaxResolution = strResolution.Split('X');
            // The resolution change also passes the selected video type index, so both selections
            // are applied together.
            CaptureHelper.ChangeResolution(Convert.ToInt32(strMaxResolution[0]), Convert.ToInt32(strMaxResolution[1]), this.listbox_VideoType.SelectedIndex);
            RecordResolution(Convert.ToInt32(strMaxResolution[0]), Convert.ToInt32(strMaxResolution[1]));

            // The selected resolution index is kept in dvi.CurRes.
            this.dvi.CurRes = this.listbox_Resolution.SelectedIndex;
        }

        public bool ReadResolution()
        {
            // Loads the per-device resolution list from cfg\CamScan_cfg\DevResInfo.xml under the
            // application folder into _listDevRes. Returns false when the file is missing or
            // cannot be parsed.
            string strFilePath = System.AppDomain.CurrentDomain.BaseDirectory + "\\cfg\\CamScan_cfg\\DevResInfo.xml";
            if (!File.Exists(strFilePath))
            {
                return false;
            }
            // The list is cleared only after the file is found. A missing file leaves the earlier
            // contents in place.
            _listDevRes.Clear();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(strFilePath);
                XmlNode xmlNode = doc.SelectSingleNode("DevConfig");
                XmlNodeList xmlNodeList = xmlNode.ChildNodes;
                foreach (XmlNode xNode in xmlNodeList)
                {
                    DevResInfo drI = new DevResInfo();
                    XmlElement xe = (XmlElement)xNode;
                    XmlNodeList xxe = xe.ChildNodes;
                    // Each device node's children are read by position, not by name: VID, PID,
                    // width, height, then type. Changing their order in the XML would read wrong
                    // fields.
                    drI.Dev_VID = xxe.Item(0).InnerText;
                    drI.Dev_PID = xxe.Item(1).InnerText;
                    drI.Dev_Width = Convert.ToInt32(xxe.Item(2).InnerText);
                    drI.Dev_Height = Convert.ToInt32(xxe.Item(3).InnerText);
                    drI.Dev_Type = xxe.Item(4).InnerText;
                    _listDevRes.Add(drI);
                }
                return true;
            }
            catch (Exception ep)
            {
                // On a parse error the list keeps any entries added before the bad node.
                LogHelper.WriteErrorLog("读取设备VID PID 分辨率出错，错误信息：" + ep.Message);
                return false;
            }
        }
    }
}
