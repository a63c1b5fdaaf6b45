using System.Windows;
using System.Windows.Controls;
using System;

namespace CamScan
{
    /// <summary>
    /// uViaMeger.xaml 的交互逻辑
    /// </summary>
    public partial class uViaMeger : UserControl
    {
        private VMInfo vi;
        public uViaMeger()
        {
            InitializeComponent();
            // vi exists before any handler is attached, so the Checked handlers below always have
            // a target even if VI is never assigned.
            vi = new VMInfo();

            rb_hebing.Checked += delegate
            {
                vi.IsMeger = true;
            };
            rb_buhebing.Checked += delegate
            {
                vi.IsMeger = false;
            };

            rb_1.Checked += delegate
            {
                vi.PosType = 1;
               SetTips("string_uSub_1");
            };
            rb_2.Checked += delegate
            {
                vi.PosType = 2;
                SetTips("string_uSub_2");
            };
            rb_3.Checked += delegate
            {
                vi.PosType = 3;
                SetTips("string_uSub_3");
            };
            rb_4.Checked += delegate
            {
                vi.PosType = 4;
                SetTips("string_uSub_4");
            };
            rb_5.Checked += delegate
            {
                vi.PosType = 5;
                SetTips("string_uSub_5");
            };
            rb_6.Checked += delegate
            {
                vi.PosType = 6;
                SetTips("string_uSub_6");
            };
            rb_7.Checked += delegate
            {
                vi.PosType = 7;
                SetTips("string_uSub_7");
            };
            rb_8.Checked += delegate
            {
                vi.PosType = 8;
                SetTips("string_uSub_8");
            };
            rb_0.Checked += delegate
            {
                vi.PosType = 0;
                SetTips("string_uSub_0");
            };

            cb_subResolution.Items.Clear();
            for (int i = 0; i < CaptureHelper._vresList.Count; i++)
            {
                cb_subResolution.Items.Add(new ComboBoxItem() { Content = CaptureHelper._vresList[i] });
            }

            // The initial selection is applied by hand because the SelectionChanged handler is
            // attached only afterwards. An empty resolution list leaves
            // CaptureHelper.strSubResolution unchanged.
            if (cb_subResolution.Items.Count >= 1)
            {
                cb_subResolution.SelectedIndex = 0;
                string strVideoResolution = cb_subResolution.SelectedItem.ToString();
                // ComboBoxItem.ToString gives the type name, ": " and the content, so the text
                // after the last colon and its space is kept. For example
                // "System.Windows.Controls.ComboBoxItem: 1280x720" yields "1280x720". Content that
                // itself contains a colon keeps only what follows its last colon.
                strVideoResolution = strVideoResolution.Substring(strVideoResolution.LastIndexOf(":") + 2);
                CaptureHelper.strSubResolution = strVideoResolution;
            }

            cb_subResolution.SelectionChanged += (sender, e) =>
            {
                string strVideoResolution = cb_subResolution.SelectedItem.ToString();
                strVideoResolution = strVideoResolution.Substring(strVideoResolution.LastIndexOf(":") + 2);
                CaptureHelper.strSubResolution = strVideoResolution;
            };
        }

        public VMInfo VI
        {
            get { return vi; }
            set
            {
                vi = value;

                if (vi.IsMeger) {
                    rb_hebing.IsChecked = true;
                    rb_buhebing.IsChecked = false;
                }
                if (!vi.IsMeger)
                {
                    rb_hebing.IsChecked = false;
                    rb_buhebing.IsChecked = true;
                }


                // PosType 0 to 8 selects rb_0 to rb_8 and the tip resource string_uSub_N. SetTips
                // is also called directly because checking an already checked button raises no
                // Checked event.
                switch (vi.PosType)
                {
                    case 1:
                        {
                            rb_1.IsChecked = true;
                            SetTips("string_uSub_1");
                        }; break;
                    case 2:
                        {
                            rb_2.IsChecked = true;
                            SetTips("string_uSub_2");
                        }; break;
                    case 3:
                        {
                            rb_3.IsChecked = true;
                            SetTips("string_uSub_3");
                        }; break;
                    case 4:
                        {
                            rb_4.IsChecked = true;
                            SetTips("string_uSub_4");
                        }; break;
                    case 5:
                        {
                            rb_5.IsChecked = true;
                            SetTips("string_uSub_5");
                        }; break;
                    case 6:
                        {
                            rb_6.IsChecked = true;
                            SetTips("string_uSub_6");
                        }; break;
                    case 7:
                        {
                            rb_7.IsChecked = true;
                            SetTips("string_uSub_7");
                        }; break;

                    case 8:
                        {
                            rb_8.IsChecked = true;
                            SetTips("string_uSub_8");
                        }; break;

                    case 0:
                        {
                            rb_0.IsChecked = true;
                            SetTips("string_uSub_0");
                        }; break;
                    // Codes outside 0 to 8 show as position 0. Checking rb_0 then resets
                    // vi.PosType to 0, unless rb_0 was already checked, in which case the
                    // out-of-range code stays.
                    default:
                        {
                            rb_0.IsChecked = true;
                            SetTips("string_uSub_0");
                        }; break;
                }
            }
        }    

        /// <summary>
        /// A missing or non-string resource leaves the tip empty.
        /// </summary>
        private void SetTips(string key)
        {
            text_tip.Text = Application.Current.Resources[key] as string;
        }
    }
}
