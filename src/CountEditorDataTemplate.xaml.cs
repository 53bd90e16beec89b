/*
 * Code-behind for the inline integer stepper. A textbox shows the edited property's value, and
 * typing a valid integer writes it straight back. The up/down buttons only change the textbox
 * text; the TextChanged that follows does the write to the property.
 */
using System.Windows;
using System.Windows.Controls;

namespace DragAndDrop
{
    /// <summary>
    /// Interaction logic for CountEditorDataTemplate.xaml
    /// </summary>
    public partial class CountEditorResource : ResourceDictionary
    {
        public CountEditorResource()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Fills the textbox once from the PropertyValue it is bound to, so the template must set
        /// that PropertyValue as the DataContext.
        /// </summary>
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox obj = sender as TextBox;
            if (obj != null)
            {
                System.Activities.Presentation.PropertyEditing.PropertyValue v = obj.DataContext as System.Activities.Presentation.PropertyEditing.PropertyValue;
                obj.Text = v.Value.ToString();
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox obj = sender as TextBox;
            if (obj != null)
            {
                // Text that fails a validation rule or is not an int is skipped, so the property
                // keeps its last good value.
                if (!Validation.GetHasError(obj))
                {
                    System.Activities.Presentation.PropertyEditing.PropertyValue v = obj.DataContext as System.Activities.Presentation.PropertyEditing.PropertyValue;
                    int val;
                    if (int.TryParse(obj.Text, out val))
                    {
                        v.Value = val;
                    }
                }
            }
        }

        private void ButtonDown_Click(object sender, RoutedEventArgs e)
        {
            Button obj = sender as Button;
            if (obj != null)
            {
                // The template sets each button's DataContext to its textbox, which is how a click
                // finds the text to change.
                TextBox textB = obj.DataContext as TextBox;
                if (textB != null)
                {
                    ChangeValue(textB, -1);
                }
            }
        }

        private void ButtonUp_Click(object sender, RoutedEventArgs e)
        {
            Button obj = sender as Button;
            if (obj != null)
            {
                TextBox textB = obj.DataContext as TextBox;
                if (textB != null)
                {
                    ChangeValue(textB, 1);
                }
            }
        }

        private void ChangeValue(TextBox textB, int val)
        {
            int number;
            if (int.TryParse(textB.Text, out number))
            {
                // Zero is not stepped below, but other values move freely, so a typed -3 stepped
                // down becomes -4.
                if (number == 0 && val == -1)
                    return;
                number += val;
                textB.Text = number.ToString();
            }
        }
    }
}
