/*
 * Runs one camera capture from trigger to saved files, and handles the menu actions that act on
 * saved files. CaptureImage triggers the device and waits for its callback flag in CaptureHelper.
 * It copies the raw 24-bit frame, passes it to CmmImageHelper for SetImage and then ProcessImage,
 * and reads back each image the processing produced. Each image is saved on its own, wrapped in a
 * single-page PDF, or, for double-sided capture, kept in the caller's ref buffer until the second
 * side arrives and the two are combined. The fields bIsSetImgOver, bIsProcessImgOver,
 * bIsDoubleCapOver, nCapWaitIndex and _threadSound carry state between calls. Fun, Fun_SavePdfTif,
 * Emial and Print pass saved paths to external programs or helpers, and the Update methods copy a
 * radio button's text and image onto a toolbar button.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WinShell;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Interop;
using System.Web;
using System.Windows.Threading;
using Newtonsoft.Json;
using System.Web.Script.Serialization;


namespace CamScan
{
    using CmmImageHelper = global::CmmImageHelper.CmmImageHelper;

    public partial class MainWindow : Window
    {
        //抓图过程
        public List<string> CaptureImage(ref byte[] byteDoubleCapture, ref int nDoubleCaptureWidth, ref int nDoubleCaptureHeight, ref int nDoubleCaptureBpp,LeftBordInfo lbi, ImgProInfo ipi, MergerInfo mi, VMInfo vi)
        {
            // Returns the paths saved by this capture. The list is empty when no frame arrives or
            // the frame has zero size. It is null when an earlier SetImage or ProcessImage is
            // still running, when either one fails, or when a buffer can't be allocated. The four
            // ref parameters hold the first side of a double-sided capture from one call to the
            // next, so the caller must pass the same variables both times.
            LogHelper.WriteLog("已进入存图函数");

            List<string> listFileResult = new List<string>();
            
            LogHelper.WriteLog("获取图像内存段");

            // Only starts the capture; the frame comes back later in CaptureHelper's fields
            // (_byteRDev, _nRWidth, _nRHeight) with isCapPicSucess set to true, and the loop below
            // waits for that flag.
            CmmCaptureHelper.CaptureImage(CaptureHelper._curDevHandle);


            // Polls every 20 ms for the device callback to set isCapPicSucess; after 500 polls
            // (about 10 s) no frame has come and the method gives up with an empty list, so no
            // blank image is saved.
            while (true)
            {
                if (nCapWaitIndex == 500)
                {
                    LogHelper.WriteLog("等待回传:"+nCapWaitIndex);
                    // nCapWaitIndex is a field, so it is set back to 0 on both ways out of the
                    // loop; otherwise the next capture would start part way through its 500 polls.
                    nCapWaitIndex = 0;
                    return listFileResult;
                }

                if (CaptureHelper.isCapPicSucess == false)
                {
                    LogHelper.WriteLog("等待上一次拍图结束");

                    System.Threading.Thread.Sleep(20);

                    nCapWaitIndex ++;
                }
                else
                {
                    LogHelper.WriteLog("跳出等待回传;"+nCapWaitIndex+"-"+CaptureHelper.isCapPicSucess);

                    nCapWaitIndex = 0;
                    break;
                }
                
                LogHelper.WriteLog("等待图像回传");
            }

            LogHelper.WriteLog("获取图像内存段结束");

            int nWidth = CaptureHelper._nRWidth;
            int nHeight = CaptureHelper._nRHeight;

            // A zero width or height from the device means there is no frame to process, so an
            // empty list is returned before any buffer is made.
            if (nHeight == 0 || nWidth == 0)
            {
                return listFileResult;
            }
            
            // Three bytes per pixel for 24-bit colour, e.g. 2592 x 1944 gives 15,116,544 bytes.
            int nBitPix = nWidth * nHeight * 3;

            // 组织数据
            byte[] dataBuf = null;
 
            // If the allocation throws, dataBuf stays null and the copy below is skipped.
            try
            {
                dataBuf = new byte[nBitPix];
            }
            catch (Exception)
            {
            }

            if (CaptureHelper._byteRDev != null && dataBuf != null)
            {
                CaptureHelper._byteRDev.CopyTo(dataBuf, 0);
            }

            LogHelper.WriteLog("拷贝图像内存段");

            // The flag and the device buffer are cleared so the next call waits for a new frame
            // instead of reusing this one.
            CaptureHelper.isCapPicSucess = false;
            CaptureHelper._byteRDev = null;

            // Any sound thread still running from an earlier capture is aborted before a new one
            // starts.
            if (_threadSound != null)
            {
                _threadSound.Abort();
                _threadSound = null;
            }
            _threadSound = new Thread(() =>
            {
                CaptureSound();
                // The thread compares itself with the field before clearing it, so an older thread
                // does not clear the reference to a newer one.
                if (_threadSound == Thread.CurrentThread)
                {
                    _threadSound.Abort();
                    _threadSound = null;
                }
            });
            _threadSound.Start();
            

            // bIsSetImgOver is false while a SetImage is in progress; a capture that arrives
            // meanwhile returns null. It is set back to true whether SetImage succeeds or fails.
            if (bIsSetImgOver == false)
            {
                return null;
            }
            bIsSetImgOver = false;

            SubCapture(dataBuf, nWidth, nHeight, vi);
            bool isSuccess = CmmImageHelper.SetImage(dataBuf, nWidth, nHeight, 24);
            if (isSuccess)
            {
                bIsSetImgOver = true;
            }
            else
            {
                bIsSetImgOver = true;
                return null;
            }

            LogHelper.WriteLog("setImage完成");

            CmmImageHelper.WaterMark pWM = new CmmImageHelper.WaterMark();

            pWM.IsWaterMark = WMINFO.bIsWaterMark;
            pWM.text = WMINFO.Text;
            pWM.FontName = WMINFO.Font;
            pWM.FontSize = WMINFO.nFontSize;
            pWM.RotateAngle = WMINFO.Rotate;
            pWM.Position = WMINFO.Pos;
            // Keeps only the last six characters of the colour string, e.g. "#FF00FF00" becomes
            // "00FF00"; the string must have at least six characters or Substring throws.
            pWM.color = WMINFO.Color.Substring(WMINFO.Color.Length - 6);
            pWM.Transparent = WMINFO.nOpacity;

            CmmImageHelper.ImageProcess ip = new CmmImageHelper.ImageProcess();

            // A result of -1 from CheckLicense skips OpenStanderDevice; any other value is passed
            // to it as the device handle.
            int nDevHandle = CmmCaptureHelper.CheckLicense(CaptureHelper._curDevHandle);
            if (nDevHandle != -1)
            {
                CmmImageHelper.OpenStanderDevice(nDevHandle);
            }
            
            string strFolder = Capture_SI.Folder;
            Capture_SI.SaveByPlan = SI.SaveByPlan;
            
            // When the configured folder is missing, saving falls back to the user's Documents
            // folder; strFolder keeps the old value, but Capture_SI.Folder is changed.
            if (!Directory.Exists(strFolder))
            {
                Capture_SI.Folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

             LogHelper.WriteLog("设置图像DPI");
            // 设置dpi
            float devXDpi = 0.0f;
            float devYDpi = 0.0f;

            

            // Fills the device DPI and writes the maximum resolution straight into ip by ref.
            CaptureHelper.GetDPI(ref devXDpi, ref devYDpi, ref ip.MaxWidthResolution, ref ip.MaxHeightResolution);

            CmmCaptureHelper.GetCurResolution(CaptureHelper._curDevHandle, ref CaptureHelper._mainDevVideoWidthEffect, ref CaptureHelper._mainDevVideoHeigthEffect, 0);

            ip.devXDpi = (int)devXDpi;
            ip.devYDpi = (int)devYDpi;

            LogHelper.WriteLog("设置图像处理参数");

            // ip is replaced by the value CaculateCropRect returns from the left-panel settings,
            // and the fields set after this call are added on top of that result.
            ip= CaculateCropRect(ip, lbi);
            ip.DocImageProcess = lbi.CaptureSize;

            // The angle in degrees becomes a quarter-turn count, e.g. 270 gives 3; integer
            // division maps 45 to 0.
            ip.RotateMode = Convert.ToInt32(_captureAngle) / 90;
            ip.Color = ipi.Type;
            ip.Denoise = ipi.Noisy;
            ip.isAdjustSkew = ipi.AdjustSkew;
            ip.isTextDirectory = ipi.FontHV;
            // Ratio of preview video size to captured frame size, e.g. a video width of 1280 and a
            // frame width of 2560 give 0.5.
            ip.widthScale = 1.0f* CaptureHelper._mainDevVideoWidth / nWidth;
            ip.heightScale = 1.0f* CaptureHelper._mainDevVideoHeigth / nHeight;
            ip.waterMark = pWM;

            LogHelper.WriteLog("设置图像处理");

            // bIsProcessImgOver is the same kind of guard for ProcessImage. The loop below retries
            // up to 150 times with a 20 ms pause (about 3 s) before giving up with null; giving up
            // or an exception sets the guard back to true, so later captures are not blocked.
            if (bIsProcessImgOver == false)
            {
                LogHelper.WriteLog("上一次图像处理没有结束，跳出");
                return null;
            }

            bIsProcessImgOver = false;
            try
            {
                for (int i = 0; i <= 150; i++)
                {
                    if (i == 150)
                    {
                        LogHelper.WriteLog("设置图像处理卡住，跳出");
                        bIsProcessImgOver = true;
                        return null;
                    }

                    // The flag holds the result of this attempt; when the date watermark is on,
                    // the second ProcessImage call below overwrites it, so the loop ends on that
                    // call's result.
                    bIsProcessImgOver = CmmImageHelper.ProcessImage(ip);

                    if (WMINFO.bIsWaterMark && WMINFO.bRightDownWater)
                    {
                        // A second pass stamps the current date and time in red at position 8,
                        // with transparency 10 and no rotation; the other ImageProcess fields are
                        // left at their defaults.
                        CmmImageHelper.ImageProcess ip2 = new CmmImageHelper.ImageProcess();

                        ip2.waterMark = new CmmImageHelper.WaterMark();
                        ip2.waterMark.IsWaterMark = WMINFO.bIsWaterMark;
                        ip2.waterMark.text = System.DateTime.Now.ToString();
                        ip2.waterMark.FontName = WMINFO.Font;
                        ip2.waterMark.FontSize = WMINFO.nFontSize;
                        ip2.waterMark.RotateAngle = 0;
                        ip2.waterMark.Position = 8;
                        ip2.waterMark.color = "FF0000";
                        ip2.waterMark.Transparent = 10;
                        bIsProcessImgOver = CmmImageHelper.ProcessImage(ip2);
                    }
                    
                    if (bIsProcessImgOver == true)
                    {
                        LogHelper.WriteLog("跳出设置图像处理");
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(20);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("设置图像处理出错:"+ex.Message);
                bIsProcessImgOver = true;
                return null;
            }

            LogHelper.WriteLog("获取文件并保存图像");

            // 获取文件并保存
            for (int i = CmmImageHelper.GetImageCount(), j = 0; j < i; j++)
            {
                int imgW = 0;
                int imgH = 0, imgBpp = 0, imgBufSize = 0;
                
                // The size must be read first, because GetImageAt fills a buffer the caller
                // allocates at exactly imgBufSize bytes.
                CmmImageHelper.GetImageSizeAt(j, ref imgW, ref imgH, ref imgBpp, ref imgBufSize);

                byte[] imgBuf = null;
                try
                {
                    imgBuf = new byte[imgBufSize];
                }
                catch(Exception)
                {
                    imgBuf = null;
                    GC.Collect();
                    return null;
                }

                CmmImageHelper.GetImageAt(imgBuf, j, imgBufSize);
                               
                // Double-sided capture uses only the first processed image; the break at the end
                // of this branch leaves the loop after it.
                if (lbi.CaptureStyle == LeftBordInfo.CaptureStyleTypes.DoubleCapture)//双面拍摄
                {
                    // 存储第一张图片，此时等待下一张                  
                    if (byteDoubleCapture == null && bIsDoubleCapOver == false)
                    { 
                        //禁用部分按钮
                        btn_capture.Dispatcher.Invoke(new Action(() =>
                        {
                            btn_capture.IsEnabled = false;
                            sp_plan.Children.Clear();
                                
                            for(int k=0; k<SelBTI.Count;k++)
                            { 
                                if(SelBTI[k].ID!=nCaptureButtonID)
                                {
                                    SelBTI[k].IsEnabled = false;
                                }
                                else
                                {
                                    SelBTI[k].IsEnabled = true;
                                }
                                  AddPlanBT(SelBTI[k]);
                            }
                        }));
                               
                        nDoubleCaptureWidth = imgW;
                        nDoubleCaptureHeight = imgH;
                        nDoubleCaptureBpp = imgBpp;
                        byteDoubleCapture = new byte[imgBufSize];
                        imgBuf.CopyTo(byteDoubleCapture, 0);


                        CaptureTooltip(Application.Current.Resources["string_main_NextPic"] as string, 2);

                        // Bytes per row, padding included, e.g. 3,000,000 bytes over 1000 rows
                        // gives a stride of 3000.
                        int effectWidth = imgBufSize / imgH;

                        System.Windows.Media.PixelFormat pf = PixelFormats.Bgr24;

                        if (nDoubleCaptureBpp == 8)
                        {
                            pf = PixelFormats.Gray8;
                        }
                        else if (nDoubleCaptureBpp == 1)
                        {
                            pf = PixelFormats.BlackWhite;                                
                        }
                        // ref parameters can't be used inside a lambda, so their values are copied
                        // to locals for the BeginInvoke callback.
                        int tmpDCW = nDoubleCaptureWidth;
                        int tmpDCH = nDoubleCaptureHeight;
                        byte[] tmpBDC = byteDoubleCapture;
                        img_combine.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            BitmapSource bm = BitmapSource.Create(tmpDCW, tmpDCH, 96, 96, pf, null, tmpBDC, effectWidth);
                               
                            // The preview bitmap is flipped vertically before it is shown.
                            Transform tform = new ScaleTransform(1, -1);
                        
                            TransformedBitmap transform = new TransformedBitmap();
                            transform.BeginInit();
                            transform.Source = bm;
                            transform.Transform = tform;
                            transform.EndInit();
                            img_combine.Source = transform;
                        }));
                     
                        // The preview fits a 140-high box for portrait images and a 200-wide box
                        // otherwise, e.g. 1000 x 1400 gives width 100, and 2000 x 1000 gives
                        // height 100.
                        if (nDoubleCaptureWidth < nDoubleCaptureHeight)
                        {
                            int nW = 140 * nDoubleCaptureWidth / nDoubleCaptureHeight;

                       
                            img_combine.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                img_combine.Height = 140;
                                img_combine.Width = nW;
                            }));
                        }
                        else
                        {
                            int nH = 200 * nDoubleCaptureHeight / nDoubleCaptureWidth;

                            img_combine.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                img_combine.Width = 200;
                                img_combine.Height = nH;
                            }));
                        }
                                
                        sp_combine.Dispatcher.BeginInvoke(new Action(() => {
                            sp_combine.Visibility = Visibility.Visible;
                        }));

                        // A Vertical merge lays the preview panel out horizontally, and every
                        // other merge type lays it out vertically.
                        if (mi.MergerType == MergerInfo.MergerTypes.Vertical)
                        {
                            sp_combine.Dispatcher.BeginInvoke(new Action(() => {
                                sp_combine.Orientation = System.Windows.Controls.Orientation.Horizontal;
                            }));
                            
                        }
                        else
                        {
                            sp_combine.Dispatcher.BeginInvoke(new Action(() => {
                                sp_combine.Orientation = System.Windows.Controls.Orientation.Vertical;
                            }));
                        }
                    }
                    else
                    {
                        // A first side is pending, so this image is the second side: the preview
                        // is hidden, all plan buttons are enabled again, and nCaptureButtonID goes
                        // back to -1.
                        sp_combine.Dispatcher.BeginInvoke(new Action(() => {
                            sp_combine.Visibility = Visibility.Hidden;
                        }));

                        //解锁禁用按钮
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            btn_capture.IsEnabled = true;
                            sp_plan.Children.Clear();
                            
                            for (int k = 0; k < SelBTI.Count; k++) 
                            { 
                                SelBTI[k].IsEnabled = true;
                                AddPlanBT(SelBTI[k]);
                            }
                            nCaptureButtonID = -1;
                        }));
                        if (imgIndex > 1 && lbi.CaptureStyle != LeftBordInfo.CaptureStyleTypes.DoubleCapture)
                        {
                            imgIndex--;
                        }

                          // The combined file gets a new path from GetFilePath; no image data is
                          // passed for naming.
                          string imagePath = GetFilePath(Capture_SI, ipi, null, 0, 0, 0);

                        bool bGrapV = false;
                        // Horizontal maps to 2, Vertical to 1 and Reverso to 3; any other merge
                        // type keeps the default of 2.
                        int nMergeStyle=2;
                        switch (mi.MergerType)
                        {                             
                            case MergerInfo.MergerTypes.Horizontal:
                                nMergeStyle = 2;
                                break;
                            case MergerInfo.MergerTypes.Vertical:
                                nMergeStyle = 1;
                                break;
                            case MergerInfo.MergerTypes.Reverso:
                                nMergeStyle = 3;
                                break;
                        }

                        bGrapV = CaptureHelper.CombineImage(byteDoubleCapture, nDoubleCaptureWidth, nDoubleCaptureHeight, nDoubleCaptureBpp,
                            imgBuf, imgW, imgH, imgBpp, nMergeStyle,
                            imagePath, ipi.JpgP);

                        // On success the ref state is cleared so the next call starts a new pair.
                        // On failure the first side stays in byteDoubleCapture, so the next
                        // capture is combined with it again.
                        if (bGrapV == true)
                        {
                            bIsDoubleCapOver = true;
                            byteDoubleCapture = null;
                            nDoubleCaptureWidth = 0;
                            nDoubleCaptureHeight = 0;
                            nDoubleCaptureBpp = 0;

                            // 纠偏操作
                            if (ipi.Distort == 1)
                            {
                                // When Distort is 1, KeyToImg is applied to the combined file
                                // after it is written.
                                CaptureHelper.KeyToImg(imagePath);
                            }

                            listFileResult.Add(imagePath);

                            // 预览窗口在第一面旁显示第二面
                            if (_wCapture_Double != null)
                            {
                                _wCapture_Double.Dispatcher.Invoke(new Action(() =>
                                {
                                    // The second side is shown beside the first in the
                                    // double-capture window, using the same bytes-per-row formula
                                    // as the first side.
                                    _wCapture_Double.DoubleCapturePreview2(imgBuf, imgW, imgH, imgBpp, imgBufSize / imgH);
                                }));
                            }

                            CaptureTooltip(Application.Current.Resources["string_main_DoubleCaptureFinish"] as string, 2);
                        }
                        else
                        {
                            CaptureTooltip(Application.Current.Resources["string_main_DoubleCapture_Fault"] as string, 2);
                        }
                    }
                    break;
                }
                else//非双面拍摄
                {
                    LogHelper.WriteLog("非双面拍照存图 , 获取存图路径");
                 
                    // The first image goes to the prepared path str_Capture_ImgPath, and every
                    // later one gets its own path from GetFilePath, e.g. with three images, j = 1
                    // and j = 2 get new paths.
                    string path = str_Capture_ImgPath;
                    if (i > 0 && j > 0)
                    {
                        path = GetFilePath(Capture_SI, ipi, imgBuf, imgW, imgH, imgBpp);
                    }
                    LogHelper.WriteLog("路径:" + path);
                 
                    // PDF capture saves with the PDF quality setting and all other styles with the
                    // JPEG quality setting.
                    if (lbi.CaptureStyle == LeftBordInfo.CaptureStyleTypes.PdfCapture )
                    {
                        CmmImageHelper.SaveImage(path, ipi.PDFP, imgBuf, imgW, imgH, imgBpp);
                    }
                    else
                    {
                        CmmImageHelper.SaveImage(path, ipi.JpgP, imgBuf, imgW, imgH, imgBpp);
                    }
                    
                    LogHelper.WriteLog("存图结束");

                    // A single normal capture, or Format 4, is wrapped in a one-page PDF next to
                    // the image. The PDF path is returned, and the intermediate image is deleted.
                    if ((mi.FileMergeType == MergerInfo.FileMergeTypes.SingleCapture 
                        && lbi.CaptureStyle == LeftBordInfo.CaptureStyleTypes.NormalCapture) 
                        || ipi.Format == 4)
                    {
                       
                        List<string> list1 = new List<string>();
                        list1.Add(path);
                        string spath = path;

                        path = Fun_SavePdfTif(list1, 1, ipi, Capture_SI);
                        // 纠偏操作
                        if (ipi.Distort == 1)
                        {
                            CaptureHelper.KeyToImg(path);
                        }
                        listFileResult.Add(path);

                        // If the first delete fails, it is tried once more after 2 seconds; an
                        // exception from that second attempt is not caught here and leaves the
                        // method.
                        try
                        {
                            File.Delete(spath);
                        }
                        catch(Exception ex)
                        { 
                            LogHelper.WriteLog("单页PDF删除图像出错:"+ex.Message);
                            LogHelper.WriteLog("等待2秒再次删除");
                            System.Threading.Thread.Sleep(2000);
                            File.Delete(spath);
                            LogHelper.WriteLog("删除完成");
                        }
                        finally
                        { 
                            LogHelper.WriteLog("单页PDF删除图像结束");
                        }
                    }
                    else
                    {
                        // 纠偏操作
                        if (ipi.Distort == 1)
                        {
                            CaptureHelper.KeyToImg(path);
                        }
                        listFileResult.Add(path);

                        LogHelper.WriteLog("非双面拍摄图像加入列表");
                    }
                }
             
            }

            // SaveSubCapture runs only when at least one file was saved.
            if (listFileResult.Count > 0)
            {
                SaveSubCapture();
            }

            return listFileResult;
        }

        //菜单处理
        public void Fun(List<string> listFilePath,int nFunStyle)
        {
            // Runs one menu action on the given paths, chosen by nFunStyle from 1 to 8; any other
            // value, or an empty list, does nothing.
            if (listFilePath.Count <= 0)
                return;

            switch (nFunStyle)
            { 
                case 1://email发送
                    string strPath1 = string.Empty;
                    // Each path is added with a leading space and quotes, e.g. two files give `
                    // "a.jpg" "b.jpg"`.
                    foreach (string s in listFilePath)
                    {
                        strPath1 += " \"" + s + "\"";
                    }

                    string sCurPath = AppDomain.CurrentDomain.BaseDirectory;

                    // 是否找到系统安装文件
                    string sPath = TryGetSoftwarePath("OUTLOOK");
                    // An empty string from TryGetSoftwarePath means Outlook was not found; a
                    // message is shown instead.
                    if (sPath != "")
                    {
                        // The paths go to Outlook after /a, each in quotes: /a "<path1>" "<path2>".
                        strPath1 = "/a" + strPath1;
                        API.ShellExecute(IntPtr.Zero, "open", sPath, strPath1, sCurPath, ShowCommands.SW_SHOWNORMAL);
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.Resources["string_main_NotDetected_Plans"] as string);
                        return;
                    }
                    break;
                case 2://打印操作
                    // The catch only sees errors from queuing the call, because Print runs later
                    // on the UI thread.
                    try
                    {
                        this.Dispatcher.BeginInvoke(new Action(() => {
                            // When the main window is visible it prints its own selection;
                            // otherwise the floating tray window prints.
                            if (this.Visibility == Visibility.Visible)
                            {
                                Print();
                            }
                            else
                            {
                                w_floatTray.Print();
                            }
                        }));
                    }
                    catch (Exception)
                    {
                        CaptureTooltip(Application.Current.Resources["string_main_PrintFault"] as string, 2);
                    }                    
                    break;
                case 3://条码识别
                    // The paths are copied into an array. The result name is BarCode in the first
                    // file's folder, given without an extension; the CSV that is opened afterwards
                    // is that name plus ".csv".
                    string[] barCodePath = new string[listFilePath.Count];
                    for (int i = 0; i < listFilePath.Count; i++) 
                    {
                        barCodePath[i] = listFilePath[i];
                    }
                    string s1 = Path.GetDirectoryName(listFilePath[0]) + "\\BarCode";
                    string barCode = CmRecongizeHelper.ReadBarCode(barCodePath, s1);

                    s1 = s1 + ".csv";
                    if (barCode.Length <= 0)
                    {
                        CaptureTooltip(Application.Current.Resources["string_main_NoBarCode"] as string, 2);
                    }
                    else
                    {
                        // When IsOpenResult is 1, the CSV is opened if it exists; otherwise the
                        // result is shown in a tooltip, cut to 20 characters plus "...".
                        if (RI.IsOpenResult == 1)
                        {
                            if (File.Exists(s1))
                                API.ShellExecute(IntPtr.Zero, "open", s1, "", "", ShowCommands.SW_SHOWNORMAL);
                        }
                        else
                        { 
                            if(barCode.Length>20)
                            {
                                barCode = barCode.Substring(0,20) + "...";
                            }
                            CaptureTooltip((Application.Current.Resources["string_main_RecongizeSuccess"] as string) + barCode, 2);
                        }
                    }
                    break;
                case 4://身份证识别
                    LogHelper.WriteLog("身份证识别");

                    string[] idPath = new string[listFilePath.Count];
                    for (int i = 0; i < listFilePath.Count; i++)
                    {
                        idPath[i] = listFilePath[i];
                    }
                    string s2 = Path.GetDirectoryName(listFilePath[0]) + "\\ID Card";

                    LogHelper.WriteLog("调用身份证识别函数");

                    // The card type is passed as the PassportType value plus 2, e.g. 0 becomes 2;
                    // output goes to "ID Card" in the first file's folder.
                    string id = CmRecongizeHelper.ReadCard(idPath, ((int)(RI.PassportType) + 2), s2);

                    LogHelper.WriteLog("识别结果："+id);

                    s2 = s2 + ".csv";
                    if (id.Length <= 0)
                    {
                        CaptureTooltip(Application.Current.Resources["string_main_NoIDCode"] as string, 2);
                    }
                    else
                    {
                        if (RI.IsOpenResult == 1)
                        {
                            if (File.Exists(s2))
                                API.ShellExecute(IntPtr.Zero, "open", s2, "", "", ShowCommands.SW_SHOWNORMAL);
                        }
                        else
                        {
                            CaptureTooltip((Application.Current.Resources["string_main_RecongizeSuccess_ID"] as string) + " " + id, 2);
                        } 
                    }
                    break;
                // Each file is uploaded on its own; every failure shows its own message box, and
                // the progress tooltip is shown before the uploads and hidden after them.
                case 5:
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        grid_capture_tooltip.Visibility = Visibility.Visible;
                        MergeProcess("上传中");
                    }));

                    for (int i = 0; i < listFilePath.Count; i++)
                    {
                        if(CloudCapture(listFilePath[i])==false)
                        {
                            MessageBox.Show(Application.Current.Resources["string_main_UploadFailed_Plans"] as string);
                        }
                    }

                    this.Dispatcher.BeginInvoke(new Action(() => {
                        grid_capture_tooltip.Visibility = Visibility.Hidden;
                    }));
                    break;
                case 6:
                    // ToWord returns the expected output path, or null when the conversion can't
                    // start, in which case a tip window is shown.
                    string strWordPath = ToWord(listFilePath);

                    if (strWordPath != null)
                    {
                        _threadWordExcel = new Thread(() =>
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                grid_capture_tooltip.Visibility = Visibility.Visible;
                                MergeProcess("一键WORD处理中");
                            }));

                            // The empty loop checks without sleeping or a time limit until the
                            // Word file exists; only then is it added to the list.
                            do
                            {

                            } while (File.Exists(strWordPath) == false);

                            AddToList(strWordPath);

                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                grid_capture_tooltip.Visibility = Visibility.Hidden;
                            }));

                            // The thread aborts itself as its last step, after the list is updated
                            // and the tooltip is hidden. A newer Word thread in the field is left
                            // running.
                            if (_threadWordExcel == Thread.CurrentThread)
                            {
                                _threadWordExcel.Abort();
                                _threadWordExcel = null;
                            }
                        });
                        _threadWordExcel.Start();
                    }
                    else
                    {
                        win_Tip win_tip = new win_Tip(Application.Current.Resources["string_main_AkeyFaile_Plans"] as string);
                        win_tip.Show();

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            grid_capture_tooltip.Visibility = Visibility.Hidden;
                        }));
                    }
                    break;
                case 7://OCR重命名 单张图片
                    // Each image is renamed from its OCR title; an empty title leaves that file as
                    // it is.
                    for (int i = 0; i < listFilePath.Count; i++)
                    {
                        bool bfile = true;
                        string orcTitle = OCRTitle(listFilePath[i]);
                        if (orcTitle != "")
                        {
                            //O替换为0
                            orcTitle = orcTitle.Replace('O', '0');
                            // The new name is the OCR text in the same folder with the same
                            // extension, and 'O' is replaced by '0', e.g. "AB1O2.jpg" becomes
                            // "AB102.jpg". An existing file of that name is kept, and this image
                            // keeps its own name.
                            string _strNewFilePath = Path.GetDirectoryName(listFilePath[i]) + "\\" + orcTitle + Path.GetExtension(listFilePath[i]);

                            try
                            {
                                File.Copy(listFilePath[i], _strNewFilePath, false);
                            }
                            catch (Exception)
                            {
                                bfile = false;
                            }


                            // Doubled backslashes are collapsed so the path matches _photos
                            // entries. Each match is replaced by a Photo for the new file that
                            // keeps the IsDistort and IsEdit flags.
                            listFilePath[i] = listFilePath[i].Replace("\\\\", "\\");

                            for (int j = 0; j < _photos.Count; j++)
                            {
                                if (bfile && (_photos[j].Path == listFilePath[i] || _photos[j].Path.Equals(listFilePath[i])))
                                {
                                    Photo m_photo1 = new Photo(_strNewFilePath);

                                    m_photo1.IsDistort = _photos[j].IsDistort;
                                    m_photo1.IsEdit = _photos[j].IsEdit;

                                    _photos[j] = m_photo1;
                                }
                            }
                            // The original is deleted only if its copy succeeded.
                            if(bfile)
                            { 
                                try
                                {
                                    File.Delete(listFilePath[i]);
                                }
                                catch (Exception ex)
                                {
                                    LogHelper.WriteErrorLog("OCR重命名删除原图出错：" + ex.Message);
                                }
                            }
                        }

                    }
                    break;
                case 8://OCR识别重命名 PDF
                    // Only the first path is used; unlike the single-image case, File.Copy here
                    // overwrites an existing file of the new name.
                    bool bfilepdf = true;

                    if (listFilePath.Count > 0)
                    {
                        string orcTitle = OCRTitle(listFilePath[0]);
                        if (orcTitle != "")
                        {
                            //O替换为0
                            orcTitle = orcTitle.Replace('O', '0');
                            string _strNewFilePath = Path.GetDirectoryName(listFilePath[0]) + "\\" + orcTitle + Path.GetExtension(listFilePath[0]);

                            try
                            {
                                File.Copy(listFilePath[0], _strNewFilePath, true);
                            }
                            catch (Exception)
                            {
                                bfilepdf = false;
                            }


                            // Only the first file is renamed, and the original is kept. Once the
                            // copy is made, the caller's list is changed in place to point at it.
                            if (bfilepdf)
                            {
                                listFilePath[0] = _strNewFilePath;
                            }
                        }

                    }


                    break;
            }
        }

        //保存为pdf或者tif文件
        public string Fun_SavePdfTif(List<string> list, int nStyle, ImgProInfo ipi, SaveInfo si)
        {
            // nStyle 1 makes a PDF and 2 makes a TIF; any other value returns an empty string. The
            // output name comes from the first file, e.g. "C:\scan\img001.jpg" gives
            // "C:\scan\img001.PDF". With an empty list, a new path from GetFilePath is used. The
            // path must contain a dot, or Substring throws.
            string strResult = string.Empty;
            if (nStyle == 1)//保存成pdf文件
            {
                foreach (string str in list)
                {
                    // Each file is first queued with AddFileToPdf; ConvertToPDF then writes them
                    // to strResult.
                    CmmImageHelper.AddFileToPdf(str);
                }

                if (list.Count > 0)
                {
                    strResult = list[0].Substring(0, list[0].LastIndexOf(".")) + ".PDF";
                }
                else
                {
                    strResult = GetFilePath(si,ipi, null, 0, 0, 0);
                    strResult = strResult.Substring(0, strResult.LastIndexOf(".")) + ".PDF";
                }

                CmmImageHelper.ConvertToPDF(strResult,ipi.PDFP);
            }
            else if (nStyle == 2)//保存为tif文件
            {

                foreach (string str in list)
                {
                    // The TIF path works the same way: files are queued first, and ConvertToTif
                    // writes them to one file.
                    CmmImageHelper.AddFileToTif(str);

                }
                if (list.Count > 0)
                {
                    strResult = list[0].Substring(0, list[0].LastIndexOf(".")) + ".TIF";
                }
                else
                {
                    strResult = GetFilePath(si, ipi, null, 0, 0, 0);
                    strResult = strResult.Substring(0, strResult.LastIndexOf(".")) + ".TIF";
                }
                CmmImageHelper.ConvertToTif(strResult);
            }
            return strResult;
        }

        //email菜单处理
        public void Emial()
        {
            // Sends the selected list items to MAPIMain_Net.exe in the program folder as one
            // quoted argument. Paths are separated by semicolons, with one after the last, e.g.
            // "a.jpg;b.jpg;". Nothing happens when nothing is selected.
            if (listbox_img.SelectedItems.Count <= 0)
                return;

            // 读取菜单
            string sPath = "\"";
            foreach (Photo m_photo in listbox_img.SelectedItems)
            {
                Photo tempPhoto = m_photo as Photo;
                if (tempPhoto != null)
                {
                    sPath += tempPhoto.Path;
                    sPath += ";";
                }
            }
            sPath += "\"";
            string emailPath = AppDomain.CurrentDomain.BaseDirectory + "\\MAPIMain_Net.exe";
            string sCurPath = AppDomain.CurrentDomain.BaseDirectory;

            API.ShellExecute(IntPtr.Zero, "open", emailPath, sPath, sCurPath, ShowCommands.SW_SHOWNORMAL);
        }

        //打印菜单处理
        public void Print()
        {
            // Passes the selected images to the printer program in the NimoPrint folder, each
            // quoted and followed by a space, e.g. "a.jpg" "b.jpg" with a trailing space; nothing
            // happens when nothing is selected.
            if (listbox_img.SelectedItems.Count <= 0)
                return;

            // 读取菜单
            string sPath = "";
            foreach (Photo m_photo in listbox_img.SelectedItems)
            {
                Photo tempPhoto = m_photo as Photo;
                if (tempPhoto != null)
                {
                    sPath += "\"";
                    sPath += tempPhoto.Path;
                    sPath += "\" ";
                }
            }

           
            string printPath = AppDomain.CurrentDomain.BaseDirectory + "NimoPrint\\NimoPrinter 2.0.exe";
            string PrintWorkPath = AppDomain.CurrentDomain.BaseDirectory;

            //参考EmailMapi列逻辑，打印function名称为print
            ProcessorCallApplicationHelper processorCall = new ProcessorCallApplicationHelper();
            processorCall.ProcessorCallApplication(printPath, sPath, false, "print");
        }

        /// <summary>
        /// Opens the wSet dialog with argument 4 as a modal window and gives it the current SI.
        /// </summary>
        private void menu_namerule_Click(object sender, RoutedEventArgs e)
        {
            ws = new wSet(4);
            ws.SI = SI;
            ws.ShowDialog();
        }

        /// <summary>
        /// Shows the chosen auto-cut mode on its toolbar button by copying the matching radio
        /// button's text and image; 1 and 2 have their own buttons, and 0 or any other value uses
        /// the same one as 0.
        /// </summary>
        private void UpdateAutoCut(int nCuts)
        {
            switch (nCuts)
            {
                case 0:
                    btn_autocut_text.Text = rb_huifumoren_text.Text;
                    btn_autocut_img.Source = rb_huifumoren_img.Source;
                    break;
                case 1:
                    btn_autocut_text.Text = rb_dantucaiqie_text.Text;
                    btn_autocut_img.Source = rb_dantucaiqie_img.Source;
                    break;
                case 2:
                    btn_autocut_text.Text = rb_duotucaiqie_text.Text;
                    btn_autocut_img.Source = rb_duotucaiqie_img.Source;
                    break;
                default:
                    btn_autocut_text.Text = rb_huifumoren_text.Text;
                    btn_autocut_img.Source = rb_huifumoren_img.Source;
                    break;
            }
        }

        /// <summary>
        /// Copies the matching radio button's text and image onto the caps button; 1 has its own,
        /// and every other value falls back to the one used for 0.
        /// </summary>
        private void UpdateCaps(int nCaps)
        {
            switch (nCaps)
            {
                case 0:
                    btn_caps_text.Text = rb_quanfumian_text.Text;
                    btn_caps_img.Source = rb_quanfumian_img.Source;
                    break;
                case 1:
                    btn_caps_text.Text = rb_shoudong_text.Text;
                    btn_caps_img.Source = rb_shoudong_img.Source;
                    break;
                default:
                    btn_caps_text.Text = rb_quanfumian_text.Text;
                    btn_caps_img.Source = rb_quanfumian_img.Source;
                    break;

            }
        }

        /// <summary>
        /// Copies the text and image of the radio button for capture size 0, 1 or 2 onto the
        /// image-processing button; any other value shows the same as 0.
        /// </summary>
        private void UpdateImgprocessBtn(int nCaptureSize)
        {
            switch (nCaptureSize)
            {
                case 0:
                    btn_imgprocess_Txt.Text = rb_yuanshizhaopian_text.Text;
                    btn_imgprocess_Img.Source = rb_yuanshizhaopian_img.Source;
                    break;
                case 2:
                    btn_imgprocess_Txt.Text = rb_zidongchuli_text.Text;
                    btn_imgprocess_Img.Source = rb_zidongchuli_img.Source;
                    break;
                case 1:
                    btn_imgprocess_Txt.Text = rb_wendangchuli_text.Text;
                    btn_imgprocess_Img.Source = rb_wendangchuli_img.Source;
                    break;
                default:
                    btn_imgprocess_Txt.Text = rb_yuanshizhaopian_text.Text;
                    btn_imgprocess_Img.Source = rb_yuanshizhaopian_img.Source;
                    break;
            }
        }
    }
}
