/*
 * Builds a toolbox panel from ItemsSource. Each entry is either a Type or an instance, and an
 * instance is reduced to its runtime type. Entries are grouped by their CategoryAttribute, and the
 * grid's children are rebuilt from those groups. With more than one group, each group becomes an
 * Expander in its own auto-sized row; with exactly one group, a single list box fills the grid.
 * All list boxes share one selection: picking an item clears the previously used list box, copies
 * the item into SelectedItem and raises SelectionChanged, and leaving the panel with the mouse
 * clears the visual selection again.
 */
namespace DragAndDrop
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class ControlsToolBox : Grid
    {
        #region Fields

        /// <summary>
        /// Maps a category name to the types listed under it. It is refilled on every ItemsSource
        /// change and read by CreateItemsPanel, whose layout depends on how many keys it holds;
        /// groups appear in the order the dictionary enumerates them.
        /// </summary>
        Dictionary<string, ObservableCollection<object>> _categoriesDictionary;
        #endregion Fields
        
        #region Properties
        
        /// <summary>
        /// Backed by ForegroundPropert, whose change callback copies the brush onto every Control
        /// child; expanders built later read it when they are created. Defaults to black.
        /// </summary>
        public Brush Foreground
        {
            get { return (Brush) GetValue(ForegroundPropert); }
            set { SetValue(ForegroundPropert, value); }
        }

        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector) GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Entries may be Type objects or instances. Setting this regroups them and rebuilds the
        /// panel through ItemsSourceChangedCallback.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Written only when a list box reports an added item, so it keeps its last value when the
        /// visual selection is cleared on mouse leave.
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        #endregion Properties

        #region Constructors
        
        /// <summary>
        /// Starts with one empty group, so a rebuild triggered before ItemsSource is set, for
        /// example by setting ItemTemplateSelector, shows a single empty list box.
        /// </summary>
        public ControlsToolBox()
        {
            _categoriesDictionary = new Dictionary<string, ObservableCollection<object>>();
            _categoriesDictionary.Add("Other",new ObservableCollection<object>());
        }

        #endregion Constructors
        
        #region Methods

        protected void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Drops every previous group, including the one the constructor added, so only
            // categories found in the new source remain.
            _categoriesDictionary.Clear();
            if (newValue == null)
                return;
            
            foreach (var obj in newValue)
            {
                // A Type entry is used as is and any other object is replaced by its runtime type,
                // so the groups always hold Type objects and never the original instances.
                var element = obj is Type ? obj as Type : obj.GetType();
                // Only attributes declared directly on the type count, because inherit is false;
                // if several are returned, the first one wins.
                var categoryAttribute = element.GetCustomAttributes(typeof(CategoryAttribute),false).FirstOrDefault() as CategoryAttribute;
                // Types without a category go into the group keyed "Inne", which is created on
                // first use.
                if (categoryAttribute == null)
                {
                    if (_categoriesDictionary.ContainsKey("Inne"))
                        _categoriesDictionary["Inne"].Add(element);
                    else
                    {
                        _categoriesDictionary.Add("Inne",new ObservableCollection<object>());
                        _categoriesDictionary["Inne"].Add(element);
                    }
                }
                else if (_categoriesDictionary.ContainsKey(categoryAttribute.Category))
                    _categoriesDictionary[categoryAttribute.Category].Add(element);
                else
                {
                    // A category seen for the first time gets a new group. For example, types A
                    // and B both marked Category("Gauges") end up in one group holding A then B,
                    // in source order.
                    _categoriesDictionary.Add(categoryAttribute.Category, new ObservableCollection<object>());
                    _categoriesDictionary[categoryAttribute.Category].Add(element);
                }
            }
        }

        private static void ForegroundCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ControlsToolBox;

            // Only direct children deriving from Control get the brush; list boxes nested inside
            // expanders are not visited here.
            foreach (var o in control.Children)
            {
                if (o is Control)
                    (o as Control).Foreground = e.NewValue as Brush;
            }
        }

        private static void TemplateSelectorChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ControlsToolBox;

            // Rebuilds without regrouping, because the selector is copied onto list boxes only
            // when they are created.
            control.CreateItemsPanel();
        }

        private static void ItemsSourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ControlsToolBox;
            if (control != null)
                control.OnItemsSourceChanged(e.OldValue as IEnumerable, e.NewValue as IEnumerable);
                
            // Runs after OnItemsSourceChanged because CreateItemsPanel reads the groups that
            // method fills.
            control.CreateItemsPanel();
        }

        /// <summary>
        /// Shared by every list box the toolbox creates, which is what lets a selection in one box
        /// clear the others.
        /// </summary>
        private void gaugesBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            // Events that only remove items, such as the clearing done just below or on mouse
            // leave, are ignored, so clearing neither recurses into this branch nor overwrites
            // SelectedItem.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                // Clears the previously used box so that only one list box in the panel shows a
                // selection.
                if (_boxWithSelectedElement != null && _boxWithSelectedElement != listBox)
                    _boxWithSelectedElement.SelectedItem = null;

                _boxWithSelectedElement = listBox;
                // Takes the first added item; each list box allows single selection only.
                SelectedItem = e.AddedItems[0];
                // Forwards the list box's own arguments unchanged, with the toolbox as sender.
                OnSelectionChanged(e);
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;
                      
        private void OnSelectionChanged(SelectionChangedEventArgs args)
        {
            if (SelectionChanged != null)
                SelectionChanged(this,args);
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Clearing the visual selection lets the same item be picked again later, because
            // clicking an item that is still selected would not raise a new added-item event.
            if (_boxWithSelectedElement != null)
                _boxWithSelectedElement.SelectedItem = null;
        }

        protected Expander CreateCategoryExpander(string header, IEnumerable<object> gauges)
        {
            // Colours are copied once at creation. A later Foreground change reaches the expander
            // through ForegroundCallback, but Background changes are not propagated.
            var expander = new Expander()
                           {
                               Foreground = this.Foreground,
                               Background = this.Background,
                               Header = header,
                               Content = CreateListBoxForGauges(gauges)
                           };

            return expander;
        }

        private void CreateItemsPanel()
        {
            int nextRow = 0;
            // Children and rows are cleared first so that repeated rebuilds do not stack old
            // content.
            Children.Clear();
            RowDefinitions.Clear();
            // With several groups, each gets an expander in its own row, numbered from 0; for
            // example, groups "Inne" and "Gauges" occupy rows 0 and 1.
            if (_categoriesDictionary.Count > 1)
            {
                foreach (var kvp in _categoriesDictionary)
                {
                    CreateRow();
                    var expander = CreateCategoryExpander(kvp.Key, kvp.Value);
                    Grid.SetRow(expander,nextRow);
                    Children.Add(expander);
                    nextRow++;
                }
            }
            else if (_categoriesDictionary.Count == 1)
            {
                // With exactly one group, one list box is added without a header or row
                // definitions; with zero groups the grid stays empty.
                var listBox = CreateListBoxForGauges(_categoriesDictionary.FirstOrDefault().Value);
                Children.Add(listBox);
            }
        }

        private void CreateRow()
        {
            var rowDef = new RowDefinition();
            // Auto height lets each row shrink and grow with its expander as it collapses and
            // expands.
            rowDef.Height = GridLength.Auto;
            RowDefinitions.Add(rowDef);
        }

        public static readonly DependencyProperty ForegroundPropert =
            DependencyProperty.Register("Foreground",
                                        typeof(Brush),
                                        typeof(ControlsToolBox),
                                        new FrameworkPropertyMetadata(Brushes.Black, ForegroundCallback));

        public static readonly DependencyProperty ItemTemplateSelectorProperty =
            DependencyProperty.Register("ItemTemplateSelector",
                                        typeof(DataTemplateSelector),
                                        typeof(ControlsToolBox), new FrameworkPropertyMetadata(null, TemplateSelectorChangedCallback));

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource",
                                        typeof(IEnumerable),
                                        typeof(ControlsToolBox),
                                        new FrameworkPropertyMetadata(null, ItemsSourceChangedCallback));

        /// <summary>
        /// Has no change callback, so setting it from outside does not change any list box's
        /// selection.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem",
                                        typeof(object),
                                        typeof(ControlsToolBox));
        /// <summary>
        /// The list box that last reported an added item; it is cleared when another box is chosen
        /// or the mouse leaves the panel.
        /// </summary>
        private ListBox _boxWithSelectedElement;

        #endregion Methods

        # region private methods

        private ExtendedListBox CreateListBoxForGauges(IEnumerable<object> gauges)
        {
            var listBox = new ExtendedListBox()
            {
                ItemTemplateSelector = this.ItemTemplateSelector
            };
            // Disabling horizontal scrolling keeps the WrapPanel as wide as the list box, so items
            // wrap into rows instead of running off in one line.
            listBox.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            // Fallback item container style: fixed 100 by 100 cells that clip their content.
            var style = new Style(typeof(ListBoxItem));
            var widthSetter = new Setter { Property = WidthProperty, Value = 100D };
            var heightSetter = new Setter { Property = HeightProperty, Value = 100D };
            var clipSetter = new Setter { Property = ClipToBoundsProperty, Value = true };

            style.Setters.Add(heightSetter);
            style.Setters.Add(widthSetter);
            style.Setters.Add(clipSetter);

            // A style resource with this key, found through the element tree or application
            // resources, takes precedence; the fallback is used only when none resolves.
            var itemStyle = TryFindResource("ControlToolBoxItemContainerStyle") as Style;

            if (itemStyle == null)
            {
                listBox.ItemContainerStyle = style;
            }
            else
                listBox.ItemContainerStyle = itemStyle;

            // Create the ItemsPanel for the listBox
            var factory = new FrameworkElementFactory(typeof(WrapPanel));
            // Marks the wrap panel as the host for the list box's generated item containers.
            factory.SetValue(Panel.IsItemsHostProperty, true);
            factory.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            var template = new ItemsPanelTemplate();
            template.VisualTree = factory;
            listBox.ItemsPanel = template;

            listBox.ItemsSource = gauges;
            listBox.Background = Brushes.Transparent;
            listBox.SelectionMode = SelectionMode.Single;
            listBox.SelectionChanged += gaugesBox_SelectionChanged;
            
            return listBox;
        }

        #endregion Methods
    }
}
