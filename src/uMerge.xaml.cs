/*
 * A WPF user control that shows an ordered list of image files and lets the user add, delete,
 * replace, rotate and reorder them, from a right-click menu, from buttons on each item or by
 * dragging. All edits work on the ObservableCollection _photos, which is the control's
 * DataContext, and on nSelectIndex, the last non-negative selection recorded by SelectionChanged;
 * every command but Add returns at once while it is -1. A drag runs in order: a press on an image
 * records the source index and sets bIsMouseDown, a move opens a Shadow window named after that
 * photo, and the release moves the photo to the selected index and closes the window, as leaving
 * the list also does. File paths and capturing come from GlobalHelper.g_main, and rotation calls a
 * native function on the file before the image cache for that path is cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;

namespace CamScan
{
    /// <summary>
    /// uMerge.xaml 的交互逻辑
    /// </summary>
    public partial class uMerge : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Native routine called with an image file path; Rotate treats a true result as success
        /// and only then refreshes the cached image.
        /// </summary>
        [DllImport("MysherImagrSDK_MFC.dll",
             CallingConvention = CallingConvention.Cdecl,
             CharSet = CharSet.Auto)]
        public static extern bool RotateLeft_CMysherImagrSDK_MFC(string pszBuf);

        /// <summary>
        /// Index in _photos of the photo whose image was pressed; it is the source of a drag and is
        /// read by listBox_MouseMove and ChangeItemPos.
        /// </summary>
        private int nSelIndex_Move;
        /// <summary>
        /// True from a press on an image until the button is released or the pointer leaves the
        /// list; while true, moving over the list shows the shadow window.
        /// </summary>
        public bool bIsMouseDown=false;
        /// <summary>
        /// Null when no drag window is shown; every path that closes it stops its timer first and
        /// sets it back to null, so the next drag creates a new one.
        /// </summary>
        private Shadow win_Shadow;
        public ObservableCollection<Photo> _photos;
        /// <summary>
        /// Only SelectionChanged with a real index and Remove change it, so it keeps the last index
        /// when the list loses its selection; Remove resets it to -1.
        /// </summary>
        public int nSelectIndex = -1;  // 选择的索引
        public wMerge wmerge;

        public uMerge()
        {
            InitializeComponent();

            _photos = new ObservableCollection<Photo>();
            this.DataContext = _photos;

            // 列表鼠标事件
            this.listBox.MouseLeave += new MouseEventHandler((sender, e) =>
                {
                    // Leaving the list with the button down cancels the drag without moving
                    // anything.
                    if (bIsMouseDown)
                    {
                        bIsMouseDown = false;
                        if (win_Shadow != null)
                        {
                            win_Shadow.timer.Stop();
                            win_Shadow.Close();
                            win_Shadow = null;

                        }
                    }
                });

            // 列表菜单事件
            this.listBox.MouseRightButtonUp += new MouseButtonEventHandler((sender, e) =>
                {
                    // With no page selected only adding is offered; with one selected, adding is
                    // turned off and the page commands are on.
                    if (listBox.SelectedIndex == -1)
                    {
                        this.menu_left.IsEnabled = false;
                        this.menu_right.IsEnabled = false;
                        this.menu_rotate.IsEnabled = false;
                        this.menu_replace.IsEnabled = false;
                        this.menu_delete.IsEnabled = false;
                        this.menu_add.IsEnabled = true;
                    }
                    else
                    {
                        this.menu_left.IsEnabled = true;
                        this.menu_right.IsEnabled = true;
                        this.menu_rotate.IsEnabled = true;
                        this.menu_replace.IsEnabled = true;
                        this.menu_delete.IsEnabled = true;
                        this.menu_add.IsEnabled = false;
                    }
                });

            // 菜单事件绑定
            this.menu_left.Click += new RoutedEventHandler(menu_left_Click);
            this.menu_right.Click += new RoutedEventHandler(menu_right_Click);
            this.menu_rotate.Click += new RoutedEventHandler(menu_rotate_Click);
            this.menu_replace.Click+=new RoutedEventHandler(menu_replace_Click);
            this.menu_delete.Click += new RoutedEventHandler(menu_delete_Click);
            this.menu_add.Click += new RoutedEventHandler(menu_add_Click);

            this.listBox.SelectionChanged += new SelectionChangedEventHandler(listBox_SelectionChanged);
            this.listBox.MouseMove += new MouseEventHandler(listBox_MouseMove);
            this.listBox.MouseLeftButtonUp += new MouseButtonEventHandler(listBox_MouseLeftButtonUp);
        }


        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = this.listBox.SelectedIndex;
            // A cleared selection (-1) is ignored, so the stored index survives it.
            if (index != -1)
            {
                this.nSelectIndex = index;
            }
        }


        /// <summary>
        /// Starts a possible drag; nothing moves until the button is released over the list.
        /// </summary>
        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.bIsMouseDown = true;
            // The press reaches the image before the list selects its page, so the pressed page
            // is taken from the image itself.
            nSelIndex_Move = _photos.IndexOf((sender as FrameworkElement).DataContext as Photo);
        }



        private void listBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (bIsMouseDown)
            {
                // Created once per drag and labelled with the Name of the pressed photo.
                if (win_Shadow == null)
                {
                    win_Shadow = new Shadow(_photos[nSelIndex_Move].Name);
                    win_Shadow.Show();
                }
            }
            else
            {
                // The button is up, so any leftover shadow window is closed.
                bIsMouseDown = false;
                if (win_Shadow != null)
                {
                    win_Shadow.timer.Stop();
                    win_Shadow.Close();
                    win_Shadow = null;
                }
            }
        }

        private void listBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (bIsMouseDown)
            {
                bIsMouseDown = false;

                // nSelectIndex, the current list selection, is taken as the drop position; the
                // move happens before the shadow window closes.
                if (nSelectIndex >= 0)
                {
                    ChangeItemPos();

                    if (win_Shadow != null)
                    {
                        win_Shadow.timer.Stop();
                        win_Shadow.Close();
                        win_Shadow = null;
                    }
                }
            }

            // When the list shows no items, its DataContext is cleared and set to the collection
            // again, rebinding the list.
            if (this.listBox.Items.Count == 0)
            {
                this.listBox.DataContext = null;
                this.listBox.DataContext = _photos;
            }
        }


        private void menu_add_Click(object sender, RoutedEventArgs e)
        {
            Add();
        }


        private void menu_delete_Click(object sender, RoutedEventArgs e)
        {
            Remove();
        }


        private void menu_replace_Click(object sender, RoutedEventArgs e)
        {
            Replace();
        }


        private void menu_rotate_Click(object sender, RoutedEventArgs e)
        {
            Rotate();
        }


        private void menu_right_Click(object sender, RoutedEventArgs e)
        {
            ToRight();
        }

        private void menu_left_Click(object sender, RoutedEventArgs e)
        {
            ToLeft();
        }


        // 增加一个图片
        public void Add()
        {
            // Runs on the control's dispatcher thread, so Add can be called from other threads;
            // Invoke waits until the work finishes.
            this.Dispatcher.Invoke(new Action(() =>
                {
                    // The new file path comes from the main window; ReplaceCapture is given that
                    // path, and a false result leaves the list unchanged.
                    string strFilePath = GlobalHelper.g_main.GetFilePath(GlobalHelper.g_main.SI, GlobalHelper.g_main.IPI, null, 0, 0, 0);

                    bool bRes = GlobalHelper.g_main.ReplaceCapture(strFilePath);
                    if (bRes == false)
                        return;

                    _photos.Add(new Photo(strFilePath));
                    // The new last page is scrolled into view and selected, which updates
                    // nSelectIndex through SelectionChanged.
                    this.listBox.ScrollIntoView(this.listBox.Items[this.listBox.Items.Count - 1]);
                    this.listBox.SelectedIndex = this.listBox.Items.Count - 1;
                }));
        }


        /// <summary>
        /// Swaps the selected page with the one before it by inserting it one place earlier and
        /// removing the old entry, now shifted one place on; e.g. [A,B,C] with index 2 becomes
        /// [A,C,B,C] and then [A,C,B]. nSelectIndex itself is not changed.
        /// </summary>
        private void ToLeft()
        {
            if (nSelectIndex == -1)
                return;

            Photo p = _photos[nSelectIndex];
            // The list's DataContext is cleared during the edit and set back to _photos at the
            // end, so the list binds to the new order.
            this.listBox.DataContext = null;

            if (p != null && nSelectIndex > 0)
            {
                _photos.Insert(this.nSelectIndex - 1, p);

                if (nSelectIndex + 1 > this._photos.Count)
                {
                    this._photos.RemoveAt(_photos.Count);
                }
                else
                {
                    this._photos.RemoveAt(this.nSelectIndex + 1);
                }
            }
            this.listBox.DataContext = this._photos;
        }


        /// <summary>
        /// Swaps the selected page with the next one: inserting two places on puts the copy after
        /// its neighbour, then the old entry at nSelectIndex is removed; e.g. [A,B,C] with index 0
        /// becomes [A,B,A,C] and then [B,A,C]. The last page has no neighbour and stays in place.
        /// </summary>
        private void ToRight()
        {
            if (nSelectIndex == -1)
                return;

            Photo p = _photos[nSelectIndex];
            this.listBox.DataContext = null;

            if (p != null && nSelectIndex + 1 < _photos.Count)
            {
                if (nSelectIndex != _photos.Count - 1)
                {
                    _photos.Insert(this.nSelectIndex + 2, p);
                    _photos.RemoveAt(nSelectIndex);
                }
                else
                {
                    return;
                }
            }
            this.listBox.DataContext = this._photos;
        }


        /// <summary>
        /// After the native call succeeds, the cached image for the path is cleared and the Photo
        /// is told to refresh, so the list shows the changed file; this happens only when the
        /// control's resources hold a FileToIcon under "fic".
        /// </summary>
        private void Rotate()
        {
            if (nSelectIndex == -1)
                return;

            Photo p = _photos[nSelectIndex];

            if( p!=null && RotateLeft_CMysherImagrSDK_MFC( p.Path ) )
            {
                FileToIcon fi = this.Resources["fic"] as FileToIcon;
                if (fi != null)
                {
                    FileToIcon.ClearInstanceCacheStatic(p.Path);
                    p.FreshPath();
                }
            }
        }


        /// <summary>
        /// Recaptures into the selected page's own file path, so the entry keeps its place and
        /// Path; on success the cache for that path is cleared and the Photo refreshed as in
        /// Rotate.
        /// </summary>
        private void Replace()
        {
            if (nSelectIndex == -1)
                return;

            Photo p = _photos[nSelectIndex];
            if (p != null)
            {
                bool bRes = GlobalHelper.g_main.ReplaceCapture(p.Path);
                if (bRes == false)
                    return;

                FileToIcon fi = this.Resources["fic"] as FileToIcon;
                if (fi != null)
                {
                    FileToIcon.ClearInstanceCacheStatic(p.Path);
                    p.FreshPath();
                }
            }
        }


        /// <summary>
        /// Deletes the selected page from the collection only; the file at its path is not touched
        /// here.
        /// </summary>
        private void Remove()
        {
            if (nSelectIndex == -1)
                return;

            Photo p = _photos[nSelectIndex];
            if (p != null)
            {
                this.listBox.DataContext = null;

                // Removal is by reference, so if the collection holds the same Photo more than
                // once, the first occurrence goes. No page is chosen afterwards.
                _photos.Remove(p);
                nSelectIndex = -1;

                this.listBox.DataContext = this._photos;
            }
        }


        /// <summary>
        /// Moves the pressed page (nSelIndex_Move) to the selected position (nSelectIndex) as a new
        /// Photo built from the same path. Dragging down, e.g. from 0 to 2 in [A,B,C,D], inserts at
        /// 3 and then removes 0, giving [B,C,A,D]; dragging up, from 3 to 1, inserts at 1 and then
        /// removes the shifted original at 4, giving [A,D,B,C]. Equal indexes return before the
        /// DataContext is set back.
        /// </summary>
        private void ChangeItemPos()
        {
            this.listBox.DataContext = null;
            Photo p = null;
            if (nSelIndex_Move > nSelectIndex)
            {
                p = new Photo(_photos[nSelIndex_Move].Path);
                _photos.Insert(nSelectIndex, p);
                _photos.RemoveAt(nSelIndex_Move+1);
            }
            else if(nSelIndex_Move < nSelectIndex)
            {
                p = new Photo(_photos[nSelIndex_Move].Path);
                _photos.Insert(nSelectIndex+1, p);
                _photos.RemoveAt(nSelIndex_Move);
            }
            else
            {
                return;
            }
            this.listBox.DataContext = this._photos;

        }



        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            // A button click does not select its page, so the page of the button is selected
            // first and the command acts on it.
            listBox.SelectedItem = (sender as FrameworkElement).DataContext;
            Remove();
        }


        private void buttonLeft_Click(object sender, RoutedEventArgs e)
        {
            listBox.SelectedItem = (sender as FrameworkElement).DataContext;
            ToLeft();
        }


        private void buttonRight_Click(object sender, RoutedEventArgs e)
        {
            listBox.SelectedItem = (sender as FrameworkElement).DataContext;
            ToRight();
        }


        private void buttonEdit_Click(object sender, RoutedEventArgs e)
        {
            listBox.SelectedItem = (sender as FrameworkElement).DataContext;
            Replace();
        }


        private void buttonRotate_Click(object sender, RoutedEventArgs e)
        {
            // As with the other item buttons, setting SelectedItem updates nSelectIndex through
            // SelectionChanged before Rotate reads it.
            listBox.SelectedItem = (sender as FrameworkElement).DataContext;
            Rotate();
        }
    }
}
