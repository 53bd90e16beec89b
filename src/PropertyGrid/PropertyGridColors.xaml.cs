/*
 * Loads the shared color resources that style the property grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DragAndDrop.PropertyGrid
{
    public partial class PropertyGridColors : ResourceDictionary
    {
        public PropertyGridColors()
        {
            this.InitializeComponent();
        }
    }
}
