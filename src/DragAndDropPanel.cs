/*
 * Hosts designer elements on a canvas and lets the user select, drag, drop in and delete them. A
 * new element is handed over through InputObject and placed when the pointer enters with the left
 * button held. Mouse down picks the element under the pointer, mouse move makes it follow, and
 * mouse up reports the final position through PlacementChanged. The selected element carries a
 * ResizingAdorner whose delete request removes it. The mouse handlers share _draggedElement, the
 * hotspot offsets and SelectedItem, and SelectControl and DeselectControl are paired so the
 * previous selection's adorner is removed before a new one is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;

namespace DragAndDrop
{
    /// <summary>
    /// A Custom Panel, brining active Drag and Drop support. 
    /// Controls can be resized and repositioned; one element at a time can be selected.
    /// </summary>
    public class DragAndDropPanel : Canvas
    {
		#region Private Variables
		
		/// <summary>
		/// Holds the element waiting to be dropped in; OnMouseEnter adds it to Children and then
		/// resets this property to null, so each assigned element is placed once.
		/// </summary>
		public static readonly DependencyProperty InputObjectProperty = 
			DependencyProperty.Register("InputObject", typeof( ContentControl), typeof( DragAndDropPanel), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// The adorner held in _adorner belongs to this element, so DeselectControl uses this
        /// element to find the adorner layer to remove it from.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
			DependencyProperty.Register("SelectedItem", typeof( ContentControl), typeof( DragAndDropPanel), new FrameworkPropertyMetadata(null));
		/// <summary>
		/// Mirrors the DataContext of the selected element and is set and cleared together with
		/// SelectedItem, so bindings can reach the selected element's view model.
		/// </summary>
		public static readonly DependencyProperty SelectedContextProperty =
			DependencyProperty.Register("SelectedContext", typeof( object), typeof( DragAndDropPanel), new FrameworkPropertyMetadata(null));
		/// <summary>
		/// Defaults to true; switching it to false clears any selection through BlockInteraction,
		/// and OnMouseDown ignores clicks while it is false.
		/// </summary>
		public static readonly DependencyProperty IsInteractionEnabledProperty =
    DependencyProperty.Register("IsInteractionEnabled", typeof(bool), typeof(DragAndDropPanel), new FrameworkPropertyMetadata(true, BlockInteraction));
        
		/// <summary>
		/// Element that is actually moving on mouse move.
		/// </summary>
		private ContentControl _draggedElement;

		/// <summary>
		/// Resizing Adorner applied to the selected Element.
		/// </summary>
		private ResizingAdorner _adorner;
		
		//hotspot offset
		private double _controlOffsetX = 0;
		private double _controlOffsetY = 0;

		/// <summary>
		/// Inicial Mouse position. If I'll start dragging this is the start position.
		/// </summary>
        private double _startX; 
		private double _startY;

        #endregion

		#region Events to support

		/// <summary>
		/// Gets raised when a placement of a control changes.
		/// </summary>
		public event PlacementChangedEventHandler PlacementChanged;

		/// <summary>
		/// Method that is raising a placement change event.
		/// </summary>
		/// <param name="x">X Position of the element.</param>
		/// <param name="y">Y Position of the element.</param>
		/// <param name="obj">Moved Element.</param>
		protected void OnPlacementChanged(double x, double y, object obj) 
        { 
            if(PlacementChanged != null)
            {
				PlacementChanged(this, new PlacementChangedEventArgs(x, y, obj));
            }
        }

		/// <summary>
		/// Gets raised when an item was added.
		/// </summary>
        public event EventHandler ItemAdded;



		/// <summary>
		/// Method that raises the item added event.
		/// </summary>
		/// <param name="item">item added.</param>
        protected void OnItemAddedChanged(object item)
        {
            if (ItemAdded != null)
            {
                // The added element itself is passed as sender, not the panel, and the EventArgs
                // carry no data.
                ItemAdded(item, new EventArgs());
            }
        }

		/// <summary>
		/// Gets raised when an item was deleted.
		/// </summary>
        public event EventHandler ItemDeleted;

		/// <summary>
		/// Method that raises the item deleted event.
		/// </summary>
		/// <param name="item">item deleted.</param>
        protected void OnItemDeletedChanged(object item)
        {
            if (ItemDeleted != null)
            {
                // As with ItemAdded, the deleted element is the sender; callers raise this before
                // the element leaves Children.
                ItemDeleted(item, new EventArgs());
            }
        }

        #endregion

        #region DependencyPropertySetter & Getter

		public ContentControl InputObject 
		{ 
			get { return (ContentControl)GetValue(InputObjectProperty); }
			set { SetValue(InputObjectProperty , value); } 
		}

		public ContentControl SelectedItem 
		{ 
			get { return (ContentControl)GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty , value); } 
		}
		
		public object SelectedContext
		{
			get { return GetValue(SelectedContextProperty); } 
			set { SetValue(SelectedContextProperty , value); } 
		}

		public bool IsInteractionEnabled
		{
			get { return (bool)GetValue(IsInteractionEnabledProperty); } 
			set { SetValue(IsInteractionEnabledProperty , value); } 
		}

        #endregion

        #region MouseHandling

        /// <summary>
        /// Mouse Handling Down Event
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
			// While interaction is disabled, clicks are ignored entirely, so no selection or drag
			// can start.
			if (IsInteractionEnabled)
			{
				// A miss, including a click on empty canvas, yields null, which deselects the
				// current item below and starts no drag.
				_draggedElement = HitSprite(e.GetPosition(this));
				// Clicking the element that is already selected skips reselection and keeps its
				// adorner, but a new offset and mouse capture are still recorded below.
				if (SelectedItem != _draggedElement)
				{

					if (SelectedItem != null)
					{
						 _controlOffsetX = 0;
						_controlOffsetY = 0;

						DeselectControl();
					}

					if (_draggedElement != null)
					{
						SelectControl(_draggedElement);
					}

				}

				if (_draggedElement != null)
				{
					// The hotspot is the pointer position inside the element; clicking 30,10 from
					// its top-left corner keeps that point under the pointer while dragging.
					_controlOffsetX = e.GetPosition(_draggedElement).X;
					_controlOffsetY = e.GetPosition(_draggedElement).Y;

					// Capturing on the element keeps move and up events reaching this panel,
					// because they bubble up from the captured child even when the pointer runs
					// ahead of it.
					_draggedElement.CaptureMouse();

				}
			}
        }

        /// <summary>
        /// Mouse Handling Move Event
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // If I'm dragging - then apply new position to the dragged control
            if (_draggedElement != null && e.LeftButton == MouseButtonState.Pressed)
            {
                // deltaX is added back to _startX below, so the new left is simply mouse X minus
                // the hotspot offset; a mouse at 200 with offset 30 gives left 170.
                double deltaX = e.GetPosition(this).X - _startX;
				double deltaY = e.GetPosition(this).Y - _startY;

                double newX = _startX + deltaX - _controlOffsetX;
				double newY = _startY + deltaY - _controlOffsetY;
            
				// Only the attached properties are written here; ArrangeOverride later clamps them
				// into the panel's bounds.
				Canvas.SetLeft(_draggedElement, newX);
				Canvas.SetTop(_draggedElement, newY);
            }
        }

        /// <summary>
        /// Mouse Handling Up Event
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            //EventHandler handling:
            if (_draggedElement != null)
            {
                // Reports the position as stored in the Canvas attached properties, which
                // ArrangeOverride may already have clamped.
                OnPlacementChanged(Canvas.GetLeft(_draggedElement), Canvas.GetTop(_draggedElement), _draggedElement);

				_controlOffsetX = 0;
				_controlOffsetY = 0;

                _draggedElement.ReleaseMouseCapture();
                _draggedElement = null;
            }
        }

		/// <summary>
        /// Mouse Handling Leave Event
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (_draggedElement != null)
            {

                // Leaving the panel ends the drag state, so later moves are ignored until a new
                // mouse down or drop-in.
                _draggedElement = null;
            }
        }

        /// <summary>
        /// Mouse Handling new entered Event
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
			// A drop-in starts only when no drag is running, an element is waiting in InputObject
			// and the left button is held, which is the case when a drag that began elsewhere
			// crosses into the panel.
			if ((_draggedElement == null) && (InputObject !=null))
			{
				if (e.LeftButton == MouseButtonState.Pressed)
				{
					if (SelectedItem != null)
					{
						
						DeselectControl();
					}

					Point p = e.GetPosition(this);

					// The element is added to Children first so it is in the visual tree when
					// SelectControl looks up its adorner layer.
					this.Children.Add(InputObject);
                    OnItemAddedChanged(InputObject);

					// The hotspot is the right edge, half-way down; an 80 by 40 element with the
					// mouse at 100,100 moves to left 20, top 80 on the first mouse move. An element
					// with no Width or Height set is held by its top-left corner instead.
					_controlOffsetX = double.IsNaN(InputObject.Width) ? 0 : InputObject.Width;
					_controlOffsetY = double.IsNaN(InputObject.Height) ? 0 : InputObject.Height / 2;

					// Until the first mouse move, the element sits with its top-left corner at the
					// pointer.
					Canvas.SetLeft(InputObject, p.X);
					Canvas.SetTop(InputObject, p.Y);

					_startX = p.X;
					_startY = p.Y;
					// _draggedElement must be set before SelectControl, which reads its Canvas
					// position into _startX and _startY.
					_draggedElement = InputObject;
					InputObject = null;

					SelectControl(_draggedElement);

					_draggedElement.CaptureMouse();
				}
			}
        }

        #endregion

        #region WPF Rendering, Measure, Arrange

		/// <summary>
		/// arrange Renderer for UI
		/// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            double top;
            double left;

            // Clamps each child into the arranged area and writes the clamped values back, so the
            // stored Canvas position matches what is drawn; with width 500, a 100-wide child at
            // left 450 becomes 400. The lower bound is applied first, so a child wider than the
            // panel ends with a negative left.
            foreach (UIElement element in InternalChildren)
            {
                top = Canvas.GetTop(element);
                left = Canvas.GetLeft(element);

				if (top < 0 || double.IsNaN(top))
                {
                    top = 0;
                }

                if (left < 0 || double.IsNaN(left))
                {
                    left = 0;
                }

                if (top + element.DesiredSize.Height > arrangeSize.Height)
                {
                    top = arrangeSize.Height - element.DesiredSize.Height;
                }
                if (left + element.DesiredSize.Width > arrangeSize.Width)
                {
                    left = arrangeSize.Width - element.DesiredSize.Width;
                }

                Canvas.SetTop(element, top);
                Canvas.SetLeft(element, left);

                element.Arrange(new Rect(left, top, element.DesiredSize.Width, element.DesiredSize.Height));
            }

            // Returns the full size given, not the extent of the children.
            return arrangeSize;
        }

		/// <summary>
		/// measure override for UI relationships (sizings etc).
		/// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            foreach (UIElement element in InternalChildren){
				element.Measure(constraint);
                if (element is FrameworkElement)
                {
                    FrameworkElement frm = element as FrameworkElement;
                    double top = Canvas.GetTop(element);
                    double left = Canvas.GetLeft(element);

                    // A child that has not been rendered yet has no actual size to pin, so it is
                    // only measured again.
                    if (frm.ActualHeight == 0 || frm.ActualWidth == 0)
                    {
                        element.Measure(constraint);
                    }
                    else
                    {
                        // For a rendered child that crosses an edge, Width or Height is fixed to
                        // its current rendered size before remeasuring, so its size stays as drawn
                        // while ArrangeOverride moves it back inside.
                        if (top < 0)
                        {
                            frm.Height = frm.ActualHeight;
                            element.Measure(constraint);
                        }

                        if (left < 0)
                        {
                            frm.Width = frm.ActualWidth;
                            element.Measure(constraint);
                        }

                        if (top + element.DesiredSize.Height > constraint.Height)
                        {
                            frm.Height = frm.ActualHeight;
                            element.Measure(constraint);
                        }

                        if (left + element.DesiredSize.Width > constraint.Width)
                        {
                            frm.Width = frm.ActualWidth;
                            element.Measure(constraint);
                        }
                    }
                }
            }

            // An infinite size cannot be returned from measure, so the panel reports 0,0 when
            // unbounded and otherwise asks for all the space offered.
            if (double.IsInfinity(constraint.Height) || double.IsInfinity(constraint.Width))
            {
                return new Size(0, 0);
            }

            return constraint;
        }

        #endregion

        #region Remove Control
        
		/// <summary>
		/// gets raised when delete button on adorner was pressed.
		/// </summary>
		protected void OnDeleteControl(object sender, EventArgs e)
        {
            // Raised by the adorner. The element is deselected first, which also unhooks this
            // handler, then ItemDeleted runs while the element is still a child, and only after
            // that is it removed.
            if (SelectedItem != null)
            {
                ContentControl control = SelectedItem;
                DeselectControl();
                
				OnItemDeletedChanged(control); 
                
				this.Children.Remove(control);

                _draggedElement = null;
            }
        }

		/// <summary>
		/// Method to remove the selected item from the list.
		/// </summary>
        public void DeleteSelectedItem()
        {
            // Contains is false when nothing is selected, so in that case the method only clears
            // SelectedItem.
            if (this.Children.Contains(SelectedItem))
            {
                ContentControl control = SelectedItem;
                DeselectControl();

                OnItemDeletedChanged(control);
                
				this.Children.Remove(control);

                _draggedElement = null;
            }

            SelectedItem = null;
        }

        #endregion

        #region Hit & Selection
		
		/// <summary>
		/// find hit object from list, based on position p.
		/// </summary>
		/// <param name="p">Mouse Position</param>
		/// <returns>Panel child that was hit</returns>
        private ContentControl HitSprite(Point p)
        {      
            //Hit test to find out the child that was clicked:
            HitTestResult hitResult = VisualTreeHelper.HitTest(this, p);
            // A hit on the panel's own background counts as a miss.
            if (hitResult.VisualHit == this) // It's a miss!
                return null;

            // User clicked one of our sprites - need to make sure we get the parent since
            // the visual hit is probably one of the children of the sprite.
            return GetVisualParent(hitResult.VisualHit);
        }

		/// <summary>
		/// Method to get the visual parent of a ContentControl in current list.
		/// </summary>
		/// <param name="element">calling element.</param>
		/// <returns>Parent Element as ContentControl.</returns>
        private ContentControl GetVisualParent(DependencyObject element)
        {
            // Walks up from the hit visual to the panel's own child, so a TextBlock inside an
            // element resolves to that element; the result is null when that child is not a
            // ContentControl.
            while (element != null && VisualTreeHelper.GetParent(element) != this)
            {
                element = VisualTreeHelper.GetParent(element);
            }
            return element as ContentControl;
        }

		/// <summary>
		/// Method to select a control to further work with it.
		/// </summary>
		/// <param name="control">control that has been selected.</param>
        private void SelectControl(ContentControl control)
        {
            // Callers deselect any previous item first, because _adorner holds a single adorner
            // and DeselectControl can only remove that one.
            SelectedItem = control;
			SelectedContext = control.DataContext;

            //Adorner:
            AdornerLayer aLayer = AdornerLayer.GetAdornerLayer(SelectedItem);
            _adorner = new ResizingAdorner(SelectedItem);

            // The adorner gets the view model's PropChange only when the DataContext is a
            // DragAndDropBasicControlViewModel; otherwise it keeps its own value.
            if (SelectedItem.DataContext != null && SelectedItem.DataContext is DragAndDropBasicControlViewModel)
            {
                _adorner.PropChange = (SelectedItem.DataContext as DragAndDropBasicControlViewModel).PropChange;
            }

            // DeselectControl removes this subscription, so the adorner of a deselected element no
            // longer triggers deletion.
            _adorner.ElementCancelation += OnDeleteControl;
            aLayer.Add(_adorner);

            //Initial mouse position:
            _startX = Canvas.GetLeft(_draggedElement);
            _startY = Canvas.GetTop(_draggedElement);
        }

        /// <summary>
        /// Deselect and remove adorner.
        /// </summary>
        private void DeselectControl()
        {
            // Assumes SelectedItem and _adorner are set; every caller checks for a selection
            // first.
            AdornerLayer aLayer = AdornerLayer.GetAdornerLayer(SelectedItem);
            _adorner.ElementCancelation -= OnDeleteControl;
            aLayer.Remove(_adorner);

            SelectedItem = null;
			SelectedContext = null;
        }

        #endregion

		#region CallBacks methods

		private static void BlockInteraction(DependencyObject d, DependencyPropertyChangedEventArgs e)
	    {

		    DragAndDropPanel panel = d as DragAndDropPanel;
		    if (panel != null)
		    {
			    // Only disabling has an effect: the current selection and its adorner are dropped.
			    // Enabling again does not restore any selection.
			    if (!(bool)e.NewValue)
				{
					if (panel.SelectedItem != null) panel.DeselectControl();
				}
		    }
	    }

		#endregion
	}

	/// <summary>
	/// Class that is based on the EventArgs Class from .NET Framework to support PlacementChanged
	/// event. Contains the X and Y position and the moved object as properties.
	/// </summary>
	public class PlacementChangedEventArgs : EventArgs
	{
		#region Intern Values

		double _x;
		double _y;
		object _movedObject;

		#endregion

		#region Getter And Setter

		public double X
		{
			get { return _x; }
			set { _x = value; }
		}

		public double Y
		{
			get { return _y; }
			set { _y = value; }
		}

		public object MovedObject
		{
			get { return _movedObject; }
			set { _movedObject = value; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// One constructor to build up a event args with x, y and the moved object.
		/// </summary>
		/// <param name="x">x Position of Element.</param>
		/// <param name="y">y Position of Element.</param>
		/// <param name="mvObj">Element that has been moved.</param>
		public PlacementChangedEventArgs(double x, double y, object mvObj)
		{
			X = x;
			Y = y;
			MovedObject = mvObj;
		}

		#endregion
	}

	/// <summary>
	/// Handler of the PlacementChanged events of the panel and of the view models.
	/// </summary>
	public delegate void PlacementChangedEventHandler(object sender, PlacementChangedEventArgs e);
}
