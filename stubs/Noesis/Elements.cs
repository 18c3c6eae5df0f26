// Stand-in for NoesisGUI: components, the element tree with parents and namescopes, and the visual tree helper.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

// the player stands in for mouse and keyboard: it raises the input events
[assembly: InternalsVisibleTo("UnityPlayer")]

namespace Noesis
{
    public class BaseComponent
    {
        public T As<T>() where T : class
        {
            return this as T;
        }

        /// <summary>
        /// The text of a boxed string, else null.
        /// </summary>
        public virtual string AsString()
        {
            return null;
        }

        /// <summary>
        /// Nothing is bound here: the player reads the item's properties when it shows them.
        /// </summary>
        protected void NotifyPropertyChanged(string name)
        {
        }

        /// <summary>
        /// Strings put into collections or content are boxed so that AsString() returns them.
        /// </summary>
        internal static BaseComponent Box(object value)
        {
            string text = value as string;
            return text != null ? new BoxedString(text) : (BaseComponent)value;
        }
    }

    internal class BoxedString : BaseComponent
    {
        private string m_Text;

        public BoxedString(string text)
        {
            m_Text = text;
        }

        public override string AsString()
        {
            return m_Text;
        }
    }

    public class Visual : BaseComponent
    {
        internal Visual m_Parent;

        internal virtual List<Visual> GetVisualChildren()
        {
            return new List<Visual>();
        }
    }

    public class UIElement : Visual
    {
        private Visibility m_Visibility = Visibility.Visible;
        private bool m_bEnabled = true;

        /// <summary>
        /// Never raised: the player's mouse only clicks.
        /// </summary>
        public event MouseButtonEventHandler MouseLeftButtonDown { add { } remove { } }
        public event MouseButtonEventHandler MouseLeftButtonUp { add { } remove { } }
        public event MouseEventHandler MouseMove { add { } remove { } }

        public void SetVisibility(Visibility visibility)
        {
            m_Visibility = visibility;
        }

        public Visibility GetVisibility()
        {
            return m_Visibility;
        }

        public void SetIsEnabled(bool enabled)
        {
            m_bEnabled = enabled;
        }

        public bool GetIsEnabled()
        {
            return m_bEnabled;
        }

        /// <summary>
        /// There is no keyboard focus to move here.
        /// </summary>
        public void Focus()
        {
        }

        /// <summary>
        /// The player's mouse only clicks: it never rests over an element.
        /// </summary>
        public bool GetIsMouseDirectlyOver()
        {
            return false;
        }
    }

    public class FrameworkElement : UIElement
    {
        private string m_Name = string.Empty;
        private float m_Width = float.NaN;
        private float m_Height = float.NaN;
        private Thickness m_Margin;
        private HorizontalAlignment m_HorizontalAlignment;
        private VerticalAlignment m_VerticalAlignment;
        private Style m_Style;
        internal ResourceDictionary m_Resources;

        /// <summary>
        /// The names of the XAML file this element was loaded from, or of a user control's view (null for elements made in code).
        /// </summary>
        internal Dictionary<string, FrameworkElement> m_NameScope;

        public T FindName<T>(string name) where T : class
        {
            return FindName(name) as T;
        }

        public object FindName(string name)
        {
            Dictionary<string, FrameworkElement> scope = GetNameScope();
            FrameworkElement element = null;
            if (scope != null)
                scope.TryGetValue(name, out element);
            return element;
        }

        /// <summary>
        /// An element made in code searches the namescope of the nearest ancestor that has one.
        /// </summary>
        private Dictionary<string, FrameworkElement> GetNameScope()
        {
            if (m_NameScope != null)
                return m_NameScope;
            FrameworkElement parent = GetParent();
            return parent != null ? parent.GetNameScope() : null;
        }

        public string GetName()
        {
            return m_Name;
        }

        public void SetName(string name)
        {
            m_Name = name;
        }

        public FrameworkElement GetParent()
        {
            return m_Parent as FrameworkElement;
        }

        public void SetWidth(float width)
        {
            m_Width = width;
        }

        public void SetHeight(float height)
        {
            m_Height = height;
        }

        /// <summary>
        /// Nothing is laid out here: the actual size is the size set, else 0.
        /// </summary>
        public float GetActualWidth()
        {
            return float.IsNaN(m_Width) ? 0f : m_Width;
        }

        public float GetActualHeight()
        {
            return float.IsNaN(m_Height) ? 0f : m_Height;
        }

        public void SetMargin(Thickness margin)
        {
            m_Margin = margin;
        }

        public void SetHorizontalAlignment(HorizontalAlignment alignment)
        {
            m_HorizontalAlignment = alignment;
        }

        public void SetVerticalAlignment(VerticalAlignment alignment)
        {
            m_VerticalAlignment = alignment;
        }

        public void SetStyle(Style style)
        {
            m_Style = style;
        }

        public ResourceDictionary GetResources()
        {
            return m_Resources;
        }
    }

    public static class VisualTreeHelper
    {
        public static Visual GetChild(Visual reference, uint index)
        {
            return reference.GetVisualChildren()[(int)index];
        }
    }
}
