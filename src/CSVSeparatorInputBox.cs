/*
 * Wraps a text box for entering a CSV separator and keeps the entered text in m_Input, cut to at
 * most one character. The box's change callback trims and stores the text, GetString returns it,
 * and SetString updates both the field and the control. What the reset button does depends
 * entirely on the callback the caller supplies.
 */
using UnityEngine;
using Noesis;

public class CSVSeparatorInputBox
{
    public CSVSeparatorInputBox(StackPanel containerElement, BaseButton.ClickDelegate OnResetCallback, string description)
    {
        m_CSVSeparatorInputBox = new UICSVSeparatorInputBox();
        containerElement.GetChildren().Add(m_CSVSeparatorInputBox);
        
        m_CSVSeparatorInputBox.SetDescription(description);
        m_CSVSeparatorInputBox.SetDescriptionTextWrap(TextWrapping.Wrap);
        m_CSVSeparatorInputBox.SetTextBoxChangedCallback(CSVSeparatorInputBoxChanged);
        m_CSVSeparatorInputBox.SetResetButtonCallback(OnResetCallback);
        m_CSVSeparatorInputBox.SetString(m_Input);

    }

    private void CSVSeparatorInputBoxChanged(BaseComponent b, RoutedEventArgs args)
    {
        var v = b.As<TextBox>();

        string s = v.GetText();

        // Typing "ab" keeps "a" and writes it back into the box. If that write raises the change
        // event again, the text is then one character and is stored as it is. An empty box stores
        // an empty string.
        if (s.Length > 1)
        {
            m_Input = s.Remove(1);
            v.SetText(m_Input);
        }
        else
        {
            m_Input = s;
        }
    }
    private void CSVSeparatorInputBoxtest()
    {
        m_Input = m_CSVSeparatorInputBox.GetString();
    }

    public string GetString()
    {
        return m_Input;
    }

    public void SetString(string CSVSeparator)
    {
        m_Input = CSVSeparator;
        m_CSVSeparatorInputBox.SetString(m_Input);
    }
    public void SetEnabled(bool bEnabled)
    {
        m_CSVSeparatorInputBox.SetIsEnabled(bEnabled);
    }
    public void SetResetButtonCallback(BaseButton.ClickDelegate del)
    {
        m_CSVSeparatorInputBox.SetResetButtonCallback(del);
    }
    public void SetResetButtonString(string strName)
    {
        m_CSVSeparatorInputBox.SetResetButtonString(strName);
    }
    public void SetDescription(string strDescription)
    {
        m_CSVSeparatorInputBox.SetDescription(strDescription);
    }

    private UICSVSeparatorInputBox m_CSVSeparatorInputBox;
    private TextBlock m_TextBlock;
    private string m_Input = string.Empty;
}
