/*
 * Hosts the inline integer stepper, taking its template by key from CountEditorResource.
 */
using System.Windows;
using System.Windows.Controls;

namespace DragAndDrop
{
    public class CountEditor : System.Activities.Presentation.PropertyEditing.PropertyValueEditor
    {
        private CountEditorResource res = new CountEditorResource();

        public CountEditor()
        {
            InlineEditorTemplate = res["CountInLineEditor"] as DataTemplate;
        }
    }
}
