// Stand-in for NoesisGUI: value types, enums, brushes, styles, attributes and event arguments.
using System;
using System.Globalization;

namespace Noesis
{
    /// <summary>
    /// These enums list only the members the program uses, fewer than NoesisGUI's, so their numbers
    /// can differ: TextAlignment.Justify is 0 here, while NoesisGUI puts Left, Right and Center
    /// before it, and VerticalAlignment lacks Bottom and Stretch.
    /// </summary>
    public enum Visibility { Visible, Hidden, Collapsed }
    public enum HorizontalAlignment { Left, Center }
    public enum VerticalAlignment { Top, Center }
    public enum Orientation { Horizontal, Vertical }
    public enum TextWrapping { NoWrap, Wrap }
    public enum TextAlignment { Justify }
    public enum Stretch { None, Fill }
    public enum SelectionMode { Single }
    public enum PanningMode { VerticalFirst }
    public enum FontWeight { Normal, Bold, ExtraBold }

    public class Thickness
    {
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;

        public Thickness(float uniform) : this(uniform, uniform, uniform, uniform)
        {
        }

        public Thickness(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public struct Color
    {
        public float R;
        public float G;
        public float B;
        public float A;

        public Color(float r, float g, float b, float a = 1f)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        /// <summary>
        /// Reads "#RRGGBB" or one of the named colors the program uses.
        /// </summary>
        public static Color Parse(string text)
        {
            switch (text)
            {
                case "transparent": return new Color(1f, 1f, 1f, 0f);
                case "lightblue": return Parse("#ADD8E6");
            }
            uint value = uint.Parse(text.Substring(1), NumberStyles.HexNumber);
            return new Color((value >> 16) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
        }
    }

    public class SolidColorBrush : BaseComponent
    {
        private Color m_Color;

        /// <summary>
        /// The color is only stored here: NoesisGUI's SolidColorBrush exposes it through a Color
        /// property, which this stub lacks.
        /// </summary>
        public SolidColorBrush(Color color)
        {
            m_Color = color;
        }
    }

    /// <summary>
    /// Kept and handed to elements; it has no visual effect here.
    /// </summary>
    public class Style : BaseComponent
    {
    }

    public class TextureSource : BaseComponent
    {
        private UnityEngine.Texture2D m_Texture;

        public TextureSource(UnityEngine.Texture2D texture)
        {
            m_Texture = texture;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExtendedAttribute : Attribute
    {
    }

    /// <summary>
    /// Names the XAML view (relative to the program's folder) that a UserControl loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UserControlSourceAttribute : Attribute
    {
        public string Path;

        public UserControlSourceAttribute(string path)
        {
            Path = path;
        }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        public UnityEngine.Vector2 position;
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
    }

    public delegate void RoutedEventHandler(BaseComponent sender, RoutedEventArgs e);
    public delegate void SelectionChangedEventHandler(BaseComponent sender, SelectionChangedEventArgs e);
    public delegate void MouseEventHandler(BaseComponent sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(BaseComponent sender, MouseButtonEventArgs e);
}
