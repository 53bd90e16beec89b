/*
 * Property-grid stepper that adds or subtracts one from EditedValue in place, keeping its numeric
 * type.
 */
using System.Windows;
using System.Windows.Controls;

namespace DragAndDrop
{
    public partial class CountPropertyEditor : PropertyEditor
    {
        public CountPropertyEditor()
        {
            InitializeComponent();
        }

        private void ButtonDown_Click(object sender, RoutedEventArgs e)
        {
            Button obj = sender as Button;
            if (obj != null)
            {
                ChangeValue(-1);
            }
        }

        private void ButtonUp_Click(object sender, RoutedEventArgs e)
        {
            Button obj = sender as Button;
            if (obj != null)
            {
                ChangeValue(1);
            }
        }

        private void ChangeValue(int val)
        {
            // An int moves without bound either way, a uint stops at 0, and any other type is left
            // unchanged.
            if (EditedValue is int)
            {
                EditedValue = (int)EditedValue + val;
            }
            else if (EditedValue is uint)
            {
                uint temp = (uint)EditedValue;
                if (temp == 0 && val < 0)
                    return;
                // The uint-plus-int sum is computed as a long. The zero check has already ruled
                // out going negative, so 5 stepped down gives 4.
                EditedValue = (uint)((uint)EditedValue + val);
            }
        }
    }
}
