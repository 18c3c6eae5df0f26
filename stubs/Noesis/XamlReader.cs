// Stand-in for NoesisGUI: a small XAML reader (element kinds, names, keys, texts, visibility, sizes; nothing else).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Noesis
{
    /// <summary>
    /// Element names are public classes of namespace Noesis in any loaded assembly (the program's user controls too).
    /// Read are x:Name, x:Key, Text, Content, Visibility, IsEnabled, Orientation, Width, Height and Margin; property
    /// elements (Grid.RowDefinitions, ListBox.ItemTemplate, ...), bindings and all other attributes are skipped.
    /// Each file read is one namescope.
    /// </summary>
    internal static class XamlReader
    {
        private static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static Dictionary<string, Type> m_Types = new Dictionary<string, Type>();

        public static FrameworkElement Load(string path)
        {
            return Create(XDocument.Load(path).Root, new Dictionary<string, FrameworkElement>());
        }

        public static void LoadView(UserControl control, string path)
        {
            control.m_ViewScope = new Dictionary<string, FrameworkElement>();
            Read(XDocument.Load(path).Root, control, control.m_ViewScope);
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
                if (entry.Name.LocalName == "Style")
                    resources.m_Entries[key] = new Style();
                else if (entry.Name.LocalName == "SolidColorBrush")
                    resources.m_Entries[key] = new SolidColorBrush(Color.Parse((string)entry.Attribute("Color")));
            }
            return resources;
        }

        private static FrameworkElement Create(XElement node, Dictionary<string, FrameworkElement> scope)
        {
            FrameworkElement element = (FrameworkElement)Activator.CreateInstance(FindType(node.Name.LocalName));
            element.m_NameScope = scope;
            Read(node, element, scope);
            return element;
        }

        private static void Read(XElement node, FrameworkElement element, Dictionary<string, FrameworkElement> scope)
        {
            foreach (XAttribute attribute in node.Attributes())
            {
                string value = attribute.Value;
                if (attribute.IsNamespaceDeclaration || value.StartsWith("{"))
                    continue;
                if (attribute.Name == x + "Name" || attribute.Name == "Name")
                {
                    element.SetName(value);
                    scope[value] = element;
                }
                else if (attribute.Name == "Text" && element is TextBlock)
                    ((TextBlock)element).SetText(value);
                else if (attribute.Name == "Text" && element is TextBox)
                    ((TextBox)element).SetText(value);
                else if (attribute.Name == "Content" && element is ContentControl)
                    ((ContentControl)element).SetContent(value);
                else if (attribute.Name == "Visibility")
                    element.SetVisibility((Visibility)Enum.Parse(typeof(Visibility), value));
                else if (attribute.Name == "IsEnabled")
                    element.SetIsEnabled(bool.Parse(value));
                else if (attribute.Name == "Orientation" && element is StackPanel)
                    ((StackPanel)element).SetOrientation((Orientation)Enum.Parse(typeof(Orientation), value));
                else if (attribute.Name == "Width" && value != "Auto")
                    element.SetWidth(ParseFloat(value));
                else if (attribute.Name == "Height" && value != "Auto")
                    element.SetHeight(ParseFloat(value));
                else if (attribute.Name == "Margin")
                    element.SetMargin(ParseThickness(value));
            }

            foreach (XElement child in node.Elements().Where(e => !e.Name.LocalName.Contains('.')))
            {
                FrameworkElement childElement = Create(child, scope);
                if (element is Panel)
                    ((Panel)element).GetChildren().Add(childElement);
                else if (element is Border)
                    ((Border)element).SetChild(childElement);
                else if (element is ItemsControl)
                    ((ItemsControl)element).GetItems().Add(childElement);
                else if (element is ContentControl)
                    ((ContentControl)element).SetContent(childElement);
                else
                    throw new InvalidDataException("XAML: <" + node.Name.LocalName + "> cannot hold <" + child.Name.LocalName + ">");
            }
        }

        private static Type FindType(string name)
        {
            Type type;
            if (!m_Types.TryGetValue(name, out type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("Noesis." + name)).FirstOrDefault(t => t != null);
                if (type == null || !typeof(FrameworkElement).IsAssignableFrom(type))
                    throw new InvalidDataException("XAML: unknown element <" + name + ">");
                m_Types[name] = type;
            }
            return type;
        }

        private static float ParseFloat(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        private static Thickness ParseThickness(string text)
        {
            float[] v = text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(ParseFloat).ToArray();
            if (v.Length == 1)
                return new Thickness(v[0]);
            if (v.Length == 2)
                return new Thickness(v[0], v[1], v[0], v[1]);
            return new Thickness(v[0], v[1], v[2], v[3]);
        }
    }
}
