/*
 * A dialog for choosing which capture presets are selected. Each preset is an XML file in
 * PlanInfo: ReadPlanXML turns each loadable file into a ButtonInfo in ListBTI, and puts those
 * marked isSelected into SelBTI, up to 10. AddItem then builds one checkbox per ListBTI entry,
 * followed by an add button, in wp_plan. Checking and unchecking edit SelBTI and the entries'
 * IsSelected at once. OK writes those flags back to the files and sets isClosed. Add imports
 * chosen files and, if any were copied, clears both lists and the panel and rebuilds them from
 * disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;

using System.IO;
using Microsoft.Win32;

using CamScan;
using WinShell;
using CamScan_Language;
namespace CamScan
{
    /// <summary>
    /// Interaction logic for wPlan.xaml
    /// </summary>
    public partial class wPlan : Window
    {
        /// <summary>
        /// The constructor stores the caller's list itself rather than a copy, so Add's Clear and
        /// rebuild also change the caller's list.
        /// </summary>
        public List<ButtonInfo> ListBTI;
        /// <summary>
        /// Capped at 10 by ReadPlanXML and by the Checked handler. Entries added here are the
        /// ListBTI objects themselves, so IsSelected changes show in both lists.
        /// </summary>
        public List<ButtonInfo> SelBTI;
        /// <summary>
        /// Set true only by OK; cancel and the title-bar close leave it false, which lets the
        /// caller tell them apart after the window closes.
        /// </summary>
        public bool isClosed = false;
        /// <summary>
        /// The panel is built from the lists passed in, and PlanInfo is only read again after an
        /// import, so the caller must fill the lists first.
        /// </summary>
        public wPlan(List<ButtonInfo> listBTI,List<ButtonInfo> selBTI)
        {
            InitializeComponent();
            this.ListBTI = listBTI;
            this.SelBTI = selBTI;
            // The data context is the list itself, so XAML bindings see ListBTI rather than the
            // window.
            this.DataContext = ListBTI;

            #region 初始化
            AddItem();
            #endregion
            #region 确定
            btn_ok.Click += (a, b) =>
                {
                    // Flags are written before the window closes. A file that fails to save is
                    // only logged, and the dialog still reports OK.
                    SaveSelected();
                    this.isClosed = true;
                    this.Close();
                    GC.Collect();

                };
            #endregion
            #region 取消
            btn_no.Click += (a, b) =>
                {
                    // Cancel leaves the files untouched, but the checkbox handlers have already
                    // edited SelBTI and IsSelected in the shared lists, so the caller sees those
                    // changes.
                    this.isClosed = false;
                    this.Close();
                    GC.Collect();
                };
            #endregion
            #region 拖动
            this.grid_move.MouseLeftButtonDown += (a,b) =>
                {
                    // DragMove only works while the left button is down, which is why it is
                    // attached to MouseLeftButtonDown.
                    this.DragMove();
                };
            #endregion
        }
        #region 添加
        /// <summary>
        /// Copies the chosen preset files into PlanInfo, then, when any was copied, rebuilds both
        /// lists and the panel from disk. Checkbox changes made before the import are replaced by
        /// each file's isSelected value.
        /// </summary>
        public void Add()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.Multiselect = true;
            openFileDialog1.Filter = "XML文件|*.xml";
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.FilterIndex = 1;

            // Uses the WinForms dialog; cancelling it returns without touching the files or lists.
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string[] strFileNames = openFileDialog1.FileNames;
                bool bAdded = false;
                for (int i = 0; i < strFileNames.Length; i++)
                {
                    // Only the source file name is kept, so two sources with the same name map to
                    // the same PlanInfo path. BaseDirectory ends with a separator, so none is
                    // added before PlanInfo.
                    string fileName = AppDomain.CurrentDomain.BaseDirectory + "PlanInfo\\" + System.IO.Path.GetFileName(strFileNames[i]);
                    // A name already in PlanInfo stops the rest of the batch. Files copied earlier
                    // in the batch stay on disk, and the panel is rebuilt with them.
                    if (File.Exists(fileName))//同名文件已存在
                    {
                        wMSG wmsg=new wMSG(Application.Current.Resources["string_wPlan_Add"] as string);
                        wmsg.ShowDialog();
                        break;
                    }
                    try
                    {
                        XmlDocument myDoc = new XmlDocument();
                        // A load failure, such as an unreadable file or malformed XML, falls to
                        // the outer catch, which appends the exception message and ends the batch.
                        myDoc.Load(strFileNames[i]);
                        try
                        {
                            // Only the State, CapName and Icon elements have to exist. A missing
                            // one makes the indexer return null, the call throws, and the inner
                            // catch rejects the file. The returned booleans are not used.
                            myDoc.DocumentElement["State"].HasAttribute("nSelectedID");
                            myDoc.DocumentElement["CapName"].HasAttribute("CN");
                            myDoc.DocumentElement["Icon"].HasAttribute("path");
                            myDoc.DocumentElement["State"].HasAttribute("ID");
                            myDoc.DocumentElement["State"].HasAttribute("isSelected");
                            // overwrite is false, so a file that appears at the target after the
                            // Exists check makes this throw, and the inner catch reports it as a
                            // format error.
                            File.Copy(strFileNames[i], fileName, false);
                            bAdded = true;
                        }
                        catch (Exception)
                        {
                            wMSG wmsg=new wMSG(Application.Current.Resources["string_wPlan_AddError2"] as string);
                            wmsg.ShowDialog();
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        wMSG wmsg=new wMSG(Application.Current.Resources["string_wPlan_AddError"] as string + ex.Message);
                        wmsg.ShowDialog();
                        break;
                    }
                }
                // The panel and both lists are emptied first because ReadPlanXML and AddItem
                // append rather than replace.
                if (bAdded)
                {
                    wp_plan.Children.Clear();
                    ListBTI.Clear();
                    SelBTI.Clear();
                    ReadPlanXML();
                    AddItem();
                }
            }
        }
        #endregion
        #region 读取方案XML文件
        /// <summary>
        /// Appends one ButtonInfo per file to ListBTI and adds the selected ones to SelBTI; neither
        /// list is cleared here, so a second call duplicates entries. Each section parses in its
        /// own try, so a missing element resets only that section to its defaults.
        /// </summary>
        public void ReadPlanXML()
        {
            string curPath = AppDomain.CurrentDomain.BaseDirectory+"\\PlanInfo";
            DirectoryInfo directoryInfo = new DirectoryInfo(curPath);
            // Takes every file in the folder, not only *.xml, and relies on the load below to skip
            // the rest. A missing PlanInfo folder makes GetFiles throw DirectoryNotFoundException
            // out of this method.
            foreach (FileInfo f in directoryInfo.GetFiles())
            {
                ButtonInfo bi = new ButtonInfo();
                bi.strXMLPath = f.FullName;
                // The sub-objects are created before parsing so that each section's catch can
                // assign defaults even when its element is absent.
                bi.DI = new DevInfo();
                bi.LBI = new LeftBordInfo();
                bi.MI = new MergerInfo();
                bi.SI = new SaveInfo();
                bi.RI = new RcoInfo();
                bi.IPI = new ImgProInfo();
                XmlDocument myDoc = new XmlDocument();
                // A file that is not XML is left out, and the other presets still load.
                try
                {
                    myDoc.Load(f.FullName);
                }
                catch (Exception)
                {
                    continue;
                }
                #region ID
                try
                {
                    // Defaults to 0 when State or its ID is missing or not an integer, so several
                    // presets can share ID 0. The checkbox handlers match on ID, so checking one
                    // such box adds every preset with that ID, and unchecking removes them all.
                    int id = Convert.ToInt32(myDoc.DocumentElement["State"].Attributes["ID"].Value);
                    bi.ID = id;
                }
                catch (Exception ex)
                {
                    bi.ID = 0;
                }
                #endregion
                #region 方案名称
                try
                {
                    bi.strLanguage = Common.CurrentLanguageFile;
                    bi.Name_CN = myDoc.DocumentElement["CapName"].Attributes["CN"].Value;
                    bi.Name_EN = myDoc.DocumentElement["CapName"].Attributes["EN"].Value;
                    // Only Dictionary_Language_CN.xaml picks the CN name, and any other language
                    // file picks EN. If CapName or either attribute is missing, the name falls
                    // back to "Capture" even when the other name exists.
                    switch (bi.strLanguage)
                    {
                        case "Dictionary_Language_CN.xaml":
                            bi.EffecName = bi.Name_CN;
                            break;
                        default:
                            bi.EffecName = bi.Name_EN;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    bi.EffecName = "Capture";
                }
                #endregion
                #region 图标路径
                try
                {
                    // The icon is looked up in PlanImgs by the path attribute. A missing file and
                    // a missing attribute both fall back to capDefault.png, so Path is set on
                    // every path through this section.
                    string pic_path = AppDomain.CurrentDomain.BaseDirectory + "\\PlanImgs\\" + myDoc.DocumentElement["Icon"].Attributes["path"].Value;
                    if (File.Exists(pic_path))
                    {
                        bi.Path = pic_path;
                    }
                    else
                    {
                        bi.Path = AppDomain.CurrentDomain.BaseDirectory + "\\PlanImgs\\capDefault.png";
                    }
                }
                catch (Exception ex)
                {
                    bi.Path = AppDomain.CurrentDomain.BaseDirectory + "\\PlanImgs\\capDefault.png";
                }
                #endregion
                #region 注释
                try
                {
                    bi.strLanguage = Common.CurrentLanguageFile;
                    // Tips have no fallback: a missing CapTips element or attribute leaves
                    // EffectTips at the ButtonInfo default, and that value becomes the checkbox
                    // tooltip.
                    bi.Tips_CN = myDoc.DocumentElement["CapTips"].Attributes["CN"].Value;
                    bi.Tips_EN = myDoc.DocumentElement["CapTips"].Attributes["EN"].Value;
                    switch (bi.strLanguage)
                    {
                        case "Dictionary_Language_CN.xaml":
                            bi.EffectTips = bi.Tips_CN;
                            break;
                        default:
                            bi.EffectTips = bi.Tips_EN;
                            break;
                    }
                }
                catch (Exception ex)
                {
                }
                #endregion
                #region 方案类型
                try
                {
                    bi.FunType = Convert.ToInt32(myDoc.DocumentElement["FunType"].Attributes["id"].Value);
                }
                catch (Exception ex)
                {
                    bi.FunType = 0;
                }
                #endregion
                #region 设备参数
                try
                {
                    bi.DI.PhotoModel = Convert.ToInt32(myDoc.DocumentElement["Dev"].Attributes["PhotoModel"].Value);
                }
                catch (Exception ex)
                {
                    bi.DI.PhotoModel = 0;
                }
                #endregion
                #region 左侧边框
                try
                {
                    // All four values fall back together: one missing or non-numeric attribute
                    // sets Skew to 1 and the other three to 0, discarding any that were already
                    // read.
                    bi.LBI.Skew = Convert.ToInt32(myDoc.DocumentElement["LeftBordInfo"].Attributes["skew"].Value);
                    bi.LBI.CaptureStyle = Convert.ToInt32(myDoc.DocumentElement["LeftBordInfo"].Attributes["captureStyle"].Value);
                    bi.LBI.Exp = Convert.ToInt32(myDoc.DocumentElement["LeftBordInfo"].Attributes["exp"].Value);
                    bi.LBI.CaptureSize = Convert.ToInt32(myDoc.DocumentElement["LeftBordInfo"].Attributes["captureSize"].Value);
                }
                catch
                {
                    bi.LBI.Skew = 1;
                    bi.LBI.CaptureStyle = 0;
                    bi.LBI.Exp = 0;
                    bi.LBI.CaptureSize = 0;
                }
                #endregion
                #region 图像分切
                try
                {
                    // 没有的项同 readPlanXML 取 SpecialControl，拍照时用主界面的设置
                    bi.MI.Sensitivity = myDoc.DocumentElement["Merger"].HasAttribute("Sensitivity") ? Convert.ToInt32(myDoc.DocumentElement["Merger"].Attributes["Sensitivity"].Value) : MainWindow.SpecialControl;
                    // Only Sensitivity is optional. If any of the other five attributes fails, the
                    // catch resets all six: Sec to 5, MergerType to 1, Sensitivity to
                    // MainWindow.SpecialControl, and the rest to 0.
                    bi.MI.CaptureType = Convert.ToInt32(myDoc.DocumentElement["Merger"].Attributes["CaptureType"].Value);
                    bi.MI.Sec = Convert.ToInt32(myDoc.DocumentElement["Merger"].Attributes["Sec"].Value);
                    bi.MI.OpenAF = Convert.ToInt32(myDoc.DocumentElement["Merger"].Attributes["OpenAF"].Value.ToLower());
                    bi.MI.MergerType = Convert.ToInt32(myDoc.DocumentElement["Merger"].Attributes["MergerType"].Value);
                    // The attribute is named FileMergerType, while the property is FileMergeType.
                    bi.MI.FileMergeType=Convert.ToInt32(myDoc.DocumentElement["Merger"].Attributes["FileMergerType"].Value);
                }
                catch
                {
                    bi.MI.CaptureType = 0;
                    bi.MI.Sec = 5;
                    bi.MI.OpenAF = 0;
                    bi.MI.MergerType = 1;
                    bi.MI.FileMergeType = 0;
                    bi.MI.Sensitivity = MainWindow.SpecialControl;

                }
                #endregion
                #region 保存文件
                try
                {
                    bi.SI.Proix = myDoc.DocumentElement["SaveFile"].Attributes["Proix"].Value;
                    bi.SI.Barcode = Convert.ToInt32(myDoc.DocumentElement["SaveFile"].Attributes["Barcode"].Value);
                    // SN is read from its own SN element, yet a missing SN also resets all five
                    // save settings. The default folder is the user's Documents folder.
                    bi.SI.SN = Convert.ToInt32(myDoc.DocumentElement["SN"].Attributes["id"].Value);
                    bi.SI.Data = Convert.ToInt32(myDoc.DocumentElement["SaveFile"].Attributes["Data"].Value);
                    bi.SI.Folder = myDoc.DocumentElement["SaveFile"].Attributes["Folder"].Value;
                }
                catch (Exception ex)
                {
                    bi.SI.Proix = "IMG_";
                    bi.SI.Barcode = 0;
                    bi.SI.SN = 0;
                    bi.SI.Data = 0;
                    bi.SI.Folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                #endregion
                #region OCR识别
                try
                {
                    bi.RI.RcoType = Convert.ToInt32(myDoc.DocumentElement["RI"].Attributes["RcoType"].Value);
                    bi.RI.PassportType = Convert.ToInt32(myDoc.DocumentElement["RI"].Attributes["PassportType"].Value);
                    bi.RI.OcrType = Convert.ToInt32(myDoc.DocumentElement["RI"].Attributes["OcrType"].Value);
                }
                catch (Exception ex)
                {
                    bi.RI.RcoType = 0;
                    bi.RI.PassportType = 0;
                    bi.RI.OcrType = 0;
                }
                #endregion
                #region 图片增益
                try
                {

                    // Unlike the other sections, this catch sets nothing: values read before the
                    // failing attribute stay, and later ones keep their ImgProInfo defaults.
                    bi.IPI.AdjustSkew = myDoc.DocumentElement["ImgPro"].HasAttribute("AdjustSkew") ? Convert.ToInt32(myDoc.DocumentElement["ImgPro"].Attributes["AdjustSkew"].Value) : MainWindow.SpecialControl;
                    bi.IPI.Type = Convert.ToInt32(myDoc.DocumentElement["ImgPro"].Attributes["Type"].Value);
                    bi.IPI.Format = Convert.ToInt32(myDoc.DocumentElement["ImgPro"].Attributes["Format"].Value);
                    bi.IPI.JpgP = Convert.ToInt32(myDoc.DocumentElement["ImgPro"].Attributes["JPGP"].Value);
                    bi.IPI.Word = Convert.ToInt32(myDoc.DocumentElement["ImgPro"].Attributes["Word"].Value);
                    bi.IPI.Font = Convert.ToInt32(myDoc.DocumentElement["ImgPro"].Attributes["Font"].Value);
                    bi.IPI.Bk = Convert.ToInt32(myDoc.DocumentElement["ImgPro"].Attributes["Bk"].Value);
                    bi.IPI.Noisy = Convert.ToInt32(myDoc.DocumentElement["ImgPro"].Attributes["Noisy"].Value);
                    bi.IPI.Distort = Convert.ToInt32(myDoc.DocumentElement["ImgPro"].Attributes["Distort"].Value);
                    bi.IPI.FontHV = Convert.ToInt32(myDoc.DocumentElement["ImgPro"].Attributes["FontHV"].Value);
                    bi.IPI.WM = Convert.ToInt32(myDoc.DocumentElement["ImgPro"].Attributes["WM"].Value);
                }
                catch
                {

                }
                #endregion
                #region 是否在托盘中
                try
                {
                    try
                    {
                        // After ToLower, Convert.ToBoolean accepts only "true" or "false". Any
                        // other value, or a missing attribute, means not selected.
                        bool IsSelected = Convert.ToBoolean(myDoc.DocumentElement["State"].Attributes["isSelected"].Value.ToLower());
                        bi.IsSelected = IsSelected;
                    }
                    catch (Exception ex)
                    {
                        bi.IsSelected = false;
                    }
                }
                finally
                {
                    // Once SelBTI holds 10 entries, later files marked isSelected still go into
                    // ListBTI with IsSelected true, but they are not added here, so their box
                    // starts unchecked.
                    if (bi.IsSelected && SelBTI.Count < 10)
                    {
                        SelBTI.Add(bi);
                    }

                }
                #endregion
                ListBTI.Add(bi);
            }
        }
        #endregion
        #region 创建面板
        /// <summary>
        /// Appends to wp_plan without clearing it: one checkbox per ListBTI entry in list order,
        /// then the add button last. A rebuild must clear wp_plan first, as Add does.
        /// </summary>
        public void AddItem()
        {
            for (int i = 0; i < ListBTI.Count; i++)
            {
                CheckBox ck = new CheckBox();
                // The handlers below find presets by this ID, while the initial checked state is
                // matched by EffecName.
                ck.Tag = ListBTI[i].ID;
                for (int j = 0; j < SelBTI.Count; j++)
                {
                    // Because the match is on display name, two presets with the same EffecName
                    // are both checked if either one is in SelBTI.
                    if (ListBTI[i].EffecName == this.SelBTI[j].EffecName)
                    {
                        ck.IsChecked = true;

                    }
                }
                StackPanel sp = new StackPanel();
                Image item_img = new Image();
                item_img.Width = item_img.Height = 30;
                // This image load is not inside a try, unlike the add button's image below.
                item_img.Source = new BitmapImage(new Uri(ListBTI[i].Path, UriKind.RelativeOrAbsolute));
                item_img.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                item_img.Tag = ListBTI[i].Path;
                TextBlock tb = new TextBlock();
                tb.Text = ListBTI[i].EffecName;
                tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                tb.Foreground = Brushes.White;
                sp.Children.Add(item_img);
                sp.Children.Add(tb);
                ck.Content = sp;
                // The style is looked up by key at run time and follows later changes to that
                // resource.
                ck.SetResourceReference(FrameworkElement.StyleProperty, "CheckBox_Plan_Item");
                // IsChecked was set above before this handler was attached, so preselected boxes
                // do not fire it and are not added to SelBTI a second time.
                ck.Checked += (a, b) =>
                    {
                        // At 10 selections the box is forced back to unchecked and a tooltip shows
                        // for 2000 ms. Unchecking raises Unchecked, which removes any SelBTI entry
                        // with this Tag's ID; normally there is none, because this preset was
                        // never added.
                        if (this.SelBTI.Count >= 10)
                        {
                            this.grid_tooltip.Visibility = System.Windows.Visibility.Visible;
                            this.label_tooltip.Content = Application.Current.Resources["string_Plan_Tips"] as string;
                            // A new timer is made for each refusal. Its Tick hides the tooltip and
                            // stops that timer, so the first timer to fire hides the tooltip.
                            DispatcherTimer _timerMP = new DispatcherTimer();
                            _timerMP.Interval = new TimeSpan(0, 0, 0, 0, 2000);
                            _timerMP.Tick += delegate
                            {
                                this.grid_tooltip.Visibility = System.Windows.Visibility.Hidden;
                                if (_timerMP != null)
                                {
                                    _timerMP.Stop();
                                    _timerMP = null;
                                }
                            };
                            _timerMP.Start();
                            ck.IsChecked = false;
                        }
                        else
                        {
                            // Adds every ListBTI entry whose ID equals the Tag and marks it
                            // selected.
                            for (int j = 0; j < this.ListBTI.Count; j++)
                            {
                                if ((int)ck.Tag == this.ListBTI[j].ID)
                                {
                                    this.SelBTI.Add(this.ListBTI[j]);
                                    this.ListBTI[j].IsSelected = true;
                                }
                            }
                        }
                    };
                ck.Unchecked += (a, b) =>
                    {
                        for (int j = 0; j < this.SelBTI.Count; j++)
                        {
                            if ((int)ck.Tag == this.SelBTI[j].ID)
                            {
                                this.SelBTI[j].IsSelected = false;
                                this.SelBTI.RemoveAt(j);
                                // Stepping j back after RemoveAt keeps the entry that shifts into
                                // slot j from being skipped, so every entry with the Tag's ID is
                                // removed and unmarked.
                                j--;
                            }
                        }
                    };
                ck.ToolTip = ListBTI[i].EffectTips;

                wp_plan.Children.Add(ck);
            }
            // If anything here throws, such as loading plan_add.png, the exception is swallowed.
            // The button is added only after all setup succeeds, so the panel then has no add
            // button.
            try
            {
                Button btn_add = new Button();
                btn_add.Width = btn_add.Height = 90;
                btn_add.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                btn_add.SetResourceReference(FrameworkElement.StyleProperty, "Button_Plan_Add");
                StackPanel sp_add = new StackPanel();
                sp_add.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                Image img_add = new Image();
                img_add.Width = img_add.Height = 30;
                img_add.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "PlanImgs\\plan_add.png", UriKind.RelativeOrAbsolute));
                img_add.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                sp_add.Children.Add(img_add);
                btn_add.Content = sp_add;
                btn_add.Click += (a, b) =>
                    {
                        // Add may clear wp_plan and call AddItem again, in which case a new add
                        // button replaces this one.
                        Add();
                    };
                wp_plan.Children.Add(btn_add);
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
        #region 保存选中状态
        /// <summary>
        /// 把每个方案的勾选写回它的文件（State isSelected），下次启动时 readPlanXML 按它放方案按钮
        /// </summary>
        public void SaveSelected()
        {
            foreach (ButtonInfo bi in ListBTI)
            {
                try
                {
                    // Each file is reloaded rather than rebuilt from ButtonInfo, so only State's
                    // isSelected attribute changes and the rest of the file is kept. The lowercase
                    // "true" or "false" is what ReadPlanXML parses.
                    XmlDocument myDoc = new XmlDocument();
                    myDoc.Load(bi.strXMLPath);
                    myDoc.DocumentElement["State"].SetAttribute("isSelected", bi.IsSelected ? "true" : "false");
                    myDoc.Save(bi.strXMLPath);
                }
                catch (Exception ex)
                {
                    // A file without a State element, or one that cannot be loaded or saved, is
                    // only logged, and the loop goes on to the other presets.
                    LogHelper.WriteErrorLog("保存方案选中状态出错：" + ex.Message);
                }
            }
        }
        #endregion
        #region 排序
        public void SortSelList(ButtonInfo bi, int index)
        { }
        #endregion
    }
}
