/*
 * Base for the property-grid editors, which exposes one bindable EditedValue that each derived
 * editor reads and rewrites.
 */
using System.Windows;
using System.Windows.Controls;

namespace DragAndDrop
{
    /// <summary>
    /// Represents the base class of all property editors.
    /// </summary>
    public class PropertyEditor : UserControl
    {
        /// <summary>
        /// Specifies the edited value.
        /// </summary>
        public static readonly DependencyProperty EditedValueProperty = DependencyProperty.Register(
            "EditedValue", typeof(object), typeof(PropertyEditor));

        /// <summary>
        /// Gets or sets the edited value.
        /// </summary>
        public object EditedValue
        {
            // Backed by the dependency property, so bindings on EditedValue see every change a
            // derived editor makes.
            get { return GetValue(EditedValueProperty); }
            set { SetValue(EditedValueProperty, value); }
        }
    }
}
