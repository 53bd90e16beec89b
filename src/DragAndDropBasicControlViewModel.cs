/*
 * Base for designer control view models. It stores position, writes it to a "Control" XML element,
 * and exposes the model to property grids and WPF validation, while derived classes supply size,
 * XML loading and copying. Property grids get their list from GetProperties, which keeps only
 * properties marked UserEditable. Validation uses the IDataErrorInfo indexer, which reads the
 * named property by reflection and checks it with DataAnnotations. ChangePlacement raises
 * PlacmentChanged, but setting X or Y directly raises nothing.
 */
using System.Collections.Generic;

namespace DragAndDrop
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Base ViewModel class. Each ViewModel in this project is based on this class. This class
    /// handles all notifications that view can have outside data in model class. Function for this class
    /// is derived also from ICustom and IData interface
    /// </summary>
    public abstract class DragAndDropBasicControlViewModel : INotifyPropertyChanged, ICustomTypeDescriptor, IDataErrorInfo
    {
        #region fields
        /// <summary>
        /// Position backing fields; ChangePlacement writes them directly, bypassing the X and Y
        /// setters.
        /// </summary>
        private double _x;
        private double _y;
        private PlacementChangedEventHandler _placementChangedEvent;
        private PropertyChangedEventHandler _propertyChanged;

        bool propChange = false;
        #endregion
        #region properties
        public abstract double Width { get; set; }

        public abstract double Height { get; set; }

        /// <summary>
        /// Stores the value without raising PropertyChanged or PlacmentChanged; ChangePlacement is
        /// the path that notifies listeners.
        /// </summary>
        public double X
        {
            get { return _x; }
            set
            {
                if (_x != value)
                {
                    _x = value;
                }
            }
        }

        public double Y
        {
            get { return _y; }
            set
            {
                if (_y != value)
                {
                    _y = value;
                }
            }
        }

        public virtual bool PropChange
        {
            get { return propChange; }
            set { propChange = value; }
        }
        
        #endregion
        #region events

        /// <summary>
        /// Event when model change it's placement on view
        /// </summary>
        public event PlacementChangedEventHandler PlacmentChanged
        {
            add { _placementChangedEvent += value; }
            remove { _placementChangedEvent -= value; }
        }


        #endregion
        #region methods

        /// <summary>
        /// Abstract method for initialization of view model from XML
        /// </summary>
        /// <param name="element">Element of XML with view</param>
        /// <returns>If initialization was right</returns>
        public abstract bool InitializeFormXElement(XElement element);

        /// <summary>
        /// Abstract method for setting view using model instance
        /// </summary>
        /// <param name="model">Model</param>
        /// <returns>New model</returns>
        public abstract DragAndDropBasicControlViewModel CopyModel(DragAndDropBasicControlViewModel model);

        /// <summary>
        /// Base class constructor
        /// </summary>
        public DragAndDropBasicControlViewModel()
        {
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="source">Model</param>
        public DragAndDropBasicControlViewModel(DragAndDropBasicControlViewModel source)
        {
            // Width and Height go through the derived class's abstract setters, which run here
            // before the derived constructor body has executed.
            X = source.X;
            Y = source.Y;
            Width = source.Width;
            Height = source.Height;
            PropChange = source.PropChange;
        }

        /// <summary>
        /// Function return basic element representation of class
        /// </summary>
        /// <returns>Callable XElement</returns>
        public virtual XElement ParseToXElement()
        {
            // Only position and the assembly's full name are written. For example, X=10 and Y=20
            // give a Control element with X="10", Y="20" and the assembly name, and overrides can
            // add their own data.
            XElement element = new XElement("Control");
            Type type = GetType();
            element.Add(new XAttribute("X", X),
                        new XAttribute("Y", Y),
                        new XAttribute("Assembly", type.Assembly.FullName));

            return element;
        }

        /// <summary>
        /// Function returns Type of view class
        /// </summary>
        /// <returns>Type of view class</returns>
        public virtual Type GetView()
        {
            // The base class has no view; derived classes that have one override this.
            return null;
        }

        /// <summary>
        /// Function firing changing of placement on view using x, y variable
        /// </summary>
        /// <param name="x">x position</param>
        /// <param name="y">y position</param>
        public void ChangePlacement(double x, double y)
        {
            // Writes the fields directly, so the event fires even when the position has not
            // changed.
            _x = x;
            _y = y;
            OnPlacementChanged(x, y);
        }
        #endregion



        #region ICustom members

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string property)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public AttributeCollection GetAttributes()
        {
            // These lookups pass noCustomTypeDesc as true, so TypeDescriptor reads the class's
            // metadata instead of calling back into this descriptor and recursing.
            return TypeDescriptor.GetAttributes(this, true);
        }


        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return null;
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return null;
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return TypeDescriptor.GetProperties(this, attributes, true);
        }

        public virtual PropertyDescriptorCollection GetProperties()
        {
            // Lists the runtime type's properties without consulting this descriptor and keeps
            // only those carrying UserEditable. For example, if only Width is marked, a property
            // grid shows just Width.
            PropertyDescriptorCollection col = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this, true))
            {
                if (property.Attributes.Cast<Attribute>().Where(x=>x is UserEditable).FirstOrDefault()!=null)
                col.Add(property);
            }
            return col;
        }


        #endregion

        #region IDataErrorInfo Members

        public string Error
        {
            // The object-level error is always empty; errors are reported per property through the
            // indexer.
            get { return String.Empty; }
        }

        public string this[string propertyName]
        {
            get { return OnValidate(propertyName); }
        }

        private string OnValidate(string propertyName)
        {
            // A null or empty name throws instead of returning an error text.
            if (String.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException("Invalid property name", propertyName);
            }

            string error = String.Empty;
            var value = GetValue(propertyName);
            var result = new List<ValidationResult>(1);
            // Runs the DataAnnotations validation attributes declared on the named member against
            // its current value, and collects any failures into result.
            var isValid = Validator.TryValidateProperty(
                value,
                new ValidationContext(this, null, null) { MemberName = propertyName },
                result);
            if (!isValid)
            {
                // Only the first failure's message is reported; an empty string means the value is
                // valid.
                var validationResult = result.First();
                error = validationResult.ErrorMessage;
            }
            return error;
        }

        private object GetValue(string propertyName)
        {
            object value;
            // Looks up by type rather than instance, so the UserEditable filter in GetProperties
            // does not apply and any public property is found; the match is case-sensitive.
            PropertyDescriptor property = TypeDescriptor.GetProperties(GetType()).Find(propertyName, false);
            if (property == null)
            {
                // An unknown property name throws rather than reporting a validation error.
                throw new ArgumentException("Invalid property name", propertyName);
            }
            else
            {
                value = property.GetValue(this);
            }
            return value;
        }

        #endregion

        #region privates methods

        /// <summary>
        /// Function firing PlacmentChanged event
        /// </summary>
        protected void OnPlacementChanged(double x, double y)
        {
            // Skips raising when there are no subscribers; the arguments carry the new position
            // and this model.
            if (_placementChangedEvent != null)
            {
                _placementChangedEvent(this, new PlacementChangedEventArgs(x, y, this));
            }
        }


        #endregion
    }
}
