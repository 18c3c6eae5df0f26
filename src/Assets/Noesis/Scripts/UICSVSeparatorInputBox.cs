/*
 * Labelled input for a CSV separator: a description, a text box and a reset button, with the text
 * box and button looked up once in the constructor. Callers set the texts and subscribe their own
 * handlers. The control reacts to neither the text box nor the button, so restoring a default is
 * up to the reset callback, which can call SetString. SetString raises the text-changed handlers
 * whenever it changes the text.
 */
namespace Noesis
{
    [UserControlSource("Assets/Noesis/Xaml/UICSVSeparatorInputBox.xaml")]
    public class UICSVSeparatorInputBox : UserControl
    {
        private TextBox m_TextBox;
        private Button m_ResetButton;

        public UICSVSeparatorInputBox()
        {
            m_TextBox = FindName<TextBox>("txtCSVSeparator");
            m_ResetButton = FindName<Button>("btnCSVReset");
        }

        public void SetDescription(string strDescription)
        {
            FindName<TextBlock>("Description").SetText(strDescription);
        }

        public void SetDescriptionTextWrap(TextWrapping wrapping)
        {
            FindName<TextBlock>("Description").SetTextWrapping(wrapping);
        }

        /// <summary>
        /// Each call adds one more handler and leaves earlier ones subscribed; the reset button
        /// setter below works the same way.
        /// </summary>
        public void SetTextBoxChangedCallback(RoutedEventHandler callback)
        {
            m_TextBox.TextChanged += callback;
        }

        public void SetResetButtonCallback(BaseButton.ClickDelegate callback)
        {
            m_ResetButton.Click += callback;
        }

        public void SetResetButtonString(string strName)
        {
            m_ResetButton.SetContent(strName);
        }

        public void SetString(string strText)
        {
            m_TextBox.SetText(strText);
        }

        public string GetString()
        {
            return m_TextBox.GetText();
        }
    }
}
