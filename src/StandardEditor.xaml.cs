/*
 * General-purpose property-grid editor, laid out entirely in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace DragAndDrop
{
    public partial class StandardEditor : PropertyEditor
    {   
        public StandardEditor()
        {
            InitializeComponent();
           
        }
    }
}
