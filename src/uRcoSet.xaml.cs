using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
namespace CamScan
{
    /// <summary>
    /// uRcoSet.xaml 的交互逻辑
    /// </summary>
    public partial class uRcoSet : UserControl
    {
        private RcoInfo ri;
        /// <summary>
        /// Assigning RI pushes its codes into the radio buttons. RcoType is 0 ID, 1 text OCR, 2
        /// barcode and 3 off. PassportType is 0 ID card and 1 passport. OcrType 0, 1 and 2 map to
        /// radio_chineseSimp, radio_english and radio_chinese. IsOpenResult is 1 open and 0 closed.
        /// Codes outside these leave the buttons as they were.
        /// </summary>
        internal RcoInfo RI
        {
            get { return ri; }
            set
            {
                // The field is stored first because checking a button fires its Checked handler,
                // which writes the same code back into RI.
                ri = value;
                try
                {
                    switch (RI.RcoType)
                    {
                        case 0:
                            radio_ID.IsChecked = true;
                            break;
                        case 1:
                            radio_word.IsChecked = true;
                            break;
                        case 2:
                            radio_bacode.IsChecked = true;
                            break;
                        case 3:
                            radio_closeRco.IsChecked = true;
                            break;
                    }
                }
                catch(Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                switch (RI.PassportType)
                {
                    case 0:
                        radio_id.IsChecked = true;
                        break;
                    case 1:
                        radio_passport.IsChecked = true;
                        break;
                }
                switch (RI.OcrType)
                {
                    case 0:
                        radio_chineseSimp.IsChecked = true;
                        break;
                    case 1:
                        radio_english.IsChecked = true;
                        break;
                    case 2:
                        radio_chinese.IsChecked = true;
                        break;
                }


                switch (RI.IsOpenResult)
                {

                    case 0:
                        radio_IsOpenResult_Close.IsChecked = true;
                        radio_IsOpenResult_Open.IsChecked = false;
                        break;
                    case 1:
                        radio_IsOpenResult_Close.IsChecked = false;
                        radio_IsOpenResult_Open.IsChecked = true;
                        break;
                }


            }
        }
        public uRcoSet()
        {
            InitializeComponent();
            // The four mode buttons (radio_ID, radio_word, radio_bacode, radio_closeRco) sit in
            // different panels, so WPF does not group them. Each Checked handler unchecks the
            // other three by hand to keep one mode selected.
            radio_bacode.Checked += delegate
            {
                // While RI is still null the write throws and the empty catch drops it, so the
                // other buttons are not unchecked either.
                try
                {
                    RI.RcoType = 2;
                    radio_closeRco.IsChecked = false;

                    radio_ID.IsChecked = false;
                    radio_word.IsChecked = false;
                }
                catch (Exception ex)
                { }


            };
            radio_bacode.Unchecked += delegate
            {

            };
            radio_closeRco.Checked += delegate
            {
                try
                {
                    RI.RcoType = 3;
                    radio_bacode.IsChecked = false;
                    radio_ID.IsChecked = false;
                    radio_word.IsChecked = false;
                }
                catch (Exception ex)
                {

                }

            };
            radio_closeRco.Unchecked += delegate
            {

            };
            radio_id.Checked += delegate
            {
                RI.PassportType = 0;
                radio_passport.IsChecked = false;
            };


            radio_passport.Checked += delegate
            {
                RI.PassportType = 1;
                radio_id.IsChecked = false;
            };


            radio_chineseSimp.Checked += delegate
            {
                RI.OcrType = 0;
                radio_english.IsChecked = false;
                radio_chinese.IsChecked = false;
            };
            radio_english.Checked += delegate
            {
                RI.OcrType = 1;
                radio_chinese.IsChecked = false;
                radio_chineseSimp.IsChecked = false;
            };
            radio_chinese.Checked += delegate
            {
                RI.OcrType = 2;
                radio_english.IsChecked = false;
                radio_chineseSimp.IsChecked = false;
            };


            // Checks made before RI is assigned are ignored instead of throwing.
            radio_IsOpenResult_Open.Checked += delegate
            {
                if (RI != null)
                {
                    RI.IsOpenResult = 1;
                    radio_IsOpenResult_Close.IsChecked = false;
                }

            };
            radio_IsOpenResult_Close.Checked += delegate
            {
                if (RI != null)
                {
                    RI.IsOpenResult = 0;
                    radio_IsOpenResult_Open.IsChecked = false;
                }
            };

        }
        private void radio_ID_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RI.RcoType = 0;


                // The ID/passport choice is usable only while ID mode is checked.
                sp_id.IsEnabled = true;
                radio_bacode.IsChecked = false;
                radio_closeRco.IsChecked = false;
                radio_word.IsChecked = false;
            }
            catch (Exception ex)
            { }
        }

        private void radio_ID_Unchecked(object sender, RoutedEventArgs e)
        {
            sp_id.IsEnabled = false;
        }

        private void radio_word_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RI.RcoType = 1;
                // The OCR language grid and its hint label are enabled and highlighted only in
                // text mode; radio_word_Unchecked reverts both.
                grid_word.IsEnabled = true;
                radio_bacode.IsChecked = false;
                radio_closeRco.IsChecked = false;
                radio_ID.IsChecked = false;
                lbl_tishi.Foreground = Brushes.Silver;
            }
            catch (Exception ex)
            { }
        }

        private void radio_word_Unchecked(object sender, RoutedEventArgs e)
        {
            grid_word.IsEnabled = false;
            lbl_tishi.Foreground = Brushes.Gray;
        }
    }
}
