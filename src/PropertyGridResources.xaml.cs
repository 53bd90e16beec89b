/*
 * Code-behind for a XAML resource dictionary; constructing it loads the styles the property grid
 * fetches by key.
 */
using System.Windows;
using System.Windows.Controls;

namespace DragAndDrop
{
    /// <summary>
    /// Interaction logic for PropertyGridResources.xaml
    /// </summary>
    public partial class PropertyGridResources : ResourceDictionary
    {
        public PropertyGridResources()
        {
            InitializeComponent();
        }       
    }
}
