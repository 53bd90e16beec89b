/*
 * Decorates an element positioned on a canvas with four corner thumbs for resizing and a cancel
 * thumb near the top-right corner. A VisualCollection owns the thumbs, the two visual-tree
 * overrides expose it, and ArrangeOverride places the thumbs at the element's corners on each
 * layout pass. Each corner's DragDelta handler first calls EnforceSize, then turns the drag into
 * width and height changes and clamps them to the thumb size and the element's minimums. It
 * applies them only if the element stays inside its parent, moving Canvas.Left or Canvas.Top so
 * the opposite corner stays put.
 */
using System;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace DragAndDrop
{
   public class ResizingAdorner : Adorner
   {
     //Resizing adorner uses Thumbs for visual elements. 
     //The Thumb has built in drag/move functionality 

        private Thumb _topLeft, _topRight, _bottomLeft, _bottomRight, _moveThumb;
        private Thumb _cancelElem;
        private SolidColorBrush _adornerColor;
        /// <summary>
        /// Holds every thumb the Build helpers create. Its order is the drawing order, so the
        /// cancel thumb, added last, is drawn above the corners.
        /// </summary>
        private VisualCollection visualChildren;

       #region Events
       /// <summary>
       /// Raised with this adorner as sender when the cancel thumb is pressed; the adorner itself
       /// removes nothing.
       /// </summary>
       public event EventHandler ElementCancelation;
       #endregion

       #region Members
       /// <summary>
       /// True means proportional resizing: width and height change by the same amount on each drag
       /// step. The handlers read it on every DragDelta, so switching it applies from the next
       /// step.
       /// </summary>
       private bool propChange = true;
       #endregion
        /// <summary>
        /// This override and GetVisualChild let WPF find the thumbs, so they render and receive
        /// mouse input.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return visualChildren.Count;
            }
        }       
 
        protected override Visual GetVisualChild(int index)
        {
            return visualChildren[index];
        }

        public ResizingAdorner(UIElement adornedElement)
          : base(adornedElement)
        {
          visualChildren = new VisualCollection(this);
          //These are the colored squares at the corners of the adorned control

          _adornerColor = Brushes.White;
          this.ClipToBounds = true;

          //Call a helper method to initialize the Thumbs
          //with a customized cursors. Since before .NET 3.0
          //the Thumb control did not support the Cursor 
          //property

          //Build the Thumbs using a helper method to redude code complexity
          BuildAdornerCorner(ref _topLeft, Cursors.SizeNWSE);
          BuildAdornerCorner(ref _bottomRight, Cursors.SizeNWSE);
          BuildAdornerCorner(ref _topRight, Cursors.SizeNESW);
          BuildAdornerCorner(ref _bottomLeft, Cursors.SizeNESW);
          // The corners are built before their events are hooked, because BuildAdornerCorner fills
          // the fields through ref and the subscriptions below need them non-null.
          BuildCancelElement();
          
          //Hook up the Thumb events

          _bottomLeft.DragDelta += new DragDeltaEventHandler(HandleBottomLeft);
          _bottomRight.DragDelta += new DragDeltaEventHandler(HandleBottomRight);
          _topLeft.DragDelta += new DragDeltaEventHandler(HandleTopLeft);
          _topRight.DragDelta += new DragDeltaEventHandler(HandleTopRight);      
          // The tunnelling preview mouse-down is used so the press is seen before the Thumb's own
          // mouse handling starts a drag.
          _cancelElem.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(HandleCancelClicked);


         
        }

       #region eventHandlers        

        private void HandleCancelClicked(object sender, MouseButtonEventArgs e)
        {
            OnCancelClicked();
        }

        /// <summary>
        /// Grows to the right and downward, so the Canvas position never changes. Example: a 100 by
        /// 50 element and a step of +10 horizontal, +4 vertical give changeAmount 7. In
        /// proportional mode it becomes 107 by 57; otherwise it becomes 110 by 54.
        /// </summary>
        private void HandleBottomRight(object sender, DragDeltaEventArgs args)
        {
          FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
          Thumb hitThumb = sender as Thumb;

          if (adornedElement == null || hitThumb == null) return;
          FrameworkElement parentElement = adornedElement.Parent as FrameworkElement;

          // Ensure that the Width and Height are properly initialized after the resize.
          EnforceSize(adornedElement);

          //Change the size by the amount the user drags the mouse, as long as it's larger 
          //than the width or height of an adorner, respectively.
          double xadjust = Canvas.GetLeft(adornedElement);
          double yadjust = Canvas.GetTop(adornedElement);

          double changeAmount = (args.VerticalChange + args.HorizontalChange) / 2;

          double trueVerticalChange, trueHorizontalChange;
            
          if (propChange)
          {
            trueHorizontalChange = trueVerticalChange = changeAmount;
          }
          else
          {
            trueHorizontalChange = args.HorizontalChange;
            trueVerticalChange = args.VerticalChange;
          }

          // The thumb's measured size is the smallest size allowed, and MinHeight or MinWidth
          // raise the value further when they are larger.
          double height = Math.Max(trueVerticalChange + adornedElement.Height, hitThumb.DesiredSize.Height);
          double width = Math.Max(adornedElement.Width + trueHorizontalChange, hitThumb.DesiredSize.Width);

          if (height <= adornedElement.MinHeight) height = adornedElement.MinHeight;
          if (width <= adornedElement.MinWidth) width = adornedElement.MinWidth;

          // A step that would push the right or bottom edge past the parent's Width or Height is
          // dropped entirely, not clamped.
          if ((xadjust + width > parentElement.Width) || (yadjust + height > parentElement.Height)) return;

          adornedElement.Width = width;
          adornedElement.Height = height;

          // Rounding to two decimals keeps fractional drag amounts from building up long fractions
          // in Width and Height.
          adornedElement.Height = Math.Round(adornedElement.Height, 2);
          adornedElement.Width = Math.Round(adornedElement.Width, 2);
            
        }

        private void HandleTopRight(object sender, DragDeltaEventArgs args)
        {
          FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
          Thumb hitThumb = sender as Thumb;

          if (adornedElement == null || hitThumb == null) return;
          FrameworkElement parentElement = adornedElement.Parent as FrameworkElement;

          double width;
          double height;
          double trueHorizontalChange, trueVerticalChange;
          EnforceSize(adornedElement);
          double oldHeight = adornedElement.Height;
          double oldTop = Canvas.GetTop(adornedElement);
          double oldLeft = Canvas.GetLeft(adornedElement);

          // Vertical change is negated because dragging up, a negative VerticalChange, must grow
          // the height. Example: +6 horizontal and -10 vertical give changeAmount (10 + 6) / 2 =
          // 8.
          double changeAmount = (args.VerticalChange * -1 + args.HorizontalChange) / 2;

          if (propChange)
          {
            trueVerticalChange = trueHorizontalChange = changeAmount;
          }
          else
          {
            trueHorizontalChange = args.HorizontalChange;
            trueVerticalChange = args.VerticalChange * -1;
          }

          width = Math.Max(adornedElement.Width + trueHorizontalChange, hitThumb.DesiredSize.Width);
          if (width <= adornedElement.MinWidth) width = adornedElement.MinWidth;

          height = Math.Max(adornedElement.Height + trueVerticalChange, hitThumb.DesiredSize.Height);
          if (height <= adornedElement.MinHeight) height = adornedElement.MinHeight;

          //Check to see if we need to change the location of the adonerElement
          //Adorner is in control's topmost left corner
          double deltaTop = oldTop - (height - oldHeight);
          if ((deltaTop < 0) ||(oldLeft+ width > parentElement.Width)) return;

          adornedElement.Height = height;
          adornedElement.Width = width;
          Canvas.SetTop(adornedElement, deltaTop);
          adornedElement.Height = Math.Round(adornedElement.Height, 2);
          adornedElement.Width = Math.Round(adornedElement.Width, 2);

        }

        private void HandleTopLeft(object sender, DragDeltaEventArgs args)
        {
          FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
          Thumb hitThumb = sender as Thumb;

          if (adornedElement == null || hitThumb == null) return;
          EnforceSize(adornedElement);

          double width, height, deltaLeft, deltaTop;
          double oldWidth = adornedElement.Width;
          double oldLeft = Canvas.GetLeft(adornedElement);
          double oldHeight = adornedElement.Height;
          double oldTop = Canvas.GetTop(adornedElement);
          double trueHorizontalChange, trueVerticalChange;

          // Both components are negated, so dragging up and to the left grows the element.
          // Example: a step of -10, -4 gives changeAmount 7.
          double changeAmount = (args.VerticalChange * -1 + args.HorizontalChange * -1) / 2;

          if (propChange)
          {
            trueVerticalChange = trueHorizontalChange = changeAmount;
          }
          else
          {
            trueHorizontalChange = args.HorizontalChange * -1;
            trueVerticalChange = args.VerticalChange * -1;
          }


          width = Math.Max(adornedElement.Width + trueHorizontalChange, hitThumb.DesiredSize.Width);
          if (width <= adornedElement.MinWidth) width = adornedElement.MinWidth;
          // Left and top shift by the growth, so the bottom-right corner stays fixed.
          deltaLeft = oldLeft - (width - oldWidth);

          height = Math.Max(adornedElement.Height + trueVerticalChange, hitThumb.DesiredSize.Height);
          if (height <= adornedElement.MinHeight) height = adornedElement.MinHeight;
          deltaTop = oldTop - (height - oldHeight);

          // A new left or top of exactly 0 is also rejected, so this corner cannot push the
          // element onto the parent's top or left edge.
          if ((deltaTop <= 0) || (deltaLeft <= 0)) return;

          adornedElement.Height = height;
          adornedElement.Width = width;
          Canvas.SetLeft(adornedElement, deltaLeft);
          Canvas.SetTop(adornedElement, deltaTop);
          adornedElement.Height = Math.Round(adornedElement.Height, 2);
          adornedElement.Width = Math.Round(adornedElement.Width, 2);
        }

        private void HandleBottomLeft(object sender, DragDeltaEventArgs args)
        {
          FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
          Thumb hitThumb = sender as Thumb;

          if (adornedElement == null || hitThumb == null) return;
          FrameworkElement parentElement = adornedElement.Parent as FrameworkElement;

          EnforceSize(adornedElement);
          double height, width, deltaLeft;
          double oldWidth = adornedElement.Width;
          double oldLeft = Canvas.GetLeft(adornedElement);
          double oldHeight = adornedElement.Height;
          double oldTop = Canvas.GetTop(adornedElement);
          double trueHorizontalChange, trueVerticalChange;

          // Horizontal change is negated so dragging left grows the width. Only Canvas.Left moves,
          // which keeps the right edge fixed.
          double changeAmount = (args.VerticalChange + args.HorizontalChange * -1) / 2;

          if (propChange)
          {
            trueVerticalChange = trueHorizontalChange = changeAmount;
          }
          else
          {
            trueHorizontalChange = args.HorizontalChange * -1;
            trueVerticalChange = args.VerticalChange;
          }

          height = Math.Max(adornedElement.Height + trueVerticalChange, hitThumb.DesiredSize.Height);
          if (height <= adornedElement.MinHeight) height = adornedElement.MinHeight;
            
          width = Math.Max(adornedElement.Width + trueHorizontalChange, hitThumb.DesiredSize.Width);
          if (width <= adornedElement.MinWidth) width = adornedElement.MinWidth;
          deltaLeft = oldLeft - (width - oldWidth);

          // Rejected when the new left is negative or the bottom edge passes the parent's Height.
          if ((deltaLeft < 0) || (oldTop + height > parentElement.Height)) return;

          adornedElement.Width = width;
          adornedElement.Height = height;
          Canvas.SetLeft(adornedElement, deltaLeft);
          adornedElement.Height = Math.Round(adornedElement.Height, 2);
          adornedElement.Width = Math.Round(adornedElement.Width, 2);
        }

        private void HandleMove(object sender, DragDeltaEventArgs args)
        {
          FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
          Thumb hitThumb = sender as Thumb;
          if (adornedElement == null || hitThumb == null) return;
          double newLeft = Canvas.GetLeft(adornedElement);
          double newTop = Canvas.GetTop(adornedElement);

          Canvas.SetLeft(adornedElement, newLeft + args.HorizontalChange);
          Canvas.SetTop(adornedElement, newTop + args.VerticalChange);
        }

       #endregion

       #region Overrides

        /// <summary>
        /// Each thumb gets a box the size of this adorner's DesiredSize, centred on a corner of the
        /// adorned element's DesiredSize. The cancel thumb sits in the top row, shifted left of the
        /// top-right box by 1.5 times the corner Width: 10 gives 15.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
          // desiredWidth and desiredHeight are the width and height of the element that's being adorned.  
          // These will be used to place the ResizingAdorner at the corners of the adorned element.  
          double desiredWidth = this.AdornedElement.DesiredSize.Width;
          double desiredHeight = this.AdornedElement.DesiredSize.Height;
          // adornerWidth & adornerHeight are used for placement as well.
          double adornerWidth = this.DesiredSize.Width;
          double adornerHeight = this.DesiredSize.Height;



          _topLeft.Arrange(new Rect(-adornerWidth / 2, -adornerHeight / 2, adornerWidth, adornerHeight));
          _topRight.Arrange(new Rect(desiredWidth - adornerWidth / 2, -adornerHeight / 2, adornerWidth, adornerHeight));
          _bottomLeft.Arrange(new Rect(-adornerWidth / 2, desiredHeight - adornerHeight / 2, adornerWidth, adornerHeight));
          _bottomRight.Arrange(new Rect(desiredWidth - adornerWidth / 2, desiredHeight - adornerHeight / 2, adornerWidth, adornerHeight));
          _cancelElem.Arrange(new Rect(desiredWidth - adornerWidth / 2 - _topRight.Width*1.5, -adornerHeight / 2, adornerWidth, adornerHeight));
          return finalSize;
        }

       #endregion

       #region Helper Methods

       /// <summary>
       /// Returns early when the thumb already exists, so a second call for the same field never
       /// adds another visual child. Corners are 10 by 10 at 40% opacity.
       /// </summary>
       private void BuildAdornerCorner(ref Thumb cornerThumb, Cursor customizeCursor)
       {
         if (cornerThumb != null) return;

         cornerThumb = new Thumb();

         //Set some arbitrary visual characteristics
         cornerThumb.Cursor = customizeCursor;
         cornerThumb.Height = cornerThumb.Width = 10;
         cornerThumb.Opacity = 0.4;
         cornerThumb.Background = _adornerColor;
         visualChildren.Add(cornerThumb);
       }

       private void BuildCancelElement()
       {
        _cancelElem = new Thumb();
        _cancelElem.Height = _cancelElem.Width = 20;
        _cancelElem.Opacity = 0.4;
        _cancelElem.Foreground = Brushes.White;
        _cancelElem.Background = Brushes.Black;
        _cancelElem.Cursor = Cursors.Hand;
        // Looked up once, at construction. TryFindResource returns null instead of throwing when
        // the key is absent.
        _cancelElem.Template = this.TryFindResource("CancelAdornerControlTemplate") as ControlTemplate;
        visualChildren.Add(_cancelElem);

     
       }

       private void BuildMoveThumb()
         {
        _moveThumb = new Thumb();
        _moveThumb.Height = _moveThumb.Width = 20;
        _moveThumb.Opacity = 0.4;
        _moveThumb.Foreground = Brushes.White;
        _moveThumb.Background = Brushes.Black;
        _moveThumb.Cursor = Cursors.Hand;
        _moveThumb.Template = this.TryFindResource("MoveAdornerControlTemplate") as ControlTemplate;
        visualChildren.Add(_moveThumb);

       }

       /// <summary>
       /// Auto (NaN) sizes are replaced by the measured DesiredSize so the handlers can add drag
       /// amounts to real numbers. Equals is used because NaN == NaN is false, while
       /// double.NaN.Equals(double.NaN) is true. The maximum size is also capped at the parent's
       /// rendered size on every drag step.
       /// </summary>
       private void EnforceSize(FrameworkElement adornedElement)
       {
         if (adornedElement.Width.Equals(double.NaN))
           adornedElement.Width = adornedElement.DesiredSize.Width;
         if (adornedElement.Height.Equals(double.NaN))
           adornedElement.Height = adornedElement.DesiredSize.Height;

         FrameworkElement parent = adornedElement.Parent as FrameworkElement;
         if (parent != null)
         {
           adornedElement.MaxHeight = parent.ActualHeight;
           adornedElement.MaxWidth = parent.ActualWidth;
         }

       }
       #endregion

       #region Event Invokers

       /// <summary>
       /// With no subscribers, pressing the cancel thumb has no effect.
       /// </summary>
       private void OnCancelClicked()
       {
           if (ElementCancelation != null)
           {
               ElementCancelation(this, new EventArgs());
           }
       }

       #endregion
   
   

       /// <summary>
       /// Assigning the current value changes nothing, and no notification is raised either way.
       /// </summary>
       public bool PropChange { 
            get { return propChange; } 
            set { if(!propChange.Equals(value)){  
                  propChange = value;
                } } }
    }
}
