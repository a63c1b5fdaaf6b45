/*
 * Loads settings from XML files into the window's fields and controls. readXML reads one settings
 * file section by section into fields (SI, MI, RI, IPI, CSI, VI, LI, WMINFO, LeftBorderInfo and
 * others), and it checks radio buttons and sets canvas visibility from the Skew, Exp and
 * CaptureSize values, so the named controls must exist before it runs. readPlanXML turns every
 * file under the PlanInfo folder into a ButtonInfo and appends each one to ListBTI; files marked
 * isSelected also go to SelBTI, up to ten. ReadDetectGPIOXML reads one boolean from its own file
 * and falls back to true whenever it cannot read one.
 */
using System;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Drawing;
using System.Security.Principal;
using WinShell;
using CamScan_Language;
using System.Text.RegularExpressions;
using System.Windows.Threading;

namespace CamScan
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region readXML

        /// <summary>
        /// 读取Plan信息
        /// </summary>
        public void readXML(string xmlPath)
        {

            // Nothing guards the load or the early sections, so any failure here reaches the
            // caller. That covers a missing file, malformed XML, an absent element such as
            // TabControl or Dev, or text that Convert cannot parse. An absent element fails
            // because the indexer returns null and HasAttribute then throws. Fields assigned
            // before the failure keep their new values. Only the SolutionHeight/SolutionWidth,
            // Cloud, Folder and wm sections further down catch their own errors.
            XmlDocument xml = new XmlDocument();
            xml.Load(xmlPath);

            // 上次选中的项卡
            if (xml.DocumentElement["TabControl"].HasAttribute("TabSelect"))
                CurSelectTab = Convert.ToInt32(xml.DocumentElement["TabControl"].Attributes["TabSelect"].Value);

            // Each attribute is optional. When an attribute is absent, its field keeps whatever
            // value it held before the call, so the file is layered over existing values rather
            // than resetting them.
            if (xml.DocumentElement["Dev"].HasAttribute("PhotoModel"))
                DVI.PhotoModel = Convert.ToInt32(xml.DocumentElement["Dev"].Attributes["PhotoModel"].Value);

            // Integer attributes go through Convert.ToInt32. Text such as "2" parses, but "2.0" or
            // an empty value throws FormatException and aborts the rest of the method.
            if (xml.DocumentElement["LeftBordInfo"].HasAttribute("skew"))
                LeftBorderInfo.Skew = Convert.ToInt32(xml.DocumentElement["LeftBordInfo"].Attributes["skew"].Value);
            if (xml.DocumentElement["LeftBordInfo"].HasAttribute("captureStyle"))
                LeftBorderInfo.CaptureStyle = Convert.ToInt32(xml.DocumentElement["LeftBordInfo"].Attributes["captureStyle"].Value);
            if (xml.DocumentElement["LeftBordInfo"].HasAttribute("exp"))
                LeftBorderInfo.Exp = Convert.ToInt32(xml.DocumentElement["LeftBordInfo"].Attributes["exp"].Value);
            if (xml.DocumentElement["LeftBordInfo"].HasAttribute("captureSize"))
                LeftBorderInfo.CaptureSize = Convert.ToInt32(xml.DocumentElement["LeftBordInfo"].Attributes["captureSize"].Value);
            if (xml.DocumentElement["LeftBordInfo"].HasAttribute("AutoArea_Top"))
                AutoArea_Top = Convert.ToDouble(xml.DocumentElement["LeftBordInfo"].Attributes["AutoArea_Top"].Value);
            if (xml.DocumentElement["LeftBordInfo"].HasAttribute("AutoArea_Left"))
                AutoArea_Left = Convert.ToDouble(xml.DocumentElement["LeftBordInfo"].Attributes["AutoArea_Left"].Value);
            if (xml.DocumentElement["LeftBordInfo"].HasAttribute("AutoArea_Width"))
                AutoArea_Width = Convert.ToDouble(xml.DocumentElement["LeftBordInfo"].Attributes["AutoArea_Width"].Value);
            if (xml.DocumentElement["LeftBordInfo"].HasAttribute("AutoArea_Height"))
                AutoArea_Height = Convert.ToDouble(xml.DocumentElement["LeftBordInfo"].Attributes["AutoArea_Height"].Value);

            // Skew picks one of three radio buttons: 0 checks rb_huifumoren, 1 checks
            // rb_dantucaiqie and 2 checks rb_duotucaiqie. Any other value leaves all three as they
            // were, but UpdateAutoCut below still receives it.
            switch (LeftBorderInfo.Skew)
            {
                case 0:
                    rb_huifumoren.IsChecked = true;
                    break;
                case 1:
                    rb_dantucaiqie.IsChecked = true;
                    break;
                case 2:
                    rb_duotucaiqie.IsChecked = true;
                    break;
                default:
                    break;
            }

            // Called after the check state has been set and with the same Skew value, so the
            // control and the value agree when it runs.
            UpdateAutoCut(LeftBorderInfo.Skew);

            LeftBorderInfo.CaptureStyle = 0;

            // Exp drives both a radio button and the visibility of canvas_shoudong. Only value 1
            // shows the canvas, and it also resets con_shoudong to 130 by 130, discarding any size
            // left from earlier use. Values 0 and 2 collapse the canvas, and any other value
            // changes neither the buttons nor the canvas.
            switch (LeftBorderInfo.Exp)
            {
                case 0:
                    rb_quanfumian.IsChecked = true;
                    canvas_shoudong.Visibility = Visibility.Collapsed;
                    break;
                case 1:
                    rb_shoudong.IsChecked = true;
                    canvas_shoudong.Visibility = Visibility.Visible;
                    con_shoudong.Width = con_shoudong.Height = 130;
                    break;
                case 2:
                    rb_shenfenzheng.IsChecked = true;
                    canvas_shoudong.Visibility = Visibility.Collapsed;
                    break;
                default:
                    break;
            }

            // Runs once the Exp radio button and the canvas visibility are in place.
            UpdateCaps(_leftBorderInfo.Exp);

            // The case labels run 0, 2, 1. Value 1 checks rb_wendangchuli and value 2 checks
            // rb_zidongchuli. An unknown value leaves the buttons untouched but still reaches
            // UpdateImgprocessBtn.
            switch (LeftBorderInfo.CaptureSize)
            {
                case 0:
                    rb_yuanshizhaopian.IsChecked = true;
                    break;
                case 2:
                    rb_zidongchuli.IsChecked = true;
                    break;
                case 1:
                    rb_wendangchuli.IsChecked = true;
                    break;
                default:
                    break;
            }

            UpdateImgprocessBtn(LeftBorderInfo.CaptureSize);



            // 主界面右边框是否开启
            if (xml.DocumentElement["RightBordInfo"].HasAttribute("IsOpenRight"))
                isOpenRight = Convert.ToBoolean(xml.DocumentElement["RightBordInfo"].Attributes["IsOpenRight"].Value);

            // Proix is copied verbatim, so an attribute that is present but empty gives an empty
            // prefix. The IMG_ value applies only when the value read is null.
            if (xml.DocumentElement["SaveFile"].HasAttribute("Proix"))
            {
                SI.Proix = xml.DocumentElement["SaveFile"].Attributes["Proix"].Value;
                if (SI.Proix == null) SI.Proix = "IMG_";
            }
            if (xml.DocumentElement["SaveFile"].HasAttribute("Barcode"))
                SI.Barcode = Convert.ToInt32(xml.DocumentElement["SaveFile"].Attributes["Barcode"].Value);
            if (xml.DocumentElement["SaveFile"].HasAttribute("SN"))
                SI.SN = Convert.ToInt32(xml.DocumentElement["SaveFile"].Attributes["SN"].Value);
            if (xml.DocumentElement["SaveFile"].HasAttribute("Data"))
                SI.Data = Convert.ToInt32(xml.DocumentElement["SaveFile"].Attributes["Data"].Value);
            // The Folder read here is provisional; the two steps below can replace it.
            if (xml.DocumentElement["SaveFile"].HasAttribute("Folder"))
                SI.Folder = xml.DocumentElement["SaveFile"].Attributes["Folder"].Value;

            // When g_isIndependent is false, the file's Folder is replaced by the global save
            // path. This happens before the existence check below, so the global path is validated
            // as well.
            if (!GlobalHelper.g_isIndependent)
            {
                SI.Folder = GlobalHelper.g_FileSavePath;
            }

            // Last fallback: a null folder, or one that does not exist on disk, becomes the user's
            // Personal (Documents) folder. For example, Folder="D:\Scans" on a machine without
            // drive D ends up as the Documents path.
            if (SI.Folder == null || !System.IO.Directory.Exists(SI.Folder))
            {
                SI.Folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
            if (xml.DocumentElement["SaveFile"].HasAttribute("SaveByPlan"))
                SI.SaveByPlan = Convert.ToInt32(xml.DocumentElement["SaveFile"].Attributes["SaveByPlan"].Value);


            // The Merger values are plain integers with no range check here; whatever number the
            // file holds is stored.
            if (xml.DocumentElement["Merger"].HasAttribute("CaptureType"))
                MI.CaptureType = Convert.ToInt32(xml.DocumentElement["Merger"].Attributes["CaptureType"].Value);
            if (xml.DocumentElement["Merger"].HasAttribute("Sec"))
                MI.Sec = Convert.ToInt32(xml.DocumentElement["Merger"].Attributes["Sec"].Value);
            if (xml.DocumentElement["Merger"].HasAttribute("Sensitivity"))
                MI.Sensitivity = Convert.ToInt32(xml.DocumentElement["Merger"].Attributes["Sensitivity"].Value);
            if (xml.DocumentElement["Merger"].HasAttribute("OpenAF"))
                MI.OpenAF = Convert.ToInt32(xml.DocumentElement["Merger"].Attributes["OpenAF"].Value);
            // The batch merge type read next is stored in MI.FileMergeType, but the attribute it
            // comes from is spelled FileMergerType. XML attribute lookup is case- and
            // spelling-sensitive, so a file must use that exact name.
            if (xml.DocumentElement["Merger"].HasAttribute("MergerType"))
                MI.MergerType = Convert.ToInt32(xml.DocumentElement["Merger"].Attributes["MergerType"].Value);

            //添加读取批量拼接类型
            if (xml.DocumentElement["Merger"].HasAttribute("FileMergerType"))
                MI.FileMergeType = Convert.ToInt32(xml.DocumentElement["Merger"].Attributes["FileMergerType"].Value);

            // IsOpenResult is read as an integer here, not a boolean, so the file must hold a
            // number such as 0 or 1 rather than "true".
            if (xml.DocumentElement["RI"].HasAttribute("RcoType"))
                RI.RcoType = Convert.ToInt32(xml.DocumentElement["RI"].Attributes["RcoType"].Value);
            if (xml.DocumentElement["RI"].HasAttribute("PassportType"))
                RI.PassportType = Convert.ToInt32(xml.DocumentElement["RI"].Attributes["PassportType"].Value);
            if (xml.DocumentElement["RI"].HasAttribute("OcrType"))
                RI.OcrType = Convert.ToInt32(xml.DocumentElement["RI"].Attributes["OcrType"].Value);
            if (xml.DocumentElement["RI"].HasAttribute("IsOpenResult"))
                RI.IsOpenResult = Convert.ToInt32(xml.DocumentElement["RI"].Attributes["IsOpenResult"].Value);

            // The ImgPro section reads twelve integer attributes. JPGP lands in IPI.JpgP; the file
            // must use the upper-case spelling.
            if (xml.DocumentElement["ImgPro"].HasAttribute("Type"))
                IPI.Type = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["Type"].Value);
            if (xml.DocumentElement["ImgPro"].HasAttribute("Format"))
                IPI.Format = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["Format"].Value);
            if (xml.DocumentElement["ImgPro"].HasAttribute("JPGP"))
                IPI.JpgP = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["JPGP"].Value);
            if (xml.DocumentElement["ImgPro"].HasAttribute("Word"))
                IPI.Word = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["Word"].Value);
            if (xml.DocumentElement["ImgPro"].HasAttribute("Font"))
                IPI.Font = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["Font"].Value);
            if (xml.DocumentElement["ImgPro"].HasAttribute("Bk"))
                IPI.Bk = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["Bk"].Value);
            if (xml.DocumentElement["ImgPro"].HasAttribute("Noisy"))
                IPI.Noisy = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["Noisy"].Value);
            if (xml.DocumentElement["ImgPro"].HasAttribute("Distort"))
                IPI.Distort = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["Distort"].Value);
            if (xml.DocumentElement["ImgPro"].HasAttribute("FontHV"))
                IPI.FontHV = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["FontHV"].Value);
            if (xml.DocumentElement["ImgPro"].HasAttribute("AdjustSkew"))
                IPI.AdjustSkew = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["AdjustSkew"].Value);
            if (xml.DocumentElement["ImgPro"].HasAttribute("WM"))
                IPI.WM = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["WM"].Value);
            if (xml.DocumentElement["ImgPro"].HasAttribute("PDFP"))
                IPI.PDFP = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["PDFP"].Value);

            // The VCSI flags go through Convert.ToBoolean, which accepts only "true" or "false" in
            // any letter case, with surrounding whitespace allowed. A value such as "1" or "yes"
            // throws and aborts the method. The attribute deploy feeds CSI.bHighProfile.
            if (xml.DocumentElement["VCSI"].HasAttribute("deploy"))
            {
                CSI.bHighProfile = Convert.ToBoolean(xml.DocumentElement["VCSI"].Attributes["deploy"].Value);
            }
            if (xml.DocumentElement["VCSI"].HasAttribute("FloatTime"))
            {
                // FloatTime becomes CSI.nTrayHideTime as a whole number; a fractional value such
                // as "2.5" throws.
                CSI.nTrayHideTime = (int)(Convert.ToInt32(xml.DocumentElement["VCSI"].Attributes["FloatTime"].Value));
            }
            if (xml.DocumentElement["VCSI"].HasAttribute("Sound"))
            {
                CSI.bOpenSound = Convert.ToBoolean(xml.DocumentElement["VCSI"].Attributes["Sound"].Value);
            }
            if (xml.DocumentElement["VCSI"].HasAttribute("CapTip"))
            {
                CSI.bCaptureTip = Convert.ToBoolean(xml.DocumentElement["VCSI"].Attributes["CapTip"].Value);
            }
            if (xml.DocumentElement["VCSI"].HasAttribute("ShowModel"))
            {
                CSI.bShowModel = Convert.ToBoolean(xml.DocumentElement["VCSI"].Attributes["ShowModel"].Value);
            }
            if (xml.DocumentElement["VCSI"].HasAttribute("ExitWay"))
            {
                CSI.bExitWay = Convert.ToBoolean(xml.DocumentElement["VCSI"].Attributes["ExitWay"].Value);
            }



            // IsMeger is set to true before its attribute is checked. Unlike most fields here, a
            // file lacking IsMeger therefore resets it to true instead of keeping the previous
            // value.
            VI.IsMeger = Convert.ToBoolean("true");
            if (xml.DocumentElement["ViaMeger"].HasAttribute("IsMeger"))
            {
                VI.IsMeger = Convert.ToBoolean(xml.DocumentElement["ViaMeger"].Attributes["IsMeger"].Value);
            }
            if (xml.DocumentElement["ViaMeger"].HasAttribute("PosType"))
                VI.PosType = Convert.ToInt32(xml.DocumentElement["ViaMeger"].Attributes["PosType"].Value);
            if (xml.DocumentElement["ViaMeger"].HasAttribute("X"))
                VI.X = Convert.ToDouble(xml.DocumentElement["ViaMeger"].Attributes["X"].Value);
            if (xml.DocumentElement["ViaMeger"].HasAttribute("Y"))
                VI.Y = Convert.ToDouble(xml.DocumentElement["ViaMeger"].Attributes["Y"].Value);
            if (xml.DocumentElement["ViaMeger"].HasAttribute("Width"))
                VI.Width = Convert.ToDouble(xml.DocumentElement["ViaMeger"].Attributes["Width"].Value);
            if (xml.DocumentElement["ViaMeger"].HasAttribute("Height"))
                VI.Height = Convert.ToDouble(xml.DocumentElement["ViaMeger"].Attributes["Height"].Value);
            // SolutionHeight sits in its own try with an empty catch. A malformed number leaves
            // the previous nSolutionHeight in place, and loading continues instead of aborting.
            try
            {
                if (xml.DocumentElement["ViaMeger"].HasAttribute("SolutionHeight"))
                {
                    VI.nSolutionHeight = Convert.ToInt32(xml.DocumentElement["ViaMeger"].Attributes["SolutionHeight"].Value);
                }
            }
            catch (Exception ex)
            {

            }
            // Same pattern for SolutionWidth: a bad value keeps the earlier nSolutionWidth and
            // does not stop the reads that follow.
            try
            {
                if (xml.DocumentElement["ViaMeger"].HasAttribute("SolutionWidth"))
                {
                    VI.nSolutionWidth = Convert.ToInt32(xml.DocumentElement["ViaMeger"].Attributes["SolutionWidth"].Value);
                }
            }
            catch (Exception ex)
            {

            }


            VI.IsMeger = Convert.ToBoolean("true");
            if (xml.DocumentElement["ViaMeger"].HasAttribute("IsMeger"))
            {
                VI.IsMeger = Convert.ToBoolean(xml.DocumentElement["ViaMeger"].Attributes["IsMeger"].Value);
            }
            if (xml.DocumentElement["ViaMeger"].HasAttribute("PosType"))
                VI.PosType = Convert.ToInt32(xml.DocumentElement["ViaMeger"].Attributes["PosType"].Value);
            if (xml.DocumentElement["ViaMeger"].HasAttribute("X"))
                VI.X = Convert.ToDouble(xml.DocumentElement["ViaMeger"].Attributes["X"].Value);
            if (xml.DocumentElement["ViaMeger"].HasAttribute("Y"))
                VI.Y = Convert.ToDouble(xml.DocumentElement["ViaMeger"].Attributes["Y"].Value);
            if (xml.DocumentElement["ViaMeger"].HasAttribute("Width"))
                VI.Width = Convert.ToDouble(xml.DocumentElement["ViaMeger"].Attributes["Width"].Value);
            if (xml.DocumentElement["ViaMeger"].HasAttribute("Height"))
                VI.Height = Convert.ToDouble(xml.DocumentElement["ViaMeger"].Attributes["Height"].Value);




            //读取云信息
            try
            {
                // Each Cloud attribute has its own try, so a failure on one does not blank the
                // others. An absent attribute, a missing Cloud element (whose
                // NullReferenceException is caught) or any other error sets the field to "".
                // Unlike the earlier sections, these fields are always overwritten and never keep
                // a previous value.
                if (xml.DocumentElement["Cloud"].HasAttribute("URL"))
                {
                    LI.Url = xml.DocumentElement["Cloud"].Attributes["URL"].Value;
                }
                else
                {
                    LI.Url = "";
                }

            }
            catch (Exception ex)
            {
                LI.Url = "";
            }

            try
            {
                // User follows the same rule: the attribute's text if present, otherwise "" on
                // absence or error.
                if (xml.DocumentElement["Cloud"].HasAttribute("User"))
                {
                    LI.User = xml.DocumentElement["Cloud"].Attributes["User"].Value;
                }
                else
                {
                    LI.User = "";
                }

            }
            catch (Exception ex)
            {
                LI.User = "";
            }
            try
            {
                // The Password attribute follows the same rule and is stored in LI.Pwd as read,
                // with no transformation here.
                if (xml.DocumentElement["Cloud"].HasAttribute("Password"))
                {
                    LI.Pwd = xml.DocumentElement["Cloud"].Attributes["Password"].Value;
                }
                else
                {
                    LI.Pwd = "";
                }

            }
            catch (Exception ex)
            {
                LI.Pwd = "";
            }

            try
            {
                // 读取配置文件中的保存文件夹名
                if (xml.DocumentElement["Folder"].HasAttribute("name"))
                {
                    // The folder name comes from the name attribute of the Folder element. If the
                    // attribute or the element is missing, the application resource
                    // string_main_MakingPlans_Plans is used instead. That gives null if the key is
                    // missing or holds something other than a string.
                    GlobalHelper.strSaveImgFolder = xml.DocumentElement["Folder"].Attributes["name"].Value;
                }
                else
                {
                    // 如果没有此元素
                    GlobalHelper.strSaveImgFolder = System.Windows.Application.Current.Resources["string_main_MakingPlans_Plans"] as string;
                }
            }
            catch (System.Exception ex)
            {
                GlobalHelper.strSaveImgFolder = System.Windows.Application.Current.Resources["string_main_MakingPlans_Plans"] as string;
            }

            // 水印走配置文件
            try
            {
                // The whole watermark section shares one try, so the first failure stops every
                // later read without reporting anything. For example, color_G="300" overflows
                // Convert.ToByte. Color_R stays updated, but Color_G, Color_B, color and timewater
                // keep their old values.
                if (xml.DocumentElement["wm"].HasAttribute("bIsWater"))
                {
                    this.WMINFO.bIsWaterMark = Convert.ToBoolean(xml.DocumentElement["wm"].Attributes["bIsWater"].Value);
                }

                if (xml.DocumentElement["wm"].HasAttribute("strWaterWord"))
                {
                    this.WMINFO.Text = xml.DocumentElement["wm"].Attributes["strWaterWord"].Value;
                }

                if (xml.DocumentElement["wm"].HasAttribute("strFontFamily"))
                {
                    this.WMINFO.Font = xml.DocumentElement["wm"].Attributes["strFontFamily"].Value;
                }

                if (xml.DocumentElement["wm"].HasAttribute("nRotate"))
                {
                    this.WMINFO.Rotate = Convert.ToInt32(xml.DocumentElement["wm"].Attributes["nRotate"].Value);
                }

                if (xml.DocumentElement["wm"].HasAttribute("nPos"))
                {
                    this.WMINFO.Pos = Convert.ToInt32(xml.DocumentElement["wm"].Attributes["nPos"].Value);
                }

                if (xml.DocumentElement["wm"].HasAttribute("color_R"))
                {
                    // Each colour channel must be an integer from 0 to 255; anything else throws
                    // and ends the watermark section as described above.
                    this.WMINFO.Color_R = Convert.ToByte(xml.DocumentElement["wm"].Attributes["color_R"].Value);
                }

                if (xml.DocumentElement["wm"].HasAttribute("color_G"))
                {
                    this.WMINFO.Color_G = Convert.ToByte(xml.DocumentElement["wm"].Attributes["color_G"].Value);
                }

                if (xml.DocumentElement["wm"].HasAttribute("color_B"))
                {
                    this.WMINFO.Color_B = Convert.ToByte(xml.DocumentElement["wm"].Attributes["color_B"].Value);
                }

                if (xml.DocumentElement["wm"].HasAttribute("color"))
                {
                    // color is kept as raw text next to the three byte channels; nothing in this
                    // method reconciles the two.
                    this.WMINFO.Color = xml.DocumentElement["wm"].Attributes["color"].Value;
                }

                if (xml.DocumentElement["wm"].HasAttribute("timewater"))
                {
                    // The timewater attribute feeds bRightDownWater and, like the other flags,
                    // must be "true" or "false" text.
                    this.WMINFO.bRightDownWater = Convert.ToBoolean(xml.DocumentElement["wm"].Attributes["timewater"].Value);
                }
            }
            catch (System.Exception ex)
            {
            }

        }


        /// <summary>
        /// Every file in PlanInfo is parsed, whatever its extension. A file that cannot be read, lacks
        /// a required element, or holds a non-numeric value is logged and skipped, and the other
        /// plans still load. A missing PlanInfo directory throws.
        /// </summary>
        public void readPlanXML()
        {
            // PlanInfo is resolved against the application's base directory, not the current
            // working directory, so the location does not depend on where the program was started.
            String xmlfile = AppDomain.CurrentDomain.BaseDirectory + "\\PlanInfo";
            DirectoryInfo folder = new DirectoryInfo(xmlfile);
            // GetFiles gives no guaranteed order, and that order decides which selected plans
            // reach SelBTI below. This method appends to ListBTI and SelBTI without clearing them,
            // so calling it twice adds every plan again.
            foreach (FileInfo file in folder.GetFiles())
            {
                try
                {

                    // Each plan gets a fresh ButtonInfo with its own sub-objects, so one plan's
                    // settings are never shared with another's. strXMLPath records the file the
                    // plan came from.
                    ButtonInfo BTI = new ButtonInfo();
                    BTI.strXMLPath = file.FullName;

                    BTI.DI = new DevInfo();
                    BTI.LBI = new LeftBordInfo();
                    BTI.MI = new MergerInfo();
                    BTI.SI = new SaveInfo();
                    BTI.RI = new RcoInfo();
                    BTI.IPI = new ImgProInfo();

                    BTI.LI = new LoginInfo();

                    XmlDocument xml = new XmlDocument();
                    xml.Load(file.FullName);

                    // ID and nSelectedID fall back to 0 when absent. A non-numeric value throws,
                    // and the catch at the end skips the whole file.
                    if (xml.DocumentElement["State"].HasAttribute("ID"))
                    {
                        int nTemp = Convert.ToInt32(xml.DocumentElement["State"].Attributes["ID"].Value);
                        BTI.ID = nTemp;

                    }
                    else
                    {
                        BTI.ID = 0;
                    }

                    if (xml.DocumentElement["State"].HasAttribute("nSelectedID"))
                    {
                        int nTemp = Convert.ToInt32(xml.DocumentElement["State"].Attributes["nSelectedID"].Value);
                        BTI.nIsSelectedID = nTemp;

                    }
                    else
                    {
                        BTI.nIsSelectedID = 0;
                    }

                    //效果名
                    if ((xml.DocumentElement["CapName"].HasAttribute("CN")) && (xml.DocumentElement["CapName"].HasAttribute("EN")))
                    {
                        // The name needs both CN and EN; otherwise it is the fixed text "Capture".
                        // The language test is IndexOf("_CN.xaml") > 0, so the suffix must follow
                        // at least one character. For example, "Lang_CN.xaml" gives index 4 and
                        // picks Name_CN, while "Lang_EN.xaml" gives -1 and picks Name_EN.
                        BTI.strLanguage = Common.CurrentLanguageFile;
                        BTI.Name_CN = xml.DocumentElement["CapName"].Attributes["CN"].Value;
                        BTI.Name_EN = xml.DocumentElement["CapName"].Attributes["EN"].Value;

                        string strLang = BTI.strLanguage;
                        if (strLang.IndexOf("_CN.xaml") > 0)
                        {
                            BTI.EffecName = BTI.Name_CN;
                        }
                        else
                        {
                            BTI.EffecName = BTI.Name_EN;
                        }
                    }
                    else
                    {
                        BTI.EffecName = "Capture";
                    }

                    //效果图片
                    if (xml.DocumentElement["Icon"].HasAttribute("path"))
                    {
                        // The icon path is relative to PlanImgs. A missing file falls back to
                        // capDefault.png, whose own existence is not checked.
                        string strTemp = AppDomain.CurrentDomain.BaseDirectory + "\\PlanImgs\\" + xml.DocumentElement["Icon"].Attributes["path"].Value;
                        if (File.Exists(strTemp))
                        {
                            BTI.Path = strTemp;
                        }
                        else
                        {
                            BTI.Path = AppDomain.CurrentDomain.BaseDirectory + "\\PlanImgs\\capDefault.png";
                        }

                    }
                    else
                    {
                        BTI.Path = AppDomain.CurrentDomain.BaseDirectory + "\\PlanImgs\\capDefault.png";
                    }

                    //效果提示
                    if ((xml.DocumentElement["CapTips"].HasAttribute("CN")) && (xml.DocumentElement["CapTips"].HasAttribute("EN")))
                    {
                        // Tips use the same language test as the name and likewise need both CN
                        // and EN attributes.
                        BTI.strLanguage = Common.CurrentLanguageFile;
                        BTI.Tips_CN = xml.DocumentElement["CapTips"].Attributes["CN"].Value;
                        BTI.Tips_EN = xml.DocumentElement["CapTips"].Attributes["EN"].Value;

                        if (BTI.strLanguage.IndexOf("_CN.xaml") > 0)
                        {
                            BTI.EffectTips = BTI.Tips_CN;
                        }
                        else
                        {
                            BTI.EffectTips = BTI.Tips_EN;
                        }
                    }
                    else
                    {
                        // When either tip attribute is missing, EffectTips takes Tips_EN as the
                        // new ButtonInfo holds it, since this branch assigns no Tips_EN.
                        BTI.EffectTips = BTI.Tips_EN;
                    }

                    if (xml.DocumentElement["FunType"].HasAttribute("id"))
                    {
                        BTI.FunType = Convert.ToInt32(xml.DocumentElement["FunType"].Attributes["id"].Value);
                    }
                    else
                    {
                        // From here on, an absent numeric attribute gets SpecialControl rather
                        // than a default. The exceptions in this method are WM, which gets 0,
                        // Proix, which gets null, IsSelected, which gets false, and
                        // ID/nSelectedID, which get 0.
                        BTI.FunType = SpecialControl;
                    }
                    if (xml.DocumentElement["Dev"].HasAttribute("PhotoModel"))
                    {
                        BTI.DI.PhotoModel = Convert.ToInt32(xml.DocumentElement["Dev"].Attributes["PhotoModel"].Value);
                    }
                    else
                    {
                        BTI.DI.PhotoModel = SpecialControl;
                    }
                    if (xml.DocumentElement["LeftBordInfo"].HasAttribute("skew"))
                    {
                        BTI.LBI.Skew = Convert.ToInt32(xml.DocumentElement["LeftBordInfo"].Attributes["skew"].Value);
                    }
                    else
                    {
                        BTI.LBI.Skew = SpecialControl;
                    }
                    if (xml.DocumentElement["LeftBordInfo"].HasAttribute("captureStyle"))
                    {
                        BTI.LBI.CaptureStyle = Convert.ToInt32(xml.DocumentElement["LeftBordInfo"].Attributes["captureStyle"].Value);
                    }
                    else
                    {
                        BTI.LBI.CaptureStyle = SpecialControl;
                    }
                    if (xml.DocumentElement["LeftBordInfo"].HasAttribute("exp"))
                    {
                        BTI.LBI.Exp = Convert.ToInt32(xml.DocumentElement["LeftBordInfo"].Attributes["exp"].Value);
                    }
                    else
                    {
                        BTI.LBI.Exp = SpecialControl;
                    }
                    if (xml.DocumentElement["LeftBordInfo"].HasAttribute("captureSize"))
                    {
                        BTI.LBI.CaptureSize = Convert.ToInt32(xml.DocumentElement["LeftBordInfo"].Attributes["captureSize"].Value);
                    }
                    else
                    {
                        BTI.LBI.CaptureSize = SpecialControl;
                    }
                    // Merger values follow the same pattern: the number from the file, or
                    // SpecialControl when the attribute is absent.
                    if (xml.DocumentElement["Merger"].HasAttribute("CaptureType"))
                    {
                        BTI.MI.CaptureType = Convert.ToInt32(xml.DocumentElement["Merger"].Attributes["CaptureType"].Value);
                    }
                    else
                    {
                        BTI.MI.CaptureType = SpecialControl;
                    }
                    if (xml.DocumentElement["Merger"].HasAttribute("Sec"))
                    {
                        BTI.MI.Sec = Convert.ToInt32(xml.DocumentElement["Merger"].Attributes["Sec"].Value);
                    }
                    else
                    {
                        BTI.MI.Sec = SpecialControl;
                    }
                    if (xml.DocumentElement["Merger"].HasAttribute("Sensitivity"))
                    {
                        BTI.MI.Sensitivity = Convert.ToInt32(xml.DocumentElement["Merger"].Attributes["Sensitivity"].Value);
                    }
                    else
                    {
                        BTI.MI.Sensitivity = SpecialControl;
                    }
                    if (xml.DocumentElement["Merger"].HasAttribute("OpenAF"))
                    {
                        BTI.MI.OpenAF = Convert.ToInt32(xml.DocumentElement["Merger"].Attributes["OpenAF"].Value.ToLower());
                    }
                    else
                    {
                        BTI.MI.OpenAF = SpecialControl;
                    }
                    if (xml.DocumentElement["Merger"].HasAttribute("MergerType"))
                    {
                        BTI.MI.MergerType = Convert.ToInt32(xml.DocumentElement["Merger"].Attributes["MergerType"].Value);
                    }
                    else
                    {
                        BTI.MI.MergerType = SpecialControl;
                    }

                    //添加读取方式拼接时的拼接类型
                    if (xml.DocumentElement["Merger"].HasAttribute("FileMergerType"))
                    {
                        // Read from the attribute spelled FileMergerType, as in readXML, and
                        // stored in FileMergeType.
                        BTI.MI.FileMergeType = Convert.ToInt32(xml.DocumentElement["Merger"].Attributes["FileMergerType"].Value);
                    }
                    else
                    {
                        BTI.MI.FileMergeType = SpecialControl;
                    }
                    if (xml.DocumentElement["SaveFile"].HasAttribute("Proix"))
                    {
                        BTI.SI.Proix = xml.DocumentElement["SaveFile"].Attributes["Proix"].Value;
                    }
                    else
                    {
                        // Proix is null when absent, unlike readXML, which keeps its existing
                        // value and only falls back to IMG_ on null.
                        BTI.SI.Proix = null;
                    }
                    if (xml.DocumentElement["SaveFile"].HasAttribute("Barcode"))
                    {
                        BTI.SI.Barcode = Convert.ToInt32(xml.DocumentElement["SaveFile"].Attributes["Barcode"].Value);
                    }
                    else
                    {
                        BTI.SI.Barcode = SpecialControl;
                    }
                    if (xml.DocumentElement["SaveFile"].HasAttribute("SN"))
                    {
                        BTI.SI.SN = Convert.ToInt32(xml.DocumentElement["SaveFile"].Attributes["SN"].Value);
                    }
                    else
                    {
                        BTI.SI.SN = SpecialControl;
                    }
                    if (xml.DocumentElement["SaveFile"].HasAttribute("Data"))
                    {
                        BTI.SI.Data = Convert.ToInt32(xml.DocumentElement["SaveFile"].Attributes["Data"].Value);
                    }
                    else
                    {
                        BTI.SI.Data = SpecialControl;
                    }

                    // Folder is always null for a plan; no save path is taken from plan files.
                    BTI.SI.Folder = null;

                    // RI values use the same SpecialControl fallback; IsOpenResult is not read for
                    // plans.
                    if (xml.DocumentElement["RI"].HasAttribute("RcoType"))
                    {
                        BTI.RI.RcoType = Convert.ToInt32(xml.DocumentElement["RI"].Attributes["RcoType"].Value);
                    }
                    else
                    {
                        BTI.RI.RcoType = SpecialControl;
                    }
                    if (xml.DocumentElement["RI"].HasAttribute("PassportType"))
                    {
                        BTI.RI.PassportType = Convert.ToInt32(xml.DocumentElement["RI"].Attributes["PassportType"].Value);
                    }
                    else
                    {
                        BTI.RI.PassportType = SpecialControl;
                    }
                    if (xml.DocumentElement["RI"].HasAttribute("OcrType"))
                    {
                        BTI.RI.OcrType = Convert.ToInt32(xml.DocumentElement["RI"].Attributes["OcrType"].Value);
                    }
                    else
                    {
                        BTI.RI.OcrType = SpecialControl;
                    }

                    // ImgPro values fall back to SpecialControl one by one, so a plan may set only
                    // the attributes it cares about.
                    if (xml.DocumentElement["ImgPro"].HasAttribute("Type"))
                    {
                        BTI.IPI.Type = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["Type"].Value);
                    }
                    else
                    {
                        BTI.IPI.Type = SpecialControl;
                    }
                    if (xml.DocumentElement["ImgPro"].HasAttribute("Format"))
                    {
                        BTI.IPI.Format = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["Format"].Value);
                    }
                    else
                    {
                        BTI.IPI.Format = SpecialControl;
                    }
                    if (xml.DocumentElement["ImgPro"].HasAttribute("JPGP"))
                    {
                        BTI.IPI.JpgP = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["JPGP"].Value);
                    }
                    else
                    {
                        BTI.IPI.JpgP = SpecialControl;
                    }
                    if (xml.DocumentElement["ImgPro"].HasAttribute("Word"))
                    {
                        BTI.IPI.Word = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["Word"].Value);
                    }
                    else
                    {
                        BTI.IPI.Word = SpecialControl;
                    }
                    if (xml.DocumentElement["ImgPro"].HasAttribute("Font"))
                    {
                        BTI.IPI.Font = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["Font"].Value);
                    }
                    else
                    {
                        BTI.IPI.Font = SpecialControl;
                    }
                    if (xml.DocumentElement["ImgPro"].HasAttribute("Bk"))
                    {
                        BTI.IPI.Bk = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["Bk"].Value);
                    }
                    else
                    {
                        BTI.IPI.Bk = SpecialControl;
                    }
                    if (xml.DocumentElement["ImgPro"].HasAttribute("Noisy"))
                    {
                        BTI.IPI.Noisy = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["Noisy"].Value);
                    }
                    else
                    {
                        BTI.IPI.Noisy = SpecialControl;
                    }
                    if (xml.DocumentElement["ImgPro"].HasAttribute("Distort"))
                    {
                        BTI.IPI.Distort = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["Distort"].Value);
                    }
                    else
                    {
                        BTI.IPI.Distort = SpecialControl;
                    }
                    if (xml.DocumentElement["ImgPro"].HasAttribute("FontHV"))
                    {
                        BTI.IPI.FontHV = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["FontHV"].Value);
                    }
                    else
                    {
                        BTI.IPI.FontHV = SpecialControl;
                    }
                    if (xml.DocumentElement["ImgPro"].HasAttribute("AdjustSkew"))
                    {
                        BTI.IPI.AdjustSkew = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["AdjustSkew"].Value);
                    }
                    else
                    {
                        BTI.IPI.AdjustSkew = SpecialControl;
                    }
                    if (xml.DocumentElement["ImgPro"].HasAttribute("WM"))
                    {
                        BTI.IPI.WM = Convert.ToInt32(xml.DocumentElement["ImgPro"].Attributes["WM"].Value);
                    }
                    else
                    {
                        // WM falls back to 0, not SpecialControl, so a plan without WM explicitly
                        // carries 0.
                        BTI.IPI.WM = 0;
                    }

                    if (xml.DocumentElement["State"].HasAttribute("isSelected"))
                    {
                        // Only "true" or "false" text parses; lowering the case changes nothing
                        // about that. Any other value throws, and the plan is skipped.
                        bool IsSelected = Convert.ToBoolean(xml.DocumentElement["State"].Attributes["isSelected"].Value.ToLower());
                        BTI.IsSelected = IsSelected;
                    }
                    else
                    {
                        BTI.IsSelected = false;
                    }

                    // SelBTI holds at most 10 plans, counting entries already present before the
                    // call. For example, with 12 files marked isSelected and SelBTI starting
                    // empty, the first 10 in enumeration order join SelBTI, and all 12 join
                    // ListBTI.
                    if (BTI.IsSelected && SelBTI.Count < 10)
                    {
                        SelBTI.Add(BTI);
                    }


                    // ListBTI.Add comes last, so a plan that throws anywhere above ends up in
                    // neither list.
                    ListBTI.Add(BTI);
                }
                catch (Exception ex)
                {
                    // The failing file's name and the exception message are logged, and the loop
                    // moves on to the next file.
                    LogHelper.WriteErrorLog("读取方案出错：" + file.Name + " " + ex.Message);
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns false only when DetectGPIO.xml exists and the value attribute of its Model
        /// element parses as false. A missing file, malformed XML, a missing Model element or text
        /// that cannot be parsed all yield true.
        /// </summary>
        public bool ReadDetectGPIOXML()
        {
            try
            {
                String path = AppDomain.CurrentDomain.BaseDirectory + @"\cfg\CamScan_cfg\DetectGPIO.xml";
                if (!File.Exists(path))
                {
                    return true;
                }

                // Starts as true, so a Model element without a value attribute returns true.
                bool isDetect = true;

                //读取是否为正直插
                XmlDocument xml = new XmlDocument();
                xml.Load(path);

                if (xml.DocumentElement["Model"].HasAttribute("value"))
                {
                    // "False" in any letter case gives false. Text such as "0" throws, and the
                    // catch below turns that into true.
                    isDetect = Convert.ToBoolean(xml.DocumentElement["Model"].Attributes["value"].Value);
                }

                return isDetect;
            }
            catch (Exception ex)
            {
                return true;
            }
        }



    }
}
