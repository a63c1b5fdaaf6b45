/*
 * Settings window that shows four child setting controls and writes their values, together with
 * the main window's other setting groups, to a custom-save XML file. The DVI, SI, IPI and MI
 * properties hand straight through to those controls, so reading or assigning them reads or
 * replaces what the controls hold. The reset button first has the main window read the default
 * settings file, then copies the main window's four setting objects into the controls. The save
 * button builds the whole LastSetting document from the controls and from GlobalHelper.g_main,
 * saves it, then closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using CamScan;

namespace Scan.UserControls
{
    /// <summary>
    /// uProgremSet.xaml 的交互逻辑
    /// </summary>
    public partial class uProgremSet : Window
    {
        /// <summary>
        /// Backing field for CurSelect; within this class it is only read, when SaveXML_Cust writes
        /// it as the TabSelect attribute, so callers must set it through CurSelect beforehand.
        /// </summary>
        private int _curSelect;
        /// <summary>
        /// Holds nothing itself: get and set go to u_DevSet, and the same holds for SI, IPI and MI
        /// below, so SaveXML_Cust saves whatever the child controls hold at that moment.
        /// </summary>
        public DevInfo DVI
        {
            get { return u_DevSet.DVI; }
            set { u_DevSet.DVI = value; }
        }
        public SaveInfo SI
        {
            get { return u_SaveSet.SI; }
            set { u_SaveSet.SI = value; }
        }
        public ImgProInfo IPI
        {
            get { return u_ImgProSet.IPI; }
            set { u_ImgProSet.IPI = value; }
        }
        public MergerInfo MI
        {
            get { return u_MergeSet.MI; }
            set { u_MergeSet.MI = value; }
        }

        public int CurSelect
        {
            get { return this._curSelect; }
            set { this._curSelect = value; }
        }

        public uProgremSet()
        {
            InitializeComponent();
            this.exitButton.Click += (a, b) => Close();            
            this.window_load.MouseLeftButtonDown += (a, b) => DragMove();
            // GoAhead_button moves to the previous tab and Retreat_button to the next one, by
            // stepping SelectedIndex down or up by one.
            this.GoAhead_button.Click += (a, b) => { this.tabControl_switch.SelectedIndex--;  };
            this.Retreat_button.Click += (a, b) => this.tabControl_switch.SelectedIndex++;

            this.btn_set_default.Click += (a, b) =>
                {
                    // The default file is read before SetDefault runs, so SetDefault copies
                    // whatever g_main holds after that read; this window only reads the default
                    // file and never writes it.
                    GlobalHelper.g_main.readXML(AppDomain.CurrentDomain.BaseDirectory + @"\cfg\CamScan_cfg\LastSetting_Default.xml");
                    SetDefault();
                };
            this.saveButton.Click += (a, b) => 
            {
                SaveXML_Cust();
                Close();
            };
        }
        private void SetDefault()
        {
            // Pushes the main window's current setting objects into the four controls, replacing
            // anything edited in this window since it opened.
            this.u_DevSet.DVI = GlobalHelper.g_main.DVI;
            this.u_ImgProSet.IPI = GlobalHelper.g_main.IPI;
            this.u_MergeSet.MI = GlobalHelper.g_main.MI;
            this.u_SaveSet.SI = GlobalHelper.g_main.SI;
        }
        /// <summary>
        /// 使用高拍仪的设置
        /// </summary>
        public void SaveXML_Cust()
        {
            // Any failure here, including a missing cfg\CamScan_cfg folder when saving, writes no
            // file and is shown in a message before the save button closes the window.
            try
            {
                //写入生成的结果文件
                string path = AppDomain.CurrentDomain.BaseDirectory;

                XmlDocument doc = new XmlDocument();
                XmlDeclaration xmldec;
                // XmlDocument.Save to a file path writes in the encoding named by this
                // declaration, so non-ASCII text such as watermark words or folder names is stored
                // as GB2312.
                xmldec = doc.CreateXmlDeclaration("1.0", "GB2312", null);
                doc.AppendChild(xmldec);

                XmlElement LastSettingNode = doc.CreateElement("LastSetting");
                // LastSetting is the only root element; every group below is appended to it once,
                // in the order written here.
                doc.AppendChild(LastSettingNode);

                XmlElement TabControlNode = doc.CreateElement("TabControl");
                // CurSelect is written as plain digits, for example 2 becomes TabSelect="2".
                TabControlNode.SetAttribute("TabSelect", CurSelect.ToString());
                LastSettingNode.AppendChild(TabControlNode);

                XmlElement DevNode = doc.CreateElement("Dev");
                DevNode.SetAttribute("PhotoModel", DVI.PhotoModel.ToString());
                LastSettingNode.AppendChild(DevNode);

                XmlElement MergerNode = doc.CreateElement("Merger");
                MergerNode.SetAttribute("CaptureType", MI.CaptureType.ToString());
                MergerNode.SetAttribute("Sec", MI.Sec.ToString());
                MergerNode.SetAttribute("Sensitivity", MI.Sensitivity.ToString());
                MergerNode.SetAttribute("OpenAF", MI.OpenAF.ToString());
                MergerNode.SetAttribute("MergerType", MI.MergerType.ToString());
                MergerNode.SetAttribute("FileMergerType", MI.FileMergeType.ToString());
                LastSettingNode.AppendChild(MergerNode);

                XmlElement SaveNode = doc.CreateElement("SaveFile");
                // Inner catch: if reading a member fails, for example a null Folder whose ToString
                // call throws, the attributes after it are skipped, yet SaveFile is still
                // appended, possibly partly filled, and the rest of the file is still saved.
                try
                {
                    SaveNode.SetAttribute("Folder", SI.Folder.ToString());
                    SaveNode.SetAttribute("Proix", SI.Proix.ToString());
                    SaveNode.SetAttribute("Barcode", SI.Barcode.ToString());
                    SaveNode.SetAttribute("SN", SI.SN.ToString());
                    SaveNode.SetAttribute("Data", SI.Data.ToString());
                    SaveNode.SetAttribute("SaveByPlan", SI.SaveByPlan.ToString());
                }
                catch (Exception)
                { }
                LastSettingNode.AppendChild(SaveNode);

                XmlElement ImgProNode = doc.CreateElement("ImgPro");
                ImgProNode.SetAttribute("Type", IPI.Type.ToString());
                ImgProNode.SetAttribute("Format", IPI.Format.ToString());
                ImgProNode.SetAttribute("JPGP", IPI.JpgP.ToString());
                ImgProNode.SetAttribute("Word", IPI.Word.ToString());
                ImgProNode.SetAttribute("Font", IPI.Font.ToString());
                ImgProNode.SetAttribute("Bk", IPI.Bk.ToString());
                ImgProNode.SetAttribute("Noisy", IPI.Noisy.ToString());
                ImgProNode.SetAttribute("Distort", IPI.Distort.ToString());
                ImgProNode.SetAttribute("FontHV", IPI.FontHV.ToString());
                ImgProNode.SetAttribute("AdjustSkew", IPI.AdjustSkew.ToString());
                ImgProNode.SetAttribute("WM", IPI.WM.ToString());
                ImgProNode.SetAttribute("PDFP", IPI.PDFP.ToString());
                LastSettingNode.AppendChild(ImgProNode);

                // 其余各组取主界面当前的值，名字与 readXML 读的相同，保存的文件能整个读回
                MainWindow main = GlobalHelper.g_main;
                XmlElement LeftBordNode = doc.CreateElement("LeftBordInfo");
                LeftBordNode.SetAttribute("skew", main.LeftBorderInfo.Skew.ToString());
                LeftBordNode.SetAttribute("captureStyle", main.LeftBorderInfo.CaptureStyle.ToString());
                LeftBordNode.SetAttribute("exp", main.LeftBorderInfo.Exp.ToString());
                LeftBordNode.SetAttribute("captureSize", main.LeftBorderInfo.CaptureSize.ToString());
                // The AutoArea values come from main directly, not from LeftBorderInfo, but are
                // stored inside the LeftBordInfo element next to the left border fields.
                LeftBordNode.SetAttribute("AutoArea_Top", main.AutoArea_Top.ToString());
                LeftBordNode.SetAttribute("AutoArea_Left", main.AutoArea_Left.ToString());
                LeftBordNode.SetAttribute("AutoArea_Width", main.AutoArea_Width.ToString());
                LeftBordNode.SetAttribute("AutoArea_Height", main.AutoArea_Height.ToString());
                LastSettingNode.AppendChild(LeftBordNode);

                XmlElement RightBordNode = doc.CreateElement("RightBordInfo");
                RightBordNode.SetAttribute("IsOpenRight", main.isOpenRight.ToString());
                LastSettingNode.AppendChild(RightBordNode);

                XmlElement RINode = doc.CreateElement("RI");
                RINode.SetAttribute("RcoType", main.RI.RcoType.ToString());
                RINode.SetAttribute("PassportType", main.RI.PassportType.ToString());
                RINode.SetAttribute("OcrType", main.RI.OcrType.ToString());
                RINode.SetAttribute("IsOpenResult", main.RI.IsOpenResult.ToString());
                LastSettingNode.AppendChild(RINode);

                XmlElement VCSINode = doc.CreateElement("VCSI");
                // Attribute names here differ from the member names (deploy for bHighProfile,
                // FloatTime for nTrayHideTime, and so on), so renaming an attribute needs readXML
                // changed to match.
                VCSINode.SetAttribute("deploy", main.CSI.bHighProfile.ToString());
                VCSINode.SetAttribute("FloatTime", main.CSI.nTrayHideTime.ToString());
                VCSINode.SetAttribute("Sound", main.CSI.bOpenSound.ToString());
                VCSINode.SetAttribute("CapTip", main.CSI.bCaptureTip.ToString());
                VCSINode.SetAttribute("ShowModel", main.CSI.bShowModel.ToString());
                VCSINode.SetAttribute("ExitWay", main.CSI.bExitWay.ToString());
                LastSettingNode.AppendChild(VCSINode);

                XmlElement ViaMegerNode = doc.CreateElement("ViaMeger");
                ViaMegerNode.SetAttribute("IsMeger", main.VI.IsMeger.ToString());
                ViaMegerNode.SetAttribute("PosType", main.VI.PosType.ToString());
                ViaMegerNode.SetAttribute("X", main.VI.X.ToString());
                ViaMegerNode.SetAttribute("Y", main.VI.Y.ToString());
                ViaMegerNode.SetAttribute("Width", main.VI.Width.ToString());
                ViaMegerNode.SetAttribute("Height", main.VI.Height.ToString());
                ViaMegerNode.SetAttribute("SolutionWidth", main.VI.nSolutionWidth.ToString());
                ViaMegerNode.SetAttribute("SolutionHeight", main.VI.nSolutionHeight.ToString());
                LastSettingNode.AppendChild(ViaMegerNode);

                XmlElement CloudNode = doc.CreateElement("Cloud");
                // Url, User and Pwd are passed without ToString, so the strings are stored as they
                // are, with Pwd under the attribute name Password.
                CloudNode.SetAttribute("URL", main.LI.Url);
                CloudNode.SetAttribute("User", main.LI.User);
                CloudNode.SetAttribute("Password", main.LI.Pwd);
                LastSettingNode.AppendChild(CloudNode);

                XmlElement WMNode = doc.CreateElement("wm");
                WMNode.SetAttribute("bIsWater", main.WMINFO.bIsWaterMark.ToString());
                WMNode.SetAttribute("strWaterWord", main.WMINFO.Text);
                WMNode.SetAttribute("strFontFamily", main.WMINFO.Font);
                WMNode.SetAttribute("nRotate", main.WMINFO.Rotate.ToString());
                WMNode.SetAttribute("nPos", main.WMINFO.Pos.ToString());
                WMNode.SetAttribute("color_R", main.WMINFO.Color_R.ToString());
                WMNode.SetAttribute("color_G", main.WMINFO.Color_G.ToString());
                WMNode.SetAttribute("color_B", main.WMINFO.Color_B.ToString());
                WMNode.SetAttribute("color", main.WMINFO.Color);
                WMNode.SetAttribute("timewater", main.WMINFO.bRightDownWater.ToString());
                LastSettingNode.AppendChild(WMNode);

                XmlElement OtherNode = doc.CreateElement("Folder");
                // A top-level Folder element, separate from the Folder attribute inside SaveFile,
                // holding GlobalHelper.strSaveImgFolder.
                OtherNode.SetAttribute("name", GlobalHelper.strSaveImgFolder);
                LastSettingNode.AppendChild(OtherNode);

                // Save replaces any earlier LastSetting_CustomSave.xml; this is a different file
                // from LastSetting_Default.xml, which the reset button reads.
                doc.Save(path + @"\cfg\CamScan_cfg\LastSetting_CustomSave.xml");
                // Writes the whole document to console output as well; this runs only after Save
                // has returned without throwing.
                Console.Write(doc.OuterXml);
            }
            catch (Exception ex)
            {
                // ShowDialog blocks until the message is dismissed, and the save is not retried.
                wMSG wmsg = new wMSG(ex.Message);
                wmsg.ShowDialog();
            }
        }
    }
}
