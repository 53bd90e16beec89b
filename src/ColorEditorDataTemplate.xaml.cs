/*
 * Hosts an inline color editor for the property panel, whose template is looked up by key in
 * ColorEditorResource.
 */
using System.Windows.Controls;
using System.Windows;

namespace DragAndDrop
{
    public class ColorEditor : System.Activities.Presentation.PropertyEditing.PropertyValueEditor
    {
        private ColorEditorResource res = new ColorEditorResource();

        public ColorEditor()
        {
            InlineEditorTemplate = res["ColorInLineEditor"] as DataTemplate;
        }
    }

    public partial class ColorEditorResource : ResourceDictionary
    {
        public ColorEditorResource()
        {
            this.InitializeComponent();
        }
    }
}
