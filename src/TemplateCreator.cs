/*
 * Builds a DataTemplate at run time that shows a view type for a given view-model type, by parsing
 * generated XAML. The two prefixes are mapped to each type's CLR namespace and assembly, so the
 * parser can resolve types that no XAML file declares.
 */
using System;
using System.Windows.Markup;
using System.Windows;

namespace DragAndDrop
{
    public static class TemplateCreator
    {
        public static DataTemplate CreateTemplate(Type viewModelType, Type viewType)
        {

            // Doubled braces produce literal ones. For types BarVm and BarView the text becomes
            // <DataTemplate DataType="{x:Type vm:BarVm}"><v:BarView /></DataTemplate>.
            string body = string.Format(@"<DataTemplate DataType=""{{x:Type vm:{0}}}""><v:{1} /></DataTemplate>", viewModelType.Name, viewType.Name, viewModelType.Namespace, viewType.Namespace);


            ParserContext context = new ParserContext();

            context.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            context.XamlTypeMapper.AddMappingProcessingInstruction("vm", viewModelType.Namespace, viewModelType.Assembly.FullName);
            context.XamlTypeMapper.AddMappingProcessingInstruction("v", viewType.Namespace, viewType.Assembly.FullName);

            context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            context.XmlnsDictionary.Add("vm", "vm");
            context.XmlnsDictionary.Add("v", "v");

            return (DataTemplate)XamlReader.Parse(body, context);
        }
    }
}
