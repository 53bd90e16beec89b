/*
 * Draws a round gauge whose scale runs from -150 to +150 degrees, with 0 pointing straight up,
 * mapped linearly onto DisplayValueMin to DisplayValueMax. Setting DisplayedValue recomputes
 * PointerAngle through CalculateRotation; changing the range or the format rebuilds the scale and
 * recomputes the angle; changing the line counts only rebuilds the scale. SetScaleLines removes
 * the previously drawn ticks and labels from displayCanvas and regenerates them with
 * GetNewScaleLine and GetNewMarker. Each label shows the value that CalculateValue gives for its
 * tick angle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.ComponentModel;
using TalbeNia.MeasureConverter;

namespace DragAndDrop
{
	/// <summary>
    /// Arc shaped gauge with a rotating pointer, scale lines and value marks.
    /// Layout is located in an attached XAML.
    /// </summary>
    public partial class ArcGauge : UserControl
    {
		#region vars
		//Dependency Properties for the User Control.
		public static readonly DependencyProperty PointerAngleProperty =
            DependencyProperty.Register("PointerAngle", typeof(float),
          typeof(ArcGauge), new FrameworkPropertyMetadata((float)0));

		/// <summary>
		/// Ticks and labels currently on displayCanvas, kept so SetScaleLines can remove them
		/// before drawing new ones.
		/// </summary>
		private List<Line> lineList;
		private List<TextBlock> marksList;

        /// <summary>
        /// Starts as NaN; each change moves the pointer through OnDisplayValueChange.
        /// </summary>
        public static readonly DependencyProperty DisplayedValueProperty =
            DependencyProperty.Register("DisplayedValue", typeof(float),
            typeof(ArcGauge), new FrameworkPropertyMetadata(float.NaN,OnDisplayValueChange));

        public static readonly DependencyProperty UnitStringProperty =
            DependencyProperty.Register("UnitString", typeof(string),
            typeof(ArcGauge), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty DisplayedNameProperty =
            DependencyProperty.Register("DisplayedName", typeof(string),
            typeof(ArcGauge), new FrameworkPropertyMetadata("Nazwa Parametru"));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string),
            typeof(ArcGauge), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty DisplayBackgroundProperty =
            DependencyProperty.Register("DisplayBackground", typeof(Brush),
    typeof(ArcGauge), new FrameworkPropertyMetadata(Brushes.Transparent));

		/// <summary>
		/// Min and max both start as NaN, and every comparison with NaN is false, so
		/// CalculateRotation returns 0 until a valid range is set.
		/// </summary>
		public static readonly DependencyProperty DisplayValueMinProperty =
            DependencyProperty.Register("DisplayValueMin", typeof(float),
            typeof(ArcGauge), new FrameworkPropertyMetadata(float.NaN, OnMinMaxChanged));

		public static readonly DependencyProperty DisplayValueMaxProperty =
            DependencyProperty.Register("DisplayValueMax", typeof(float),
            typeof(ArcGauge), new FrameworkPropertyMetadata(float.NaN, OnMinMaxChanged));
		
        /// <summary>
        /// Shares the min/max callback, so a new format rebuilds all labels.
        /// </summary>
        public static readonly DependencyProperty DisplayFormatStringProperty =
	        DependencyProperty.Register("DisplayFormatString", typeof(string),
	        typeof(ArcGauge), new FrameworkPropertyMetadata("", OnMinMaxChanged));

		/// <summary>
		/// Count of major ticks including both ends; values below 2 leave the drawn scale
		/// unchanged.
		/// </summary>
		public static readonly DependencyProperty NumberOfScaleLinesProperty =
            DependencyProperty.Register("NumberOfScaleLines", typeof(uint),
            typeof(ArcGauge), new FrameworkPropertyMetadata((uint)7, OnNumberOfScaleLinesChanged));

		/// <summary>
		/// Count of minor ticks placed between neighbouring major ticks.
		/// </summary>
		public static readonly DependencyProperty NumberOfMinorScaleLinesProperty =
           DependencyProperty.Register("NumberMinorOfScaleLines", typeof(uint),
           typeof(ArcGauge), new FrameworkPropertyMetadata((uint)0, OnNumberOfMinorScaleLinesChanged));

		public static readonly DependencyProperty FontColorProperty =
		   DependencyProperty.Register("FontColor", typeof(Brush),
		   typeof(ArcGauge), new PropertyMetadata(Brushes.Black));

		#endregion
		#region Attributes
		//Defines the Rotation Angle of the Gague Pointer.
		public float PointerAngle
        {
            set { SetValue(PointerAngleProperty, value); }
            get { return (float)GetValue(PointerAngleProperty); }
        }

		//Defines the displayed Value on the Gauge.
        public float DisplayedValue{
            set { SetValue(DisplayedValueProperty, value); }
            get { return (float)GetValue(DisplayedValueProperty); }
        }
		
		//Defines the displayed unit on the Gauge.
        public string UnitString
        {
            set { SetValue(UnitStringProperty, value); }
            get { return (string)GetValue(UnitStringProperty); }
        }
		
		//Defines the displayed label on the Gauge.
        public string DisplayedName{
            set { SetValue(DisplayedNameProperty, value); }
            get { return (string)GetValue(DisplayedNameProperty); }
        }
		
		//Defines the Description String on the Gauge.
		public string Description{
            set { SetValue(DescriptionProperty, value); }
            get { return (string)GetValue(DescriptionProperty); }
        }
		
		//Defines the displayed Background on the Gauge.
        public Brush DisplayBackground
        {
            set { SetValue(DisplayBackgroundProperty, value); }
            get { return (Brush)GetValue(DisplayBackgroundProperty); }
        }
		
		//Defines the Displayed minimum Value on the Gauge.
		public float DisplayValueMin
        {
            set { SetValue(DisplayValueMinProperty, value); }
            get { return (float)GetValue(DisplayValueMinProperty); }
        }
		
		//Defines the Displayed maximum Value on the Gauge.
        public float DisplayValueMax
        {
            set { SetValue(DisplayValueMaxProperty, value); }
            get { return (float)GetValue(DisplayValueMaxProperty); }
        }
		
		
		//Defines the Format of the Miniscales Marks for text on the Gauge.
        public string DisplayFormatString
        {
            set { SetValue(DisplayFormatStringProperty, value); }
            get { return (string)GetValue(DisplayFormatStringProperty); }
        }
		
		//Defines the number of Big lines/Marks on the Gauge.
        public uint NumberOfScaleLines
        {
            set { SetValue(NumberOfScaleLinesProperty, value); }
            get { return (uint)GetValue(NumberOfScaleLinesProperty); }
        }
		
		//Defines the number of Little Lines between the big marks
		public uint NumberMinorOfScaleLines
        {
            set { SetValue(NumberOfMinorScaleLinesProperty, value); }
            get { return (uint)GetValue(NumberOfMinorScaleLinesProperty); }
        }
		
		//Defines the Font Color for the Gauge Values
		public Brush FontColor
		{
			set { SetValue(FontColorProperty, value); } 
			get { return (Brush)GetValue(FontColorProperty); } 
		}
        #endregion

		#region Constructor
		//Initializer Class
        public ArcGauge()
        {
            // InitializeComponent creates displayCanvas, and both lists must exist before
            // SetScaleLines uses them, hence this order; the scale is first drawn with the
            // defaults of 7 major and 0 minor lines.
            InitializeComponent();
            lineList = new List<Line>();
            marksList = new List<TextBlock>();
            SetScaleLines(NumberOfScaleLines, NumberMinorOfScaleLines);

        }

		//Callback events
		private static void OnDisplayValueChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{

			ArcGauge control = d as ArcGauge;
			if (control != null)
			{
				// CalculateRotation clamps the value into the range; the stored DisplayedValue
				// itself keeps whatever was set.
				control.PointerAngle = control.CalculateRotation((float)e.NewValue);
			}
		}

		private static void OnMinMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ArcGauge control = d as ArcGauge;
			if (control != null)
			{
				control.SetScaleLines(control.NumberOfScaleLines, control.NumberMinorOfScaleLines);
				// The pointer is recalculated because the same value maps to a different angle in
				// the new range.
				control.PointerAngle = control.CalculateRotation(control.DisplayedValue);
			}
		}

		//calculation method for the pointer angle.
		private float CalculateRotation(float value)
		{
			// The else branch covers max below min, equal bounds and NaN bounds; the pointer then
			// sits at 0, straight up.
			if (DisplayValueMax > DisplayValueMin)
			{
				if (value > DisplayValueMax) value = DisplayValueMax;
				if (value < DisplayValueMin) value = DisplayValueMin;

				// Maps linearly onto -150..150, so min gives -150, max gives 150 and the midpoint
				// gives 0; with range 0..100, a value of 75 gives 150 * (150 - 100) / 100 = 75
				// degrees.
				return 150f * (2 * value - DisplayValueMax - DisplayValueMin) / (DisplayValueMax - DisplayValueMin);
			}
			else return 0;
		}


		private float CalculateValue(float angle)
		{
			// Inverse of CalculateRotation: angle -150 gives min and 150 gives max; with range
			// 0..100, angle 75 gives 100 * 225 / 300 = 75.
			return (DisplayValueMax * (angle + 150) + DisplayValueMin * (150 - angle)) / 300;
		}

		//Method to respond on Changes in the number of scaleLines from the Outside.
		private static void OnNumberOfScaleLinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ArcGauge control = d as ArcGauge;
			if (control != null)
			{
				// Only the scale is rebuilt here; the pointer angle does not depend on the line
				// count.
				control.SetScaleLines((uint)e.NewValue, control.NumberMinorOfScaleLines);
			}
		}

		//Method to respond on Changes in the number of the intermediate Scalelines from the Outside.
		private static void OnNumberOfMinorScaleLinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ArcGauge control = d as ArcGauge;
			if (control != null)
			{
				control.SetScaleLines(control.NumberOfScaleLines, (uint)e.NewValue);
			}
		}

		//Method to calculate and resize the scaling lines at the Arc
		private void SetScaleLines(uint numberOfLines, uint numberOfMinors)
		{
			// Fewer than two lines cannot hold both end ticks, so the current scale is left as
			// drawn.
			if (numberOfLines < 2) return;
			foreach (Line l in lineList)
			{
				displayCanvas.Children.Remove(l);
			}
			foreach (TextBlock l in marksList)
			{
				displayCanvas.Children.Remove(l);
			}
			lineList.Clear();
			marksList.Clear();

			// End ticks and labels at -150 and 150 are added first; the loop below fills in the
			// rest.
			Line first = GetNewScaleLine(-150, 5);
			Line last = GetNewScaleLine(150, 5);
			TextBlock firstLabel = GetNewMarker(-150);
			TextBlock lastLabel = GetNewMarker(150);

			lineList.Add(first);
			lineList.Add(last);
			marksList.Add(firstLabel);
			marksList.Add(lastLabel);

			displayCanvas.Children.Add(first);
			displayCanvas.Children.Add(last);

			displayCanvas.Children.Add(firstLabel);
			displayCanvas.Children.Add(lastLabel);


			// lines ends as numberOfLines - 1, the number of gaps between major ticks; the default
			// of 7 gives 6 gaps of 50 degrees, so the loop draws major ticks at -150, -100, ...,
			// 100 and last supplies 150.
			uint lines = numberOfLines + 1;
			uint minors = numberOfMinors + 1;
			lines -= 2;

			float angleStep = 300f / lines;
			// Each gap is split into numberOfMinors + 1 equal parts; with 50-degree gaps and 4
			// minors, minor ticks are 10 degrees apart.
			float angleMinorStep = angleStep / minors;

			float currentAngle = -150;
			float currentAngleMinor = -150;

			while (lines != 0)
			{
				// This major tick is created at the current angle before the angle advances, but
				// it is added to the canvas after the minor ticks of its gap.
				Line newBigLine = GetNewScaleLine(currentAngle, 5);
				TextBlock numberLabel = GetNewMarker(currentAngle);

				while (minors != 0)
				{
					minors--;
					currentAngleMinor += angleMinorStep;
					// Minor ticks are 3 units long against 5 for major ones.
					Line newLine = GetNewScaleLine(currentAngleMinor, 3);

					displayCanvas.Children.Add(newLine);
					lineList.Add(newLine);
				}

				lines--;
				currentAngle += angleStep;
				// Reset so the next gap starts its minor ticks from its own major tick.
				minors = numberOfMinors;
				currentAngleMinor = currentAngle;


				displayCanvas.Children.Add(newBigLine);
				displayCanvas.Children.Add(numberLabel);

				lineList.Add(newBigLine);
				marksList.Add(numberLabel);
			}
		}

		private TextBlock GetNewMarker(float angle)
		{
            DisplayValueWithFormat converter = new DisplayValueWithFormat(); 
			if (float.IsNaN(angle))
				return null;

			// Text that does not fit the fixed 18-wide box is cut with an ellipsis.
			TextBlock tb = new TextBlock() { 
				Height = 10, 
				Width = 18, 
				FontSize = 6,
				TextTrimming = TextTrimming.CharacterEllipsis, 
				TextAlignment = TextAlignment.Center 
			};

			// Bound to this control's FontColor, so label colour follows later changes.
			Binding bind = new Binding("FontColor");
			bind.Source = this;
			tb.SetBinding(TextBlock.ForegroundProperty, bind);

			// The label shows the scale value at this angle, formatted by DisplayValueWithFormat
			// with DisplayFormatString; the value uses the current min and max, so labels are
			// refreshed only when the scale is rebuilt.
			List<object> values = new List<object>() { CalculateValue(angle), DisplayFormatString };
			tb.Text = converter.Convert(values.ToArray(), null, null, null) as string;

			// Centres the box on a circle of radius 60 around 75,75; angle 0 puts its centre at
			// 75,15 and angle 90 at 135,75.
			float posX = ((float)(60 * Math.Sin(angle * Math.PI / 180))) + 75 - (float)tb.Width/2;
			float posY = ((float)(-60 * Math.Cos(angle * Math.PI / 180))) + 75 - (float)tb.Height/2;
			Canvas.SetTop(tb, posY);
			Canvas.SetLeft(tb, posX);

			return tb;
		}

		//Method to generate a new line at the gauges Arc
		private Line GetNewScaleLine(float angleValue, float lineLength)
		{
			if (float.IsNaN(angleValue))
			{
				return null;
			}
			// A 12 by 75 box holding a short vertical stroke, lineLength long, at its top and at x
			// 6, its horizontal middle.
			Line newLine = new Line()
			{
				Height = 75,
				Width = 12,
				X1 = 6,
				X2 = 6,
				Y1 = 0,
				Y2 = lineLength
			};
			// The stroke follows the control's Foreground, while labels use FontColor.
			Binding bind = new Binding("Foreground");
			bind.Source = this;
			newLine.SetBinding(Line.StrokeProperty, bind);
			Canvas.SetTop(newLine, 0);
			Canvas.SetLeft(newLine, 69.295);
			// Rotating about the bottom middle of the 75-high box, whose top is at 0, turns the
			// tick around the point at height 75, so the stroke swings like the tip of a clock
			// hand.
			newLine.RenderTransformOrigin = new Point(0.5d, 1d);
			TransformGroup group = new TransformGroup();

			// RotateTransform angles turn clockwise in degrees, so -150 lands lower left and 150
			// lower right, matching the label placement.
			RotateTransform barAngle = new RotateTransform(angleValue);
			group.Children.Add(barAngle);
			newLine.RenderTransform = group;

			return newLine;
		}

		#endregion
	}
}
