/*
 * Defines attributes that describe designer controls: a marker for user-editable properties, a
 * view type with a name and style key, a visual resource name, and a property editor type. The
 * attributes only hold the values passed to them. The marker is what the view model's
 * GetProperties filters on.
 */
namespace DragAndDrop
{
    using System;

    /// <summary>
    /// Has no data; DragAndDropBasicControlViewModel.GetProperties keeps only properties that carry
    /// it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UserEditable : Attribute
    {
        public UserEditable()
        {
        }
    }

    /// <summary>
    /// No AttributeUsage is given, so the defaults apply: any target, a single use per target, and
    /// inheritance by derived classes.
    /// </summary>
    public class DragAndDropViewAttribute : Attribute
    {
         #region fields

        private Type _view;

        #endregion

        #region properties

        public Type View
        {
            get { return _view; }
            set { _view = value; }
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _style;

        public string Style
        {
            get { return _style; }
            set { _style = value; }
        }

        #endregion
        #region constructors

        public DragAndDropViewAttribute(Type view, string name, string style)
        {
            View = view;
            Name = name;
            Style = style;
        }

        /// <summary>
        /// The two-argument form stores an empty style rather than null.
        /// </summary>
        public DragAndDropViewAttribute(Type view, string name)
        {
            View = view;
            Name = name;
            Style = "";
        }

        /// <summary>
        /// Leaves View, Name and Style null so they can be set through named arguments.
        /// </summary>
        public DragAndDropViewAttribute()
        {
        }

        #endregion constructors
    }

    /// <summary>
    /// Holds the name of the resource that represents a control visually; the name is only stored
    /// here.
    /// </summary>
    public class DragAndDropBlockRepresentation : Attribute
    {
        #region fields

        private string _resourceName;
        
        #endregion

        #region properties

        public string ResourceName
        {
            get { return _resourceName; }
            set { _resourceName = value; }
        }

        #endregion

        #region constructors

        public DragAndDropBlockRepresentation(string resourceName)
        {
            ResourceName = resourceName;
        }

        #endregion constructors

    }

    public class PropertyEditorAttribute : Attribute
    {
        #region fields

        private object Parameter;
        private Type _editor;

        #endregion

        #region properties

        public Type Editor
        {
            get { return _editor; }
            set { _editor = value; }
        }

        #endregion

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="editor">Type of realized IProperyEditorPresenter interface</param>
        public PropertyEditorAttribute(Type editor)
        {
            Editor = editor;
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="editor">Type of realized IProperyEditorPresenter interface</param>
        /// <param name="param">Editor for property based on object class</param>
        public PropertyEditorAttribute(Type editor, object param)
        {
            Editor = editor;
            Parameter = param;
        }
    }
}
