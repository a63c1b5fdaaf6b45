/*
 * Code-behind for a XAML user control that stores an integer count, an EventArgs value exposed as
 * Stop, and a public int field. The constructor calls InitializeComponent first so that grid_move
 * and btn_stop exist before handlers are attached to them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CamScan
{
    /// <summary>
    /// Interaction logic for UserControl_AC.xaml
    /// </summary>
    public partial class UserControl_AC : UserControl
    {
        private int _curCount;
        private EventArgs _stop;
        public int CurCount
        {
            get
            {
                return _curCount;
            }
            set
            {
                _curCount = value;
            }
        }
        public EventArgs Stop
        {
            get { return _stop; }
            set { _stop = value; }
        }
        public int value;
        public UserControl_AC()
        {
            InitializeComponent();

            grid_move.MouseDown += (a, b) =>
            {
            };
            btn_stop.Click += (a, b) =>
            {
            };
        }
    }
}
