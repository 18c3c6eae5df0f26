/*
 * Whole-number input with minus and plus buttons around a text box; m_nValue holds the last
 * accepted number. The buttons only write text. OnTextChanged parses that text, stores it and
 * raises m_OnUpdate when it is a different non-negative integer, so typed and clicked changes take
 * the same path. SetValue stores the number before writing the text, so the text change that
 * follows finds no difference and raises no m_OnUpdate.
 */
namespace Noesis
{
    [UserControlSource("Assets/Noesis/Xaml/UINumericInput.xaml")]
    public class UINumericInput : UserControl
    {
        public delegate void OnUpdateEvent();
        public event OnUpdateEvent m_OnUpdate;

        private TextBox m_TextBox;
        private int m_nValue;

        public UINumericInput()
        {
            m_TextBox = FindName<TextBox>("txtValue");
            m_TextBox.TextChanged += OnTextChanged;
            FindName<Button>("btnMinus").Click += OnMinus;
            FindName<Button>("btnPlus").Click += OnPlus;
        }

        public void SetDescription(string strDescription)
        {
            FindName<TextBlock>("Description").SetText(strDescription);
        }

        public void SetDescriptionTextWrap(TextWrapping wrapping)
        {
            FindName<TextBlock>("Description").SetTextWrapping(wrapping);
        }

        public void SetDescriptionWidth(float fWidth)
        {
            FindName<TextBlock>("Description").SetWidth(fWidth);
        }

        public void SetPrefix(string strPrefix)
        {
            FindName<TextBlock>("Prefix").SetText(strPrefix);
        }

        public void SetValue(int nValue)
        {
            m_nValue = nValue;
            m_TextBox.SetText(nValue.ToString());
        }

        public int GetValue()
        {
            return m_nValue;
        }

        private void OnMinus(BaseComponent b, RoutedEventArgs args)
        {
            if (m_nValue > 0)
            {
                m_TextBox.SetText((m_nValue - 1).ToString());
            }
        }

        private void OnPlus(BaseComponent b, RoutedEventArgs args)
        {
            m_TextBox.SetText((m_nValue + 1).ToString());
        }

        private void OnTextChanged(BaseComponent b, RoutedEventArgs args)
        {
            int nValue;
            // Text that does not parse, is negative or equals the stored value leaves m_nValue
            // unchanged, and the box keeps that text: with 4 stored, "abc" and "-3" keep 4, while
            // "5" stores 5.
            if (int.TryParse(m_TextBox.GetText(), out nValue) && nValue >= 0 && nValue != m_nValue)
            {
                m_nValue = nValue;
                // Needs a subscriber; raising the event with none throws NullReferenceException.
                m_OnUpdate();
            }
        }
    }
}
