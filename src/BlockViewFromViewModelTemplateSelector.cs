/*
 * Picks a template for items that are Type objects by reading their DragAndDropBlockRepresentation
 * attribute and fetching the application resource it names.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace DragAndDrop
{
    public class BlockViewFromViewModelTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            Type itemType = item as Type;
            // Null when the item is not a Type or carries no such attribute.
            if (itemType != null)
            {
                object[] attribs;
                try
                {
                    attribs = itemType.GetCustomAttributes(typeof(DragAndDropBlockRepresentation), true);
                }
                catch { return null; }
                var attr = attribs.FirstOrDefault() as DragAndDropBlockRepresentation;
                if (attr != null)
                {
                    return FindResource(attr.ResourceName);
                }
                else return null;
            } 
                else return null;
            
        }

        private DataTemplate FindResource(string name)
        {
            // Application.FindResource throws when the key is missing. A resource that is not a
            // DataTemplate becomes null through the cast.
            return Application.Current.FindResource(name) as DataTemplate;
        }
    }
}
