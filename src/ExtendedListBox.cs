/*
 * Lets a drag leave the list: while the left button is down, every mouse move releases the list's
 * mouse capture before normal handling, so the pointer can cross into another element with the
 * button still held.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace DragAndDrop
{
    /// <summary>
    /// Custom Implementation from ListBox
    /// </summary>
    public class ExtendedListBox : ListBox
    {
        private bool IsMousePressed = false;

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            IsMousePressed = true;
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            IsMousePressed = false;
            base.OnPreviewMouseLeftButtonUp(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (IsMousePressed)
                this.ReleaseMouseCapture();
            base.OnPreviewMouseMove(e);
        }
    }
}
