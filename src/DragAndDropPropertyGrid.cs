/*
 * Builds an editable property list, grouped by category, for whatever object is assigned to
 * SelectedObject. Each change of that property clears the grid and reads the object's property
 * descriptors. It creates one PropertyEditor per property, files it in propertySource by category
 * and label, and binds it two-way to the property. The layout is then rebuilt from propertySource:
 * a stack of expanders under an optional title when there are several categories, or one flat list
 * when there is only one. Only objects that implement ICustomTypeDescriptor produce any content.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace DragAndDrop
{
    public class DragAndDropPropertyGrid : Grid
    {
        /// <summary>
        /// Assigning a different value runs OnSelectedObjectChanged, which rebuilds the whole grid.
        /// Reassigning the same object raises no change and rebuilds nothing.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectProperty =
                DependencyProperty.Register("SelectedObject", typeof(object), typeof(DragAndDropPropertyGrid),
                                             new PropertyMetadata(null, OnSelectedObjectChanged));
        /// <summary>
        /// The value is copied onto labels, headers and the title when they are created, so a later
        /// change only shows after the next rebuild.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(DragAndDropPropertyGrid),
                                            new PropertyMetadata(Brushes.Black));

        ResourceDictionary rs = new PropertyGridResources();
        PropertyDescriptorCollection selectedObjectProperties;
        /// <summary>
        /// Maps category name, then row label, to the editor for that property, and is replaced on
        /// every rebuild. Properties without a category share the empty-string category.
        /// </summary>
        Dictionary<string, Dictionary<string, PropertyEditor>> propertySource;

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }
        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        static void OnSelectedObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DragAndDropPropertyGrid dadgrid = d as DragAndDropPropertyGrid;
            if (dadgrid != null)
            {
                // Old rows are removed first, so a null or non-descriptor object leaves the grid
                // blank instead of showing the previous object's properties.
                dadgrid.Children.Clear();
                if (dadgrid.SelectedObject is ICustomTypeDescriptor)
                {
                    dadgrid.selectedObjectProperties = (dadgrid.SelectedObject as ICustomTypeDescriptor).GetProperties();
                    dadgrid.propertySource = new Dictionary<string, Dictionary<string, PropertyEditor>>();
                    foreach (PropertyDescriptor prop in dadgrid.selectedObjectProperties)
                    {
                        PropertyEditor editor = dadgrid.GetPropertyEditor(prop);
                        string category = "";
                        try
                        {
                            // When the property has no CategoryAttribute, the cast yields null and
                            // reading Category throws. The catch then puts the property in the
                            // empty-string category.
                            CategoryAttribute catAttr = prop.Attributes[typeof(CategoryAttribute)] as CategoryAttribute;
                            category = catAttr.Category;
                        }
                        catch
                        {
                            category = "";
                        }
                        if (!dadgrid.propertySource.ContainsKey(category))
                        {
                            dadgrid.propertySource.Add(category, new Dictionary<string, PropertyEditor>());
                        }
                        // Labels must be unique within a category. If another property already
                        // took this display name, the programmatic Name becomes the key. Example:
                        // two properties both shown as "Size" in one category end up under "Size"
                        // and under the second one's Name.
                        if (dadgrid.propertySource[category].ContainsKey(prop.DisplayName))
                        {
                            dadgrid.propertySource[category].Add(prop.Name, editor);
                        }
                        else dadgrid.propertySource[category].Add(prop.DisplayName, editor);
                        // The path is the property Name, not the row label, so the editor edits
                        // the real property even when its row shows different text.
                        dadgrid.SetEditorBinding(prop.Name, editor);
                    }
                    dadgrid.InitializeUserInterface();
                }
            }
        }

        /// <summary>
        /// TwoWay with the selected object as explicit Source, so edits in the editor are written
        /// back to the object without relying on the grid's DataContext.
        /// </summary>
        private void SetEditorBinding(string propertyName, PropertyEditor editor)
        {
            Binding binding = new Binding(propertyName);
            binding.Source = SelectedObject;
            binding.Mode = BindingMode.TwoWay;
            editor.SetBinding(PropertyEditor.EditedValueProperty, binding);
        }
        private void InitializeUserInterface()
        {
            StackPanel mainPanel;
            TextBlock objectName;
            // Two or more categories get one Expander each; a single category skips expanders and
            // shows its rows directly; an object with no properties leaves the grid blank.
            if (propertySource.Count > 1)
            {
                mainPanel = new StackPanel() { Orientation = Orientation.Vertical };
                objectName = GetSelectedObjectName();
                if (objectName != null) mainPanel.Children.Add(objectName);

                foreach (var category in propertySource)
                {
                    mainPanel.Children.Add(CreateCategoryExpander(category.Key, category.Value));
                }
                this.Children.Add(mainPanel);
            }
            else if (propertySource.Count == 1) //only one category
            {
                mainPanel = new StackPanel() { Orientation = Orientation.Vertical };
                objectName = GetSelectedObjectName();
                if (objectName != null) mainPanel.Children.Add(objectName);
                mainPanel.Children.Add(CreatePropertyListPanel(propertySource.FirstOrDefault().Value));
                this.Children.Add(mainPanel);
            }
        }

        /// <summary>
        /// Each row is a DockPanel with a 150-wide name label docked left. Because LastChildFill is
        /// true, the editor, added last, takes the remaining width. Any exception while building
        /// the rows makes the method return null instead of a partial list.
        /// </summary>
        StackPanel CreatePropertyListPanel(Dictionary<string, PropertyEditor> propList)
        {
            StackPanel listPanel = new StackPanel();
            try
            {
                listPanel.Style = rs["PropertyStackPanelStyle"] as Style;
                foreach (var prop in propList)
                {
                    DockPanel internalPanel = new DockPanel();
                    internalPanel.LastChildFill = true;
                    internalPanel.Background = Brushes.Transparent;
                    internalPanel.Margin = new Thickness(2, 0, 2, 0);
                    TextBlock txtBlock = new TextBlock();

                    txtBlock.Style = rs["PropertyNameTextBlockStyle"] as Style;
                    txtBlock.Width = 150;
                    txtBlock.Margin = new Thickness(0, 0, 3, 0);
                    txtBlock.Foreground = Foreground;
                    DockPanel.SetDock(txtBlock, Dock.Left);
                    txtBlock.Text = prop.Key;
                    PropertyEditor editor = prop.Value;
                    DockPanel.SetDock(editor, Dock.Right);
                    internalPanel.Children.Add(txtBlock);
                    internalPanel.Children.Add(editor);                                       

                    listPanel.Children.Add(internalPanel);                    
                }
            } 
            catch
            {
                listPanel = null;
            }
            return listPanel;
        }
        Expander CreateCategoryExpander(string categoryName, Dictionary<string, PropertyEditor> propList)
        {
            Expander expander = new Expander
            {
                Header = categoryName,
                IsExpanded = true,
                Content = CreatePropertyListPanel(propList),
                Foreground = Foreground,
                Margin = new Thickness(0, 0, 0, 3)
            };
            
            return expander;
        }
        /// <summary>
        /// A PropertyEditorAttribute on the property names an editor type, which is created through
        /// its parameterless constructor. If that creation throws, the type-based default is used.
        /// If reading the attributes throws, a StandardEditor is returned.
        /// </summary>
        PropertyEditor GetPropertyEditor(PropertyDescriptor prop)
        {
            try
            {
                PropertyEditorAttribute editAttr = prop.Attributes[typeof(PropertyEditorAttribute)] as PropertyEditorAttribute;
                if (editAttr != null)
                {
                    try
                    {
                        return Activator.CreateInstance(editAttr.Editor) as PropertyEditor;
                    }
                    catch
                    {
                        return GetDefaultEditor(prop.PropertyType);
                    }
                }
            }
            catch
            {
                return new StandardEditor();
            }
            return GetDefaultEditor(prop.PropertyType);
        }
        PropertyEditor GetDefaultEditor(Type valueType)
        {
            // Only an exact bool gets BooleanPropertyEditor. A bool? property gets StandardEditor,
            // because typeof(bool?) is not typeof(bool).
            if (valueType == typeof(bool)) return new BooleanPropertyEditor();
            else return new StandardEditor();
        }
        
        /// <summary>
        /// Makes a centred title from the Name of a DragAndDropViewAttribute on the selected
        /// object's type or its base types. Returns null when there is no such attribute or the
        /// lookup fails, and callers then add no title.
        /// </summary>
        TextBlock GetSelectedObjectName()
        {
            TextBlock block = new TextBlock();
            try
            {
                Type t = SelectedObject.GetType();
                var viewAttr = t.GetCustomAttributes(typeof(DragAndDropViewAttribute), true).FirstOrDefault() as DragAndDropViewAttribute;
                if (viewAttr != null)
                {
                    block.Foreground = Foreground;
                    block.Background = Brushes.Transparent;
                    block.Margin = new Thickness(3, 3, 3, 3);
                    block.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    block.Text = viewAttr.Name;
                    return block;
                }
            }
            catch
            {
                return null;
            }
            return null;
        }
    }   
}
