/*
 * Inline editor for a format-string property that shows the string as a count of decimal places.
 * On load, the string's length past its first two characters becomes the number in the textbox.
 * Typing a non-negative integer rebuilds the string as "0." plus that many zeros. The up/down
 * buttons only change the textbox text, and the TextChanged that follows does the write.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DragAndDrop
{
    public class NoZerosEditor : System.Activities.Presentation.PropertyEditing.PropertyValueEditor
    {
        private NoZerosEditorResource res = new NoZerosEditorResource();

        public NoZerosEditor()
        {
            InlineEditorTemplate = res["NoZerosInLineEditor"] as DataTemplate;
        }
    }

    /// <summary>
    /// Interaction logic for NoZerosEditorDataTemplate.xaml
    /// </summary>
    public partial class NoZerosEditorResource : ResourceDictionary
    {
        public NoZerosEditorResource()
        {
            this.InitializeComponent();
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox obj = sender as TextBox;
            if (obj != null)
            {
                System.Activities.Presentation.PropertyEditing.PropertyValue v = obj.DataContext as System.Activities.Presentation.PropertyEditing.PropertyValue;
                // Non-string values leave the textbox as the template made it.
                if (v.Value is string)
                {
                    obj.Text = CountZeros(v.Value as string).ToString();
                }
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox obj = sender as TextBox;
            if (obj != null)
            {
                System.Activities.Presentation.PropertyEditing.PropertyValue v = obj.DataContext as System.Activities.Presentation.PropertyEditing.PropertyValue;
                uint val;
                // Negative or non-numeric text is ignored, so the property keeps its previous
                // format.
                if (uint.TryParse(obj.Text, out val))
                {
                    ConvertToStringFormat(v, val);
                }
            }
        }

        private void ButtonDown_Click(object sender, RoutedEventArgs e)
        {
            Button obj = sender as Button;
            if (obj != null)
            {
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
            uint number;
            if (uint.TryParse(textB.Text, out number))
            {
                // The step arrives as -1, and the cast turns it into uint.MaxValue, so adding it
                // wraps round to one less: 3 becomes 2. At 0 that wrap would give uint.MaxValue,
                // hence the early return.
                if (number == 0 && val == -1)
                    return;
                number += (uint)val;
                textB.Text = number.ToString();
            }
        }

        private void ConvertToStringFormat(System.Activities.Presentation.PropertyEditing.PropertyValue prop, uint zerosNo)
        {
            // Only a property already holding a string is rewritten. Each pass appends the digit
            // 0, so 3 gives "0.000" and 0 gives "0.".
            if (prop.Value is string)
            {
                string result = "0.";
                for (int i = 0; i < zerosNo; ++i)
                {
                    result += 0;
                }
                prop.Value = result;
            }
        }

        private int CountZeros(string text)
        {
            // Counts every character after the first two without checking them, so "0.00" gives 2,
            // and a string of two characters or fewer gives 0.
            if (text.Count() > 2)
            {
                string textTrim = text.Substring(2);
                char[] charArray = textTrim.ToCharArray();
                return charArray.Count();
            }
            return 0;
        }
    }
}
