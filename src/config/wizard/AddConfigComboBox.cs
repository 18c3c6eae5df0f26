/*
 * Wraps a UIComboboxInput for a wizard page. The constructor adds it to the given panel, fills it
 * with items and an initial selection, and forwards later selection changes to the caller's
 * OnUpdateEvent along with the control id, so one handler can serve several controls. While the
 * dropdown's toggle button is checked, the wizard's scroller is switched off, and it is switched
 * back on when the button is unchecked.
 */
using Noesis;
using System.Collections.Generic;

public class AddConfigComboBox
{
    private bool m_bLogged = false;
    private UIComboboxInput m_ComboBox;
    private string m_id;
    private static GCScrollViewerList.ScrollViewerListObject oScrollViewerListObject;
    private bool m_UCanTurnOn;

    public AddConfigComboBox(StackPanel containerElement, List<string> comboItems, OnUpdateEvent callbackMethod, string description, string controllID, Thickness margin = null, int selectedIndex = 0)
    {
        m_id = controllID;
        m_ComboBox = new UIComboboxInput();
        containerElement.GetChildren().Add(m_ComboBox);

        if (margin != null)
        {
            m_ComboBox.SetMargin(margin);
        }

        m_ComboBox.SetDescription(description);
        m_ComboBox.AddItems(comboItems);
        m_ComboBox.SetSelectedIndex(selectedIndex);
        m_OnUpdate = callbackMethod;
        // The initial index is set before the selection callback is attached, so the selection
        // made while building the control is not reported through m_OnUpdate.
        m_ComboBox.SetCallback(HandleCmbSelectionChanged);
        ToggleButton comboBoxButton = m_ComboBox.GetComboBoxToggleButton();
        comboBoxButton.Unchecked += HandleCmbInActiveCallback;
        comboBoxButton.Checked += HandleCmbActiveCallback;
        m_ComboBox.SetComboboxWidth(1008f);
    }

    public delegate void OnUpdateEvent(string id, int newValue);
    public event OnUpdateEvent m_OnUpdate;

    void HandleCmbActiveCallback(BaseComponent arg0, RoutedEventArgs arg1)
    {
        AddConfigurationWindow.EnableScroller(false);
    }
    void HandleCmbInActiveCallback(BaseComponent arg0, RoutedEventArgs arg1)
    {
        AddConfigurationWindow.EnableScroller(true);
    }
    private void HandleCmbSelectionChanged(BaseComponent arg0, SelectionChangedEventArgs arg1)
    {
        m_OnUpdate.Invoke(m_id, GetSelectedIndex());
    }

    public int GetSelectedIndex()
    {
        return m_ComboBox.GetSelectedIndex();
    }

    /// <summary>
    /// Resets the control to the first entry, which is the same index the constructor uses when
    /// selectedIndex is omitted.
    /// </summary>
    public void SetDefault()
    {
        m_ComboBox.SetSelectedIndex(0);
    }

    public void SetEnabled(bool bEnabled)
    {
        m_ComboBox.SetIsEnabled(bEnabled);
    }
}
