/*
 * Keeps a zoomable DragAndDropPanel's children in step with a bound ItemsSource of view models.
 * Setting ItemsSource rebuilds the panel: each model gets the view named by its
 * DragAndDropViewAttribute, placed at the model's X and Y, and later Add and Remove notifications
 * are mirrored one at a time. Edits made on the panel flow back the other way: added or deleted
 * views are written into ItemsSource as an IList, and the actionFromWithin flag makes the
 * collection handler skip the echo of those writes. Moves reach the model through ChangePlacement,
 * and a palette pick builds a fresh view and model for the panel's InputObject. Ctrl+wheel zoom
 * and the scroll-changed handler share two remembered anchor points, so the content under the
 * mouse stays in place across a zoom.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Linq;

namespace DragAndDrop
{
    /// <summary>
    /// Logika interakcji dla klasy DragAndDropControl.xaml
    /// </summary>
    public partial class DragAndDropControl : UserControl
    {
        /// <summary>
        /// Holds the view most recently built by OnSelectionChanged; the same instance is handed to
        /// DropPanel.InputObject.
        /// </summary>
        ContentControl _draggedElement;

        public DragAndDropControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Dependency properties 
        /// </summary>
        public IEnumerable ToolboxItemSource
        {
            get { return (IEnumerable)GetValue(ToolboxItemSourceProperty); }
            set { SetValue(ToolboxItemSourceProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ToolboxItemSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ToolboxItemSourceProperty =
            DependencyProperty.Register("ToolboxItemSource", typeof(System.Collections.IEnumerable), typeof(DragAndDropControl), new FrameworkPropertyMetadata(null));

        public DataTemplateSelector ToolboxItemsTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ToolboxItemsTemplateSelectorProperty); }
            set { SetValue(ToolboxItemsTemplateSelectorProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ToolboxItemsTemplateSelector.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ToolboxItemsTemplateSelectorProperty =
            DependencyProperty.Register("ToolboxItemsTemplateSelector", typeof(DataTemplateSelector), typeof(DragAndDropControl), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Setting this rebuilds the canvas through ItemsSourcePropertyChangedCallback; when the
        /// value is an IList, views added to or deleted from the canvas are written back into it.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ItemsSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DragAndDropControl), new FrameworkPropertyMetadata(null, ItemsSourcePropertyChangedCallback));

        public ContentControl SelectedControl
        {
            get { return (ContentControl)GetValue(SelectedControlProperty); }
            set { SetValue(SelectedControlProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SelectedControl.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedControlProperty =
            DependencyProperty.Register("SelectedControl", typeof(System.Windows.Controls.ContentControl), typeof(DragAndDropControl), new FrameworkPropertyMetadata(null));

        public DragAndDropBasicControlViewModel SelectedModel
        {
            get { return (DragAndDropBasicControlViewModel)GetValue(SelectedModelProperty); }
            set { SetValue(SelectedModelProperty, value); }
        }

       


        // Using a DependencyProperty as the backing store for SelectedModel.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedModelProperty =
            DependencyProperty.Register("SelectedModel", typeof(DragAndDropBasicControlViewModel),
            typeof(DragAndDropControl), new FrameworkPropertyMetadata(null, OnSelectedModelChanged));


        /// <summary>
        /// Defaults to true; OnEditionEnableChanged runs only when the value actually changes, so
        /// the layout set in XAML applies until the first switch.
        /// </summary>
        public bool IsEditonEnabled
        {
            get { return (bool)GetValue(IsEditionEnabledProperty); }
            set { SetValue(IsEditionEnabledProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsEditionEnabled.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsEditionEnabledProperty =
            DependencyProperty.Register("IsEditonEnabled", typeof(bool), typeof(DragAndDropControl), new FrameworkPropertyMetadata(true,OnEditionEnableChanged));
        /// <summary>
        /// Kod obsługujący właściwość ItemsSource kontrolki.
        /// </summary>
        private static void ItemsSourcePropertyChangedCallback(
          System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)

        {
            DragAndDropControl control = d as DragAndDropControl;

           

                // A null or non-enumerable new value leaves the panel's children and the current
                // selection untouched.
                if (e.NewValue is IEnumerable)
                {
                    // Selection is cleared first so it never refers to views that the rebuild
                    // below removes.
                    control.SelectedModel = null;
                    control.SelectedControl = null;
                    ObservableCollection<UserControl> controls;
                    // GetUserControlsFromItemsSource always returns true, so the panel is always
                    // cleared and refilled; items that have no creatable view are simply left out.
                    if (control.GetUserControlsFromItemsSource(e.NewValue as IEnumerable, out controls))
                    {
                        control.DropPanel.Children.Clear();
                        foreach (UserControl usercontrol in controls)
                            control.DropPanel.Children.Add(usercontrol);
                    }

                    // Only collections that raise change notifications get incremental updates
                    // after this; the replaced collection is detached here, and
                    // dragControl_Unloaded detaches the handler from the current ItemsSource.
                    if (e.OldValue is INotifyCollectionChanged)
                        (e.OldValue as INotifyCollectionChanged).CollectionChanged -= control.OnItemSourceCollectionChanged;
                    if (e.NewValue is INotifyCollectionChanged)
                    {
                        (e.NewValue as INotifyCollectionChanged).CollectionChanged += control.OnItemSourceCollectionChanged;

                    }
                }
           
        }

        /// <summary>
        /// Raised just before this control writes to ItemsSource itself, so the CollectionChanged
        /// that the write raises is ignored instead of adding or removing a second view; that one
        /// ignored notification resets it, and it is reset after a write that raised none.
        /// </summary>
        bool actionFromWithin = false;
        void OnItemSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(actionFromWithin)
            {
                actionFromWithin = false;
                return;
            }


            // Add: each new DragAndDropBasicControlViewModel gets a view positioned from its X and
            // Y; items of any other type leave citem null and are skipped.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (object item in e.NewItems)
                {
                    UserControl citem = null;
                    if (item is DragAndDropBasicControlViewModel)
                    {
                        if (!CreateUserControl(item, out citem))
                            continue;
                    }
                    if (citem!=null)
                        DropPanel.Children.Add(citem);
                }
            }
            else if(e.Action==NotifyCollectionChangedAction.Remove)
            {
                // Remove: panel children whose DataContext is the removed object, compared by
                // reference, are taken off the panel. Replace, Move and Reset notifications are
                // not mirrored.
                foreach(var oldElement in e.OldItems)
                {
                    for (int i = 0; i < DropPanel.Children.Count; i++)
			        {
			            var element = DropPanel.Children[i];
                        if(element is ContentControl && (element as ContentControl).DataContext == oldElement)
                        {
                            DropPanel.Children.RemoveAt(i);
                        }
			        }
                }
            }
        }

        /// <summary>
        /// Forwards the palette's current selection to OnSelectionChanged; senders of any other
        /// type are ignored.
        /// </summary>
        private void CalmeliaGaugesToolBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ControlsToolBox cb = sender as ControlsToolBox;

            if (cb != null)
            {
                OnSelectionChanged(cb.SelectedItem);
            }
        }

        /// <summary>
        /// Tworzenie używając lokalnej logiki.
        /// </summary>
        private bool GetUserControlsFromItemsSource(IEnumerable source,
            out ObservableCollection<UserControl> controls)
        {

            controls = new ObservableCollection<UserControl>();

            // An empty source yields an empty collection, never null.
            foreach (var item in source)
            {
                UserControl uc;
                if (!CreateUserControl(item, out uc))
                    continue;

                controls.Add(uc);
            }


            return true;
        }

        /// <summary>
        /// Gets the view from CreateViewFromViewAttribute and returns false when none can be made.
        /// Only DragAndDropBasicControlViewModel instances are positioned and set as the
        /// DataContext; a model with X = 40 and Y = 120 yields Canvas.Left = 40 and Canvas.Top =
        /// 120. Any other object gets a bare view with no DataContext.
        /// </summary>
        private bool CreateUserControl(object contextClass, out UserControl control)
        {
            control = CreateViewFromViewAttribute(contextClass.GetType());
            if (control == null)
                return false;
            if (contextClass is DragAndDropBasicControlViewModel)
            {
                DragAndDropBasicControlViewModel model = contextClass as DragAndDropBasicControlViewModel;
                Canvas.SetTop(control, model.Y);
                Canvas.SetLeft(control, model.X);
                control.DataContext = contextClass;
            }

            return true;
        }

        /// <summary>
        /// Keeps a model's coordinates matched to the canvas after a move by passing the panel's
        /// reported X and Y to ChangePlacement on the view's DataContext; views without such a
        /// model are left alone.
        /// </summary>
        void OnDropPanelPlacementChanged(object sender, PlacementChangedEventArgs e)
        {
            if (e.MovedObject is UserControl)
            {
                UserControl usercontrol = e.MovedObject as UserControl;
                DragAndDropBasicControlViewModel model = usercontrol.DataContext as DragAndDropBasicControlViewModel;
                if (model != null)
                {
                    model.ChangePlacement(e.X, e.Y);
                }
            }
        }

        private void DropPanel_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void CreateUserControlFromViewModel(Type viewModelType, out UserControl control)
        {
            object[] attr;
            try
            {
                attr = viewModelType.GetCustomAttributes(typeof(DragAndDropViewAttribute), false);
            }
            catch (Exception)
            {
                control = null;
                return;
            }

            var vmattr = attr.FirstOrDefault() as DragAndDropViewAttribute;

            object obj = vmattr == null ? null : Activator.CreateInstance(vmattr.View);
            if (obj is UserControl)
            {
                control = obj as UserControl;
            }
            else
            {
                control = null;
            }
        }

        /// <summary>
        /// Called with the added view as sender; that view's model is appended to ItemsSource only
        /// when ItemsSource is an IList.
        /// </summary>
        private void DropPanel_ItemAdded(object sender, EventArgs e)
        {
            //dodaj do tablicy
            if (sender is UserControl)
            {
                var viewModel = (sender as UserControl).DataContext as DragAndDropBasicControlViewModel;
                if (viewModel != null)
                {
                    if(ItemsSource != null)
                    {
                        if (ItemsSource is IList)
                        {
                            // An ObservableCollection raises CollectionChanged inside the Add call
                            // below, so the flag must be set first; otherwise
                            // OnItemSourceCollectionChanged would put a second view for the same
                            // model on the panel.
                            actionFromWithin = true;
                            (ItemsSource as IList).Add(viewModel);
                            actionFromWithin = false;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Counterpart of DropPanel_ItemAdded for deletions: the view's DataContext is removed from
        /// ItemsSource, and the flag stops the panel from removing the view a second time.
        /// </summary>
        private void DropPanel_ItemDeleted(object sender, EventArgs e)
        {
            if (sender is UserControl)
            {
                var viewModel = (sender as UserControl).DataContext;
                if (ItemsSource is IList)
                {
                    actionFromWithin = true;
                    (ItemsSource as IList).Remove(viewModel);
                    actionFromWithin = false;
                }
            }
        }

        private static void OnEditionEnableChanged(System.Windows.DependencyObject d,DependencyPropertyChangedEventArgs e )
        {
            DragAndDropControl control = d as DragAndDropControl;
            if(control!=null)
            {
                // Edition off: the palette column and blocks row collapse to zero, zoom returns to
                // 1, and scroll bars and border are removed, so the layout shows at its real size.
                if((bool)e.NewValue==false)
                {
                    control.toolBoxColumn.Width = new GridLength(0,GridUnitType.Pixel);
                    control.blocksRow.Height = new GridLength(0, GridUnitType.Pixel);
                    control.scaleTransform.ScaleX = 1;
                    control.scaleTransform.ScaleY = 1;
                    control.MainScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    control.MainScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    control.EditBorder.BorderThickness = new Thickness(0, 0, 0, 0);

                }
                else
                {
                    // Edition on: restores star sizing (1 for the palette column, 0.9 for the
                    // blocks row), automatic scroll bars, a one-pixel border and the edit-mode
                    // scale.
                    control.toolBoxColumn.Width = new GridLength(1, GridUnitType.Star);
                    control.blocksRow.Height = new GridLength(0.9, GridUnitType.Star);
                    control.MainScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    control.MainScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    control.scaleTransform.ScaleX = 0.7462686567164180;
                    control.scaleTransform.ScaleY = 0.7462686567164180;
                    control.EditBorder.BorderThickness = new Thickness(1, 1, 1, 1); ;

                }
            }

        }

        /// <summary>
        /// While edition is enabled, Ctrl+wheel zooms the canvas by a factor of 1.1 per notch;
        /// without Ctrl the event passes on to the scroll viewer untouched.
        /// </summary>
        private void DropPanel_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!IsEditonEnabled)
                return;
            

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Zooming out while no horizontal scroll bar is shown snaps straight back to the
                // edit-mode scale instead of shrinking further.
                if(MainScrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Collapsed && e.Delta <0)
                {
                    scaleTransform.ScaleX = 0.7462686567164180;
                    scaleTransform.ScaleY = 0.7462686567164180;
                    e.Handled = true;
                    return;
                }
                // Remembers the point under the mouse in panel coordinates, so that
                // MainScrollViewer_ScrollChanged can scroll it back under the cursor once the new
                // scale changes the extent.
                lastMousePositionOnTarget = Mouse.GetPosition(DropPanel);

                if (e.Delta > 0)
                {
                    // Starting from 0.7462686567164180, one notch in gives about 0.8209 and one
                    // notch out about 0.6784.
                    scaleTransform.ScaleX *= 1.1;
                    scaleTransform.ScaleY *= 1.1;
                }
                else
                {
                    scaleTransform.ScaleX /= 1.1;
                    scaleTransform.ScaleY /= 1.1;
                    // Below the edit-mode scale the value is clamped to 0.7462686567164180 −
                    // 0.0160 ≈ 0.7303, so 0.6784 becomes 0.7303.
                    if (scaleTransform.ScaleX < 0.7462686567164180) 
                    {
                        scaleTransform.ScaleX = 0.7462686567164180 - 0.0160;
                        scaleTransform.ScaleY = 0.7462686567164180 - 0.0160;
                    }
                }

                Point centerOfviewPort = new Point(MainScrollViewer.ViewportWidth / 2, MainScrollViewer.ViewportHeight / 2);

                // The viewport centre in panel coordinates is kept as the fallback anchor for
                // MainScrollViewer_ScrollChanged.
                lastCenterPositionOnTarget = MainScrollViewer.TranslatePoint(centerOfviewPort, DropPanel);

                // Handling the preview event stops the ScrollViewer from also scrolling for the
                // same wheel step.
                e.Handled = true;

            }
               

        }


        private static void OnSelectedModelChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DragAndDropControl control = d as DragAndDropControl;
            if(control!=null)
            {
                if(e.NewValue is DragAndDropBasicControlViewModel)
                {
                    control.Row2.Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    control.Row2.Height = new GridLength(0, GridUnitType.Pixel);
                }
            }
            
        }

        /// <summary>
        /// Set by the wheel handler. The first extent change consumes the mouse anchor by resetting
        /// it to null, while the centre anchor is kept.
        /// </summary>
        private Nullable<Point> lastCenterPositionOnTarget;
        private Nullable<Point> lastMousePositionOnTarget;

        private void MainScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only extent changes, which is what a zoom produces, move the offsets; ordinary
            // scrolling passes through untouched.
            if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
            {
                Point? targetBefore = null;
                Point? targetNow = null;

                // The mouse anchor takes priority; the centre anchor is used only when no mouse
                // position is pending.
                if (!lastMousePositionOnTarget.HasValue)
                {
                    if (lastCenterPositionOnTarget.HasValue)
                    {
                        var centerOfviewPort = new Point(MainScrollViewer.ViewportWidth / 2,
                                                          MainScrollViewer.ViewportHeight / 2);
                        Point centerOfTargetNow =
                              MainScrollViewer.TranslatePoint(centerOfviewPort, DropPanel);

                        targetBefore = lastCenterPositionOnTarget;
                        targetNow = centerOfTargetNow;
                    }
                }
                else
                {
                    targetBefore = lastMousePositionOnTarget;
                    targetNow = Mouse.GetPosition(DropPanel);

                    lastMousePositionOnTarget = null;
                }

                if (targetBefore.HasValue)
                {
                    // If the anchor was at panel point (200, 100) and now maps to (180, 90), then
                    // dX = −20 and dY = −10.
                    double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
                    double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

                    // The multiplier converts panel units into extent units. With ExtentWidth 1100
                    // over DropPanel.Width 1000 it is 1.1, so in the example above the horizontal
                    // offset grows by 20 × 1.1 = 22 pixels.
                    double multiplicatorX = e.ExtentWidth/DropPanel.Width;
                    double multiplicatorY = e.ExtentHeight/DropPanel.Height;

                    double newOffsetX = MainScrollViewer.HorizontalOffset -
                                        dXInTargetPixels*multiplicatorX;
                    double newOffsetY = MainScrollViewer.VerticalOffset -
                                        dYInTargetPixels*multiplicatorY;

                    // A Width or Height that is still unset (NaN) makes the multipliers and
                    // offsets NaN; such results are dropped and no scrolling happens.
                    if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
                    {
                        return;
                    }

                    MainScrollViewer.ScrollToHorizontalOffset(newOffsetX);
                    MainScrollViewer.ScrollToVerticalOffset(newOffsetY);
                }
                
              
            }
        }

        /// <summary>
        /// Each render gives the panel an explicit Width and Height equal to the control's actual
        /// size; ScrollChanged divides by these, and the ScaleTransform scales them.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            DropPanel.Height = ActualHeight;
            DropPanel.Width = ActualWidth;
            
        }

        /// <summary>
        /// Reads DragAndDropViewAttribute from the type, including inherited attributes, creates
        /// its View and applies the resource named by its Style when one is found. Returns null for
        /// a null type, a failed attribute read, a type without the attribute, or a View that
        /// cannot be created as a UserControl.
        /// </summary>
        private UserControl CreateViewFromViewAttribute(Type viewModelType)
        {
            UserControl control = null;
            Style s = null;
            if (viewModelType!=null)
            {
                object[] attrs;
                try
                {
                    attrs = viewModelType.GetCustomAttributes(typeof(DragAndDropViewAttribute), true);
                }
                catch (Exception)
                {
                    return control;
                }

                var attr = attrs.FirstOrDefault() as DragAndDropViewAttribute;
                if (attr == null)
                    return control;
                string styleKey = attr.Style;
                try
                {
                    // FindResource throws when the key is missing; that case is treated as having
                    // no style, and the view keeps its default look.
                    s = FindResource(styleKey) as Style;
                }
                catch (Exception)
                {
                    s = null;
                }


                try
                {
                    control = Activator.CreateInstance(attr.View) as UserControl;
                    if (s != null)
                        control.Style = s;
                }
                catch (Exception)
                {
                    return null;
                }

            }
            return control;
        }

        /// <summary>
        /// A Type selection is treated as a view-model type: a model is created from it, and the
        /// attribute's View type is what gets instantiated, with the attribute's Style applied. Any
        /// other selection object has its own runtime type instantiated, with no model attached.
        /// </summary>
        private void OnSelectionChanged(object selectedItem)
        {
            
            
            Type viewModelType = selectedItem as Type;
            DragAndDropBasicControlViewModel viewModel =  null;
            Style style = null;
            if (selectedItem is Type)
            {
                viewModel = Activator.CreateInstance(viewModelType) as DragAndDropBasicControlViewModel;
                if (viewModelType!=null)
                {
                    
                    object[] attrs;
                    try
                    {
                        attrs = viewModelType.GetCustomAttributes(typeof (DragAndDropViewAttribute), true);
                    }
                    catch(Exception)
                    {
                        return;
                    }

                    var vmetadata = attrs.FirstOrDefault() as DragAndDropViewAttribute;
                    if (vmetadata == null)
                        return;
                    viewModelType = vmetadata.View;
                    try
                    {
                        // An empty Style string skips the resource lookup entirely.
                        if (vmetadata.Style != "")
                            style = FindResource(vmetadata.Style) as Style;
                    }
                    catch (Exception)
                    {
                        
                        style = null;
                    }
                }
            }
            else
            {
                viewModelType = selectedItem.GetType();
                
            }
            object contextObject = Activator.CreateInstance(viewModelType);
            // Only ContentControl results become the pending element; anything else is dropped,
            // and DropPanel.InputObject keeps its previous value.
            if(contextObject is ContentControl)
            {
                _draggedElement = contextObject as ContentControl;
                _draggedElement.DataContext = viewModel;
                if (style != null)
                {
                    _draggedElement.Style = style;
                }

                // Every selection builds a new view and a new model, so each pick hands the panel
                // a separate element.
                DropPanel.InputObject = _draggedElement;
            }
        }

        private void ExtendedListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ExtendedListBox control = sender as ExtendedListBox;
            if(control!=null && control.SelectedItem != null)
            {
                OnSelectionChanged(control.SelectedItem);
                // Clearing the selection after forwarding it lets the same palette entry be picked
                // again; the SelectionChanged that the clearing raises carries a null item, and
                // the check above ignores it.
                control.SelectedItem = null;
            }
        }

        /// <summary>
        /// Detaches from the current ItemsSource's notifications, so the collection no longer keeps
        /// a reference to this control after it is unloaded.
        /// </summary>
        private void dragControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (ItemsSource != null && ItemsSource is INotifyCollectionChanged)
            {
                (ItemsSource as INotifyCollectionChanged).CollectionChanged -= OnItemSourceCollectionChanged;
            }
        }
    }
}
