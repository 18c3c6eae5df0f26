/*
 * Wraps a UINumericInput for a wizard page. The constructor adds it to the panel, applies the
 * optional margin, prefix and description width, and sets the starting value. Each change the
 * inner control reports is cached and then forwarded to the caller's OnUpdateEvent along with the
 * control id.
 */
using Noesis;

public class AddConfigNumericBox
{
    private bool m_bLogged = false;
    private UINumericInput m_NumericInput;
    private string m_id;

    public AddConfigNumericBox(StackPanel containerElement, OnUpdateEvent callbackMethod, string description, string controllID, Thickness margin = null, int nValue = 0, string prefix = null, float descWidth = -1)
    {
        m_NumericInput = new UINumericInput();
        containerElement.GetChildren().Add(m_NumericInput);

        if (margin != null)
        {
            m_NumericInput.SetMargin(margin);
        }

        m_NumericInput.SetDescription(description);
        m_NumericInput.SetDescriptionTextWrap(TextWrapping.Wrap);
        m_id = controllID;
        m_NumericInput.m_OnUpdate += NumericBoxChanged;
        m_OnUpdate += callbackMethod;
        m_input = nValue;
        m_NumericInput.SetValue(m_input);
        if(prefix != null)
        {
            m_NumericInput.SetPrefix(prefix);
        }
        // -1 means the control keeps its own description width; any other value, including 0, is
        // applied.
        if(descWidth != -1f)
        {
            m_NumericInput.SetDescriptionWidth(descWidth);
        }
    }

    /// <summary>
    /// The initializer runs before the constructor body, which replaces -1 with nValue, so GetValue
    /// returns nValue until the control reports a change.
    /// </summary>
    private int m_input = -1;

    public delegate void OnUpdateEvent(string id, int newValue);
    public event OnUpdateEvent m_OnUpdate;

    void NumericBoxChanged()
    {
        m_input = m_NumericInput.GetValue();
        m_OnUpdate.Invoke(m_id, m_input);
    }

    public int GetValue()
    {
        return m_input;
    }

    public void SetEnabled(bool bEnabled)
    {
        m_NumericInput.SetIsEnabled(bEnabled);
    }
}
