// Stand-in for NoesisGUI: a small XAML reader (element kinds, names, keys, texts, visibility, orientation, sizes; nothing else).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Noesis
{
    /// <summary>
    /// Element names are the classes of namespace Noesis. Read are x:Name, x:Key, Text, Content, Visibility, IsEnabled, Orientation,
    /// Width and Height; property elements (Grid.RowDefinitions, ListBox.ItemTemplate, ...) and all other
    /// attributes are skipped. Each file read is one namescope.
    /// </summary>
    internal static class XamlReader
    {
        private static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";

        public static FrameworkElement Load(string path)
        {
            return Create(XDocument.Load(path).Root, new Dictionary<string, FrameworkElement>());
        }

        public static void LoadView(UserControl control, string path)
        {
            Read(XDocument.Load(path).Root, control, new Dictionary<string, FrameworkElement>());
        }

        /// <summary>
        /// A ResourceDictionary file: its Styles and SolidColorBrushes by x:Key.
        /// </summary>
        public static ResourceDictionary LoadResources(string path)
        {
            ResourceDictionary resources = new ResourceDictionary();
            foreach (XElement entry in XDocument.Load(path).Root.Elements())
            {
                string key = (string)entry.Attribute(x + "Key");
                // Any entry that is not a Style is read as a SolidColorBrush from its Color
                // attribute, whereas NoesisGUI's resource dictionaries hold resources of any kind.
                if (entry.Name.LocalName == "Style")
                    resources.m_Entries[key] = new Style();
                else
                    resources.m_Entries[key] = new SolidColorBrush(Color.Parse((string)entry.Attribute("Color")));
            }
            return resources;
        }

        private static FrameworkElement Create(XElement node, Dictionary<string, FrameworkElement> scope)
        {
            // The element name is looked up only as a class in namespace Noesis, so a custom or
            // prefixed element makes Type.GetType return null and the load throw, whereas
            // NoesisGUI resolves xmlns mappings.
            FrameworkElement element = (FrameworkElement)Activator.CreateInstance(Type.GetType("Noesis." + node.Name.LocalName));
            Read(node, element, scope);
            return element;
        }

        private static void Read(XElement node, FrameworkElement element, Dictionary<string, FrameworkElement> scope)
        {
            element.m_NameScope = scope;
            foreach (XAttribute attribute in node.Attributes())
            {
                string value = attribute.Value;
                if (attribute.Name == x + "Name")
                {
                    element.SetName(value);
                    scope[value] = element;
                }
                else if (attribute.Name == "Text")
                    ((TextBlock)element).SetText(value);
                else if (attribute.Name == "Content")
                    ((ContentControl)element).SetContent(value);
                else if (attribute.Name == "Visibility")
                    element.SetVisibility(Enum.Parse<Visibility>(value));
                else if (attribute.Name == "IsEnabled")
                    element.SetIsEnabled(bool.Parse(value));
                else if (attribute.Name == "Orientation")
                    ((StackPanel)element).SetOrientation(Enum.Parse<Orientation>(value));
                else if (attribute.Name == "Width")
                    element.SetWidth(ParseFloat(value));
                else if (attribute.Name == "Height")
                    element.SetHeight(ParseFloat(value));
            }

            foreach (XElement child in node.Elements().Where(e => !e.Name.LocalName.Contains('.')))
            {
                FrameworkElement childElement = Create(child, scope);
                if (element is Panel)
                    ((Panel)element).GetChildren().Add(childElement);
                else if (element is Border)
                    ((Border)element).SetChild(childElement);
                else
                    ((ContentControl)element).SetContent(childElement);
            }
        }

        private static float ParseFloat(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
