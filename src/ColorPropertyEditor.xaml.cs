/*
 * Color picker for the property grid. It lists every named WPF brush and, once its combo box
 * loads, preselects the entry that matches EditedValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DragAndDrop
{
    public partial class ColorPropertyEditor : PropertyEditor
    {
        public ColorPropertyEditor()
        {
            InitializeComponent();
            // Each public property of Brushes is named after a color, so BrushConverter turns each
            // name into a new brush.
            Type colors = Type.GetType("System.Windows.Media.Brushes, PresentationCore, Version=3.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            List<Brush> brsh = new List<Brush>();
            foreach (System.Reflection.PropertyInfo item in colors.GetProperties())
            {
                Brush b = (Brush)new BrushConverter().ConvertFromString(item.Name);
                brsh.Add(b);
            }
            bCombo.ItemsSource = brsh;
        }

        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                if (EditedValue is Brush)
                {
                    Brush selectedBrush = EditedValue as Brush;
                    // Matches on ToString, so colors are compared rather than brush instances.
                    // With no match the selection is null, and where two names share a color the
                    // first match wins.
                    comboBox.SelectedItem = (comboBox.ItemsSource as List<Brush>).Where(x => x.ToString() == selectedBrush.ToString()).FirstOrDefault();
                }
            }
        }
    }
}
