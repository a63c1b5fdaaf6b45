using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace CamScan
{
    /// <summary>
    /// Extends <see cref="Thumb"/> to allow a control to be moved with the mouse by setting the
    /// thumb as an adorner's child and binding the <see cref="GlobalHelper._canvasVcap"/> and <see cref="GlobalHelper._canvasVcap"/> to
    /// the location of the content.
    /// </summary>
    public class MoveThumb_vcap : Thumb
    {
        /// <summary>
        /// Initializes the <see cref="GlobalHelper._canvasVcap"/> of the object.
        /// </summary>
        public MoveThumb_vcap()
        {
            DragDelta += new DragDeltaEventHandler(MoveThumb_DragDelta_vcap);
        }

        /// <summary>
        /// Handles the <see cref="Thumb.DragDelta"/> event of the <see cref="GlobalHelper._canvasVcap"/> control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.Primitives.DragDeltaEventArgs"/> instance containing the event data.</param>
        private void MoveThumb_DragDelta_vcap(object sender, DragDeltaEventArgs e)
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
                    dragDelta = transform.Transform(dragDelta);
                }
                double left = Canvas.GetLeft(contentControl) + dragDelta.X;
                double top = Canvas.GetTop(contentControl) + dragDelta.Y;

                var right = left + contentControl.ActualWidth;
                var buttom = top + contentControl.ActualHeight;


                // Clamps the control flush to the edges of GlobalHelper._canvasVcap with no
                // margin. The right and bottom checks run last, so they win when both apply.
                // Example: canvas 640 wide, control 100 wide, left capped at 540.
                if (left < 0)
                    left = 0;
                if (top < 0)
                    top = 0;

                if (right > GlobalHelper._canvasVcap.ActualWidth)
                    left = GlobalHelper._canvasVcap.ActualWidth - contentControl.ActualWidth;
                if (buttom > GlobalHelper._canvasVcap.ActualHeight)
                    top = GlobalHelper._canvasVcap.ActualHeight - contentControl.ActualHeight;

                Canvas.SetLeft(contentControl, left);
                Canvas.SetTop(contentControl, top);
            }
        }
    }
};
