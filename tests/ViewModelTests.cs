/*
 * Tests the base view model through TestViewModel. The type descriptor exposes only UserEditable
 * properties, and the IDataErrorInfo indexer returns a DifferValidation message. Each IfEnum sign
 * compares a value with another property. ChangePlacement moves the model and raises
 * PlacmentChanged, and ParseToXElement writes the position and assembly.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Xunit;

namespace DragAndDrop.Tests
{
    public class ViewModelTests
    {
        [Fact]
        public void GetProperties_keeps_only_the_UserEditable_properties_and_answers_a_filtered_lookup()
        {
            var names = new TestViewModel().GetProperties().Cast<PropertyDescriptor>().Select(p => p.Name);

            // Note, Width and Height lack UserEditable, so only three names remain; sorting keeps
            // the check independent of the order the descriptor returns them in.
            Assert.Equal(new[] { "Count", "Maximum", "Minimum" }, names.OrderBy(n => n));

            // Asking through TypeDescriptor with a Browsable filter must still find Count.
            var filtered = TypeDescriptor.GetProperties(new TestViewModel(), new Attribute[] { BrowsableAttribute.Yes });
            Assert.NotNull(filtered.Find("Count", false));
        }

        [Fact]
        public void Indexer_returns_the_rule_message_for_a_failing_value_and_empty_for_a_passing_one()
        {
            IDataErrorInfo model = new TestViewModel { Minimum = 5, Maximum = 10, Count = 3 };
            Assert.Equal("", model["Minimum"]);
            Assert.Equal("", model["Count"]);

            // Minimum 12 against Maximum 10 fails LessThan, and Count 0 fails MoreThan 0, so each
            // lookup returns its rule's message.
            model = new TestViewModel { Minimum = 12, Maximum = 10, Count = 0 };
            Assert.Equal("Minimum must be below Maximum", model["Minimum"]);
            Assert.Equal("Count must be above 0", model["Count"]);
        }

        [Fact]
        public void Indexer_throws_for_an_empty_or_unknown_property_name()
        {
            IDataErrorInfo model = new TestViewModel();

            // An empty name and a name the type lacks both throw instead of returning an empty
            // message.
            Assert.Throws<ArgumentException>(() => model[""]);
            Assert.Throws<ArgumentException>(() => model["Unknown"]);
        }

        [Theory]
        [InlineData(IfEnum.Equal, 10, true)]
        [InlineData(IfEnum.Equal, 9, false)]
        [InlineData(IfEnum.Equal, 11, false)]
        [InlineData(IfEnum.LessThan, 9, true)]
        [InlineData(IfEnum.LessThan, 10, false)]
        [InlineData(IfEnum.MoreThan, 11, true)]
        [InlineData(IfEnum.MoreThan, 10, false)]
        public void Each_sign_compares_the_value_with_the_other_property(IfEnum sign, int value, bool valid)
        {
            // With Maximum at 10, Equal passes only for 10, LessThan only for 9 and MoreThan only
            // for 11.
            var model = new TestViewModel { Maximum = 10 };
            var rule = new DifferValidationAttribute("Maximum", sign, "failed");

            // The ValidationContext carries the model as its object instance, and the compared
            // property belongs to that model.
            var result = rule.GetValidationResult(value, new ValidationContext(model));

            Assert.Equal(valid, result == ValidationResult.Success);
        }

        [Fact]
        public void ChangePlacement_moves_the_model_and_raises_PlacmentChanged()
        {
            var model = new TestViewModel();
            PlacementChangedEventArgs raised = null;
            // The handler keeps the last event args, so the position and moved object they carry
            // can be checked.
            model.PlacmentChanged += (sender, e) => raised = e;

            model.ChangePlacement(40, 120);

            Assert.Equal(40, model.X);
            Assert.Equal(120, model.Y);
            Assert.Equal(40, raised.X);
            Assert.Equal(120, raised.Y);
            Assert.Same(model, raised.MovedObject);
        }

        [Fact]
        public void ParseToXElement_writes_a_Control_element_with_the_position_and_assembly()
        {
            var element = new TestViewModel { X = 10, Y = 20 }.ParseToXElement();

            Assert.Equal("Control", element.Name.LocalName);
            Assert.Equal("10", (string)element.Attribute("X"));
            Assert.Equal("20", (string)element.Attribute("Y"));
            // The Assembly attribute holds the full name of the assembly that defines the model
            // type.
            Assert.Equal(typeof(TestViewModel).Assembly.FullName, (string)element.Attribute("Assembly"));
        }
    }
}
