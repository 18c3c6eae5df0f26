namespace Noesis
{
    [UserControlSource("Assets/Noesis/Xaml/UILanguageComboboxInput.xaml")]
    public class UILanguageComboboxInput : UserControl
    {
        private ComboBox m_ComboBox;

        public UILanguageComboboxInput()
        {
            m_ComboBox = FindName<ComboBox>("cmbLanguage");
        }

        public void SetDescription(string strDescription)
        {
            FindName<TextBlock>("Description").SetText(strDescription);
        }

        public void SetDescriptionWidth(float fWidth)
        {
            FindName<TextBlock>("Description").SetWidth(fWidth);
        }

        public void SetComboboxWidth(float fWidth)
        {
            m_ComboBox.SetWidth(fWidth);
        }

        public void SetItemsSource(Collection items)
        {
            m_ComboBox.SetItemsSource(items);
        }

        public void SetSelectedIndex(int nIndex)
        {
            m_ComboBox.SetSelectedIndex(nIndex);
        }

        public int GetSelectedIndex()
        {
            return m_ComboBox.GetSelectedIndex();
        }

        public void SetCallback(SelectionChangedEventHandler callback)
        {
            m_ComboBox.SelectionChanged += callback;
        }
    }
}
