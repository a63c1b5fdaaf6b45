using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Media;

namespace CamScan
{
    /// <summary>
    /// Extends <see cref="Thumb"/> to allow a control to be moved with the mouse by setting the
    /// thumb as an adorner's child and binding the <see cref="GlobalHelper._canvasSD"/> and <see cref="GlobalHelper._canvasSD"/> to
    /// the location of the content.
    /// </summary>
    public class MoveThumb : Thumb
    {
        /// <summary>
        /// Initializes the <see cref="GlobalHelper._canvasSD"/> of the object.
        /// </summary>
        public MoveThumb()
        {
            // The thumb moves the ContentControl found in its DataContext, not the thumb itself;
            // without such a DataContext a drag does nothing.
            DragDelta += new DragDeltaEventHandler(MoveThumb_DragDelta);
        }

        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ContentControl contentControl = base.DataContext as ContentControl;

            if (contentControl != null)
            {
                Point dragDelta = new Point(e.HorizontalChange, e.VerticalChange);

                // Under a RotateTransform the drag delta is rotated by the control's angle before
                // it is added to the canvas position.
                var transform = contentControl.RenderTransform as RotateTransform;
                if (transform != null)
                {
                    dragDelta  = transform.Transform(dragDelta );
                }
                double left = Canvas.GetLeft(contentControl) + dragDelta.X;
                double top = Canvas.GetTop(contentControl) + dragDelta.Y;

                var right = left + contentControl.ActualWidth;
                var buttom = top + contentControl.ActualHeight;


                // Keeps a 5-unit margin at left and top, and 10 at right and bottom of
                // GlobalHelper._canvasSD. The right and bottom checks run last, so they win when
                // both apply. Example: canvas 800 wide, control 200 wide, left capped at 590.
                if (left < 5)
                    left = 5;
                if (top < 5)
                    top = 5;

                if (right > GlobalHelper._canvasSD.ActualWidth)
                    left = GlobalHelper._canvasSD.ActualWidth - contentControl.ActualWidth - 10;
                if (buttom > GlobalHelper._canvasSD.ActualHeight)
                    top = GlobalHelper._canvasSD.ActualHeight - contentControl.ActualHeight - 10;

                Canvas.SetLeft(contentControl, left );
                Canvas.SetTop(contentControl, top );
            }
        }
    }
};
