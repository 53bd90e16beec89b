/*
 * A view model as a library caller writes one: the abstract members filled plainly, some
 * properties marked UserEditable, and DifferValidation rules against another property and against
 * a fixed value.
 */
using System.Xml.Linq;

namespace DragAndDrop.Tests
{
    public class TestViewModel : DragAndDropBasicControlViewModel
    {
        public override double Width { get; set; }

        public override double Height { get; set; }

        [UserEditable]
        [DifferValidation("Maximum", IfEnum.LessThan, "Minimum must be below Maximum")]
        public decimal Minimum { get; set; }

        [UserEditable]
        public decimal Maximum { get; set; }

        [UserEditable]
        [DifferValidation(0, IfEnum.MoreThan, "Count must be above 0")]
        public int Count { get; set; }

        public string Note { get; set; }

        public override bool InitializeFormXElement(XElement element)
        {
            X = (double)element.Attribute("X");
            Y = (double)element.Attribute("Y");
            return true;
        }

        public override DragAndDropBasicControlViewModel CopyModel(DragAndDropBasicControlViewModel model)
        {
            return new TestViewModel { X = model.X, Y = model.Y, Width = model.Width, Height = model.Height };
        }
    }
}
