/*
 * Hosts the designer as a program using the library does: it hands DragAndDropControl a palette
 * of view-model types, a template selector and a collection of placed models, and puts the style
 * that the view model's DragAndDropView attribute names and the delete thumb's template into the
 * application's resources. WPF runs on Windows only.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Linq;

namespace DragAndDrop.Example
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application app = new Application();
            app.Resources.Add("GaugeStyle", CreateGaugeStyle());
            app.Resources.Add("CancelAdornerControlTemplate", CreateCancelTemplate());

            DragAndDropControl designer = new DragAndDropControl
            {
                ToolboxItemSource = new[] { typeof(GaugeViewModel) },
                ToolboxItemsTemplateSelector = new ViewFormViewModelDataTemplateSelector(),
                ItemsSource = new ObservableCollection<DragAndDropBasicControlViewModel>
                {
                    new GaugeViewModel { X = 40, Y = 40 }
                }
            };

            app.Run(new Window { Title = "DragAndDrop example", Width = 1000, Height = 700, Content = designer });
        }

        /// <summary>
        /// Binds the gauge to its model, so what the property grid edits shows on the gauge; the
        /// panel reads Width and Height when a gauge is dropped in.
        /// </summary>
        private static Style CreateGaugeStyle()
        {
            Style style = new Style(typeof(ArcGauge));
            style.Setters.Add(new Setter(FrameworkElement.WidthProperty, new Binding("Width")));
            style.Setters.Add(new Setter(FrameworkElement.HeightProperty, new Binding("Height")));
            style.Setters.Add(new Setter(ArcGauge.DisplayValueMinProperty, 0f));
            style.Setters.Add(new Setter(ArcGauge.DisplayValueMaxProperty, 100f));
            style.Setters.Add(new Setter(ArcGauge.DisplayedValueProperty, new Binding("Value")));
            style.Setters.Add(new Setter(ArcGauge.DisplayedNameProperty, new Binding("Name")));
            style.Setters.Add(new Setter(ArcGauge.DisplayBackgroundProperty, new Binding("Background")));
            style.Setters.Add(new Setter(ArcGauge.NumberOfScaleLinesProperty, new Binding("ScaleLines")));
            style.Setters.Add(new Setter(ArcGauge.DisplayFormatStringProperty, new Binding("Format")));
            return style;
        }

        /// <summary>
        /// The delete thumb that ResizingAdorner puts on a selected control: an "X" on the thumb's
        /// background.
        /// </summary>
        private static ControlTemplate CreateCancelTemplate()
        {
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(TextBlock.TextProperty, "X");
            text.SetValue(TextBlock.ForegroundProperty, new TemplateBindingExtension(Control.ForegroundProperty));
            text.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            text.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
            border.AppendChild(text);
            return new ControlTemplate(typeof(Thumb)) { VisualTree = border };
        }
    }

    /// <summary>
    /// The model of one gauge on the designer. Only UserEditable properties show in the property
    /// grid, and only they are seen by bindings, which ask the model's type descriptor.
    /// </summary>
    [DragAndDropView(typeof(ArcGauge), "Gauge", "GaugeStyle")]
    [Category("Gauges")]
    public class GaugeViewModel : DragAndDropBasicControlViewModel
    {
        private double _width = 150;
        private double _height = 150;
        private float _value = 40;
        private string _name = "Gauge";
        private Brush _background = Brushes.LightGray;
        private uint _scaleLines = 7;
        private string _format = "0.0";

        public GaugeViewModel()
        {
        }

        /// <summary>
        /// The base copies position, size and PropChange; this copies the gauge's own values.
        /// </summary>
        public GaugeViewModel(GaugeViewModel source)
            : base(source)
        {
            Value = source.Value;
            Name = source.Name;
            Background = source.Background;
            ScaleLines = source.ScaleLines;
            Format = source.Format;
        }

        [UserEditable]
        public override double Width
        {
            get { return _width; }
            set { Set(ref _width, value); }
        }

        [UserEditable]
        public override double Height
        {
            get { return _height; }
            set { Set(ref _height, value); }
        }

        [UserEditable]
        public float Value
        {
            get { return _value; }
            set { Set(ref _value, value); }
        }

        [UserEditable]
        public string Name
        {
            get { return _name; }
            set { Set(ref _name, value); }
        }

        [UserEditable]
        [PropertyEditor(typeof(ColorPropertyEditor))]
        public Brush Background
        {
            get { return _background; }
            set { Set(ref _background, value); }
        }

        [UserEditable]
        [PropertyEditor(typeof(CountPropertyEditor))]
        public uint ScaleLines
        {
            get { return _scaleLines; }
            set { Set(ref _scaleLines, value); }
        }

        [UserEditable]
        [PropertyEditor(typeof(ZerosFormatEditor))]
        public string Format
        {
            get { return _format; }
            set { Set(ref _format, value); }
        }

        public override bool InitializeFormXElement(XElement element)
        {
            X = (double)element.Attribute("X");
            Y = (double)element.Attribute("Y");
            return true;
        }

        public override DragAndDropBasicControlViewModel CopyModel(DragAndDropBasicControlViewModel model)
        {
            return new GaugeViewModel((GaugeViewModel)model);
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string property = null)
        {
            field = value;
            OnPropertyChanged(property);
        }
    }
}
