// Stand-in for NoesisGUI: panels, text, images, buttons, content and user controls, scroll viewers and lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Noesis
{
    public class Control : FrameworkElement
    {
        private SolidColorBrush m_Background;
        private int m_TabIndex;

        public event MouseButtonEventHandler MouseDoubleClick;

        public void SetBackground(SolidColorBrush brush)
        {
            m_Background = brush;
        }

        public void SetTabIndex(int index)
        {
            m_TabIndex = index;
        }

        public int GetTabIndex()
        {
            return m_TabIndex;
        }

        internal void OnMouseDoubleClick()
        {
            if (MouseDoubleClick != null)
                MouseDoubleClick(this, new MouseButtonEventArgs());
        }
    }

    public class ContentControl : Control
    {
        private BaseComponent m_Content;

        /// <summary>
        /// A string is boxed; a UIElement becomes the visual child.
        /// </summary>
        public void SetContent(object content)
        {
            if (m_Content is UIElement)
                ((UIElement)m_Content).m_Parent = null;
            m_Content = BaseComponent.Box(content);
            if (m_Content is UIElement)
                ((UIElement)m_Content).m_Parent = this;
        }

        public BaseComponent GetContent()
        {
            return m_Content;
        }

        internal override List<Visual> GetVisualChildren()
        {
            return m_Content is UIElement ? new List<Visual> { (UIElement)m_Content } : new List<Visual>();
        }
    }

    /// <summary>
    /// A class with [UserControlSource(path)] loads its view in this constructor, so the derived
    /// constructor can FindName the view's elements; FindName on it searches its view.
    /// </summary>
    public class UserControl : ContentControl
    {
        public UserControl()
        {
            UserControlSourceAttribute source = GetType().GetCustomAttribute<UserControlSourceAttribute>(false);
            if (source != null)
                XamlReader.LoadView(this, Path.Combine(AppContext.BaseDirectory, source.Path));
        }
    }

    public class Label : ContentControl
    {
    }

    public class ComboBoxItem : ContentControl
    {
    }

    public class ScrollViewer : ContentControl
    {
        private PanningMode m_PanningMode;
        private float m_VerticalOffset;

        public void SetPanningMode(PanningMode mode)
        {
            m_PanningMode = mode;
        }

        /// <summary>
        /// Nothing scrolls sideways here.
        /// </summary>
        public float GetHorizontalOffset()
        {
            return 0f;
        }

        public float GetVerticalOffset()
        {
            return m_VerticalOffset;
        }

        /// <summary>
        /// Any offset is kept as given, even below 0 or past the content; NoesisGUI, like WPF,
        /// holds the offset between 0 and the extent height minus the viewport height.
        /// </summary>
        public void ScrollToVerticalOffset(float offset)
        {
            m_VerticalOffset = offset;
        }

        public float GetViewportHeight()
        {
            return GetActualHeight();
        }

        /// <summary>
        /// Nothing is laid out: the content takes no height.
        /// </summary>
        public float GetExtentHeight()
        {
            return 0f;
        }
    }

    public class BaseButton : ContentControl
    {
        public delegate void ClickDelegate(BaseComponent sender, RoutedEventArgs e);

        public event ClickDelegate Click;

        /// <summary>
        /// A user's click (the player's).
        /// </summary>
        internal virtual void OnClick()
        {
            if (Click != null)
                Click(this, new RoutedEventArgs());
        }
    }

    public class Button : BaseButton
    {
    }

    public class ToggleButton : BaseButton
    {
        private bool? m_bChecked = false;

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        public void SetIsChecked(bool? isChecked)
        {
            if (m_bChecked == isChecked)
                return;
            m_bChecked = isChecked;
            // Setting null stores the indeterminate state but raises no event here, while
            // NoesisGUI, like WPF, raises Indeterminate.
            if (isChecked == true && Checked != null)
                Checked(this, new RoutedEventArgs());
            if (isChecked == false && Unchecked != null)
                Unchecked(this, new RoutedEventArgs());
        }

        public bool? GetIsChecked()
        {
            return m_bChecked;
        }

        internal override void OnClick()
        {
            SetIsChecked(m_bChecked != true);
            base.OnClick();
        }
    }

    public class CheckBox : ToggleButton
    {
    }

    public class Panel : FrameworkElement
    {
        private UIElementCollection m_Children;

        public Panel()
        {
            m_Children = new UIElementCollection(this);
        }

        public UIElementCollection GetChildren()
        {
            return m_Children;
        }

        internal override List<Visual> GetVisualChildren()
        {
            return m_Children.m_Items.Cast<Visual>().ToList();
        }
    }

    public class StackPanel : Panel
    {
        private Orientation m_Orientation = Orientation.Vertical;

        public void SetOrientation(Orientation orientation)
        {
            m_Orientation = orientation;
        }
    }

    public class Grid : Panel
    {
    }

    public class Border : FrameworkElement
    {
        private UIElement m_Child;
        private Thickness m_BorderThickness;

        public void SetChild(UIElement child)
        {
            m_Child = child;
            child.m_Parent = this;
        }

        public UIElement GetChild()
        {
            return m_Child;
        }

        public void SetBorderThickness(Thickness thickness)
        {
            m_BorderThickness = thickness;
        }

        internal override List<Visual> GetVisualChildren()
        {
            return m_Child != null ? new List<Visual> { m_Child } : new List<Visual>();
        }
    }

    public class TextBlock : FrameworkElement
    {
        private string m_Text = string.Empty;
        private TextWrapping m_TextWrapping;
        private TextAlignment m_TextAlignment;
        private float m_FontSize;
        private FontWeight m_FontWeight;
        private SolidColorBrush m_Foreground;

        public TextBlock()
        {
        }

        public TextBlock(string text)
        {
            SetText(text);
        }

        public void SetText(string text)
        {
            m_Text = text ?? string.Empty;
        }

        public string GetText()
        {
            return m_Text;
        }

        public void SetTextWrapping(TextWrapping wrapping)
        {
            m_TextWrapping = wrapping;
        }

        public void SetTextAlignment(TextAlignment alignment)
        {
            m_TextAlignment = alignment;
        }

        public void SetFontSize(float size)
        {
            m_FontSize = size;
        }

        public void SetFontWeight(FontWeight weight)
        {
            m_FontWeight = weight;
        }

        public void SetForeground(SolidColorBrush brush)
        {
            m_Foreground = brush;
        }
    }

    public class TextBox : Control
    {
        private string m_Text = string.Empty;
        private int m_MaxLength;
        private int m_MaxLines;

        /// <summary>
        /// Raised whenever the text changes, by the user or by code.
        /// </summary>
        public event RoutedEventHandler TextChanged;

        /// <summary>
        /// Null is taken as the empty text.
        /// </summary>
        public void SetText(string text)
        {
            text = text ?? string.Empty;
            if (m_Text == text)
                return;
            m_Text = text;
            if (TextChanged != null)
                TextChanged(this, new RoutedEventArgs());
        }

        public string GetText()
        {
            return m_Text;
        }

        public void SetMaxLength(int length)
        {
            m_MaxLength = length;
        }

        public void SetMaxLines(int lines)
        {
            m_MaxLines = lines;
        }
    }

    public class Image : FrameworkElement
    {
        private TextureSource m_Source;
        private Stretch m_Stretch;

        public void SetSource(TextureSource source)
        {
            m_Source = source;
        }

        public void SetStretch(Stretch stretch)
        {
            m_Stretch = stretch;
        }
    }

    /// <summary>
    /// The items of a list or combo box and the selected one.
    /// </summary>
    public class Selector : Control
    {
        private ItemCollection m_Items;
        private BaseComponent m_SelectedItem;

        /// <summary>
        /// Raised whenever the selection changes, by the user, by code, or because the selected item left the items.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        public Selector()
        {
            SetItems(new ItemCollection());
        }

        public ItemCollection GetItems()
        {
            return m_Items;
        }

        /// <summary>
        /// The collection becomes the items: later changes to it show in the list.
        /// </summary>
        public void SetItemsSource(Collection source)
        {
            SetItems(source != null ? new ItemCollection(source) : new ItemCollection());
        }

        public int GetSelectedIndex()
        {
            return m_Items.m_Items.IndexOf(m_SelectedItem);
        }

        public void SetSelectedIndex(int index)
        {
            List<BaseComponent> items = m_Items.m_Items;
            Select(index >= 0 && index < items.Count ? items[index] : null);
        }

        public BaseComponent GetSelectedItem()
        {
            return m_SelectedItem;
        }

        public void SetSelectedItem(BaseComponent item)
        {
            Select(m_Items.m_Items.Contains(item) ? item : null);
        }

        private void SetItems(ItemCollection items)
        {
            if (m_Items != null)
                m_Items.m_Store.m_Changed -= OnItemsChanged;
            m_Items = items;
            m_Items.m_Store.m_Changed += OnItemsChanged;
            OnItemsChanged();
        }

        private void OnItemsChanged()
        {
            if (!m_Items.m_Items.Contains(m_SelectedItem))
                Select(null);
        }

        private void Select(BaseComponent item)
        {
            if (item == m_SelectedItem)
                return;
            m_SelectedItem = item;
            if (SelectionChanged != null)
                SelectionChanged(this, new SelectionChangedEventArgs());
        }
    }

    /// <summary>
    /// Template: a Border whose child is the ScrollViewer of the rows.
    /// </summary>
    public class ListBox : Selector
    {
        private Border m_Template = new Border();
        private SelectionMode m_SelectionMode;

        public ListBox()
        {
            m_Template.SetChild(new ScrollViewer());
            m_Template.m_Parent = this;
        }

        public void SetSelectionMode(SelectionMode mode)
        {
            // The mode is only stored: at most one item is ever selected in this stub, while
            // NoesisGUI with Multiple or Extended mode keeps several items selected.
            m_SelectionMode = mode;
        }

        internal override List<Visual> GetVisualChildren()
        {
            return new List<Visual> { m_Template };
        }
    }

    public class ListView : ListBox
    {
    }

    /// <summary>
    /// Template: a Grid whose child 0 is the drop-down ToggleButton; the drop-down is open while it is checked.
    /// </summary>
    public class ComboBox : Selector
    {
        private Grid m_Template = new Grid();
        private ToggleButton m_DropDown = new ToggleButton();

        public ComboBox()
        {
            m_Template.GetChildren().Add(m_DropDown);
            m_Template.m_Parent = this;
        }

        public void SetIsDropDownOpen(bool open)
        {
            m_DropDown.SetIsChecked(open);
        }

        internal override List<Visual> GetVisualChildren()
        {
            return new List<Visual> { m_Template };
        }
    }
}
