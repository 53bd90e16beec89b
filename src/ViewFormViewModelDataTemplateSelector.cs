/*
 * Picks a template for items that are Type objects. The type's DragAndDropViewAttribute, searched
 * through base classes, names the view, and TemplateCreator builds a template that pairs the type
 * with it.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace DragAndDrop
{
    public class ViewFormViewModelDataTemplateSelector : DataTemplateSelector
    {

        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            Type itemType = item as Type;
            // Instances are not Types, so they get null, as do types without the attribute. A
            // fresh template is built on every call.
            if (itemType != null)
            {
                object[] attribs;
                try
                {
                    attribs = itemType.GetCustomAttributes(typeof(DragAndDropViewAttribute), true);
                } 
                    catch { return null; }
                var attr = attribs.FirstOrDefault() as DragAndDropViewAttribute;
                if (attr != null)
                {
                    return TemplateCreator.CreateTemplate(itemType, attr.View);
                }
                else return null;
            } 
                else return null;
        }
    }
    
}
