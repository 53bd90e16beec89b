/*
 * Font-size picker for the property grid, whose combo box is filled with fixed sizes when it
 * loads.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DragAndDrop
{
    public partial class FontSizePropertyEditor : PropertyEditor
    {
        public FontSizePropertyEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a new list on each load, with seventeen sizes from 6 to 40.
        /// </summary>
        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                ObservableCollection<uint> sizes = new ObservableCollection<uint>()
                {
                    6,8,12,14,16,18,20,22,24,26,28,30,32,34,36,38,40
                };
                comboBox.ItemsSource = sizes;
            }
        }
    }
}
