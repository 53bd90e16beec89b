/*
 * Property-grid stepper for a format string held in EditedValue, which it edits as a number of
 * decimal places. Each click converts the string to a place count with ZerosFormatConverter and
 * adds or removes one. It then converts the count back to "0." followed by that many zeros.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DragAndDrop
{
    public partial class ZerosFormatEditor : PropertyEditor
    {
        ZerosFormatConverter conv = new ZerosFormatConverter();
        public ZerosFormatEditor()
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
            // Convert always returns a boxed uint, so this cast cannot fail, and a non-string
            // value counts as 0.
            uint num = (uint)conv.Convert(EditedValue, null, null, null);
            // A down step from zero stays at zero. Otherwise "0.00" stepped up gives 2 + 1 = 3 and
            // becomes "0.000".
            if (num <= 0 && val < 0)
                num = 0;
            else
                num = (uint)(num + val);
            EditedValue = conv.ConvertBack(num.ToString(), null, null, null);
        }
    }

    public class ZerosFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                return CountZeros(value as string);
            }
            
            return (uint)0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            uint val = 0;
            // The count arrives as text, and anything that does not parse as a uint, null
            // included, falls back to "0.".
            if (uint.TryParse(value as string, out val))
            {
                return ConvertToStringFormat(val);
            }
            return "0.";
        }

        private uint CountZeros(string text)
        {
            // Every character past the first two is counted, whatever it is.
            if (text.Count() > 2)
            {
                string textTrim = text.Substring(2);
                char[] charArray = textTrim.ToCharArray();
                return (uint)charArray.Count();
            }
            return 0;
        }

        private string ConvertToStringFormat(uint zerosNo)
        {
            string result = "0.";
            for (int i = 0; i < zerosNo; ++i)
            {
                result += 0;
            }
            return result;
        }
    }
}
