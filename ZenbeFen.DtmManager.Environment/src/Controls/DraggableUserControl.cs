/*
 * Moves the control by a render offset rather than through its layout: a left press records the
 * pointer's position in the parent and captures the mouse, each move adds the pointer's step since
 * the previous event to the offset, and the release ends the drag. Positions are taken in the
 * parent's coordinates because the control's own coordinates shift along with the offset.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZenbeFen.DtmManager.Environment.Controls
{
    /// <summary>
    /// A user control (a dialog) that the user moves by dragging it with the left mouse button; ResetLocation puts
    /// it back where its layout placed it.
    /// </summary>
    public class DraggableUserControl : UserControl
    {
        private readonly TranslateTransform _Offset = new TranslateTransform();
        private Point? _DragStart;

        public DraggableUserControl()
        {
            RenderTransform = _Offset;
        }

        public void ResetLocation()
        {
            _Offset.X = 0;
            _Offset.Y = 0;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // A press that a child has already handled, such as a button click, starts no drag.
            if (e.Handled || !(Parent is IInputElement parent)) return;
            _DragStart = e.GetPosition(parent);
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_DragStart == null || !(Parent is IInputElement parent)) return;
            var position = e.GetPosition(parent);
            // Example: from (100,50) to (110,45) the offset grows by (10,-5).
            _Offset.X += position.X - _DragStart.Value.X;
            _Offset.Y += position.Y - _DragStart.Value.Y;
            _DragStart = position;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (_DragStart == null) return;
            _DragStart = null;
            ReleaseMouseCapture();
        }
    }
}
