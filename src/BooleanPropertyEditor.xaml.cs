/*
 * Property-grid editor for yes/no values, laid out entirely in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace DragAndDrop
{
    public partial class BooleanPropertyEditor : PropertyEditor
    {
        public BooleanPropertyEditor()
        {
            InitializeComponent();
        }
    }
}
