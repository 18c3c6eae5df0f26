/// <summary>
/// Tile in the add-configuration flow: Init shows only the list button, relabelled for adding, and
/// hides the assistant button. Clicking it closes both add-configuration dialogs and asks the main
/// window's configuration builder to insert a configuration for the stored group name.
/// </summary>
[Noesis.Extended]
public class ControllerSelectionAddConfig
{
    private Noesis.UIGroupSelectionElement m_UIElement;
    private string m_GroupName;

    public ControllerSelectionAddConfig()
    {
        m_UIElement = new Noesis.UIGroupSelectionElement();
    }

    public static ControllerSelectionAddConfig Create()
    {
        return new ControllerSelectionAddConfig();
    }

    public void Init(string displayName, string groupName, string description, string imageSource)
    {
        // Group key later handed to InsertConfiguration; displayName is only shown on the tile.
        m_GroupName = groupName;

        Noesis.Button btn = m_UIElement.FindName<Noesis.Button>("ButtonList");
        btn.Click += OnButtonSelect;
        btn.SetContent(MainWindow.GetString("AddConfiguration2ControllerBtn"));

        Noesis.Button btn2 = m_UIElement.FindName<Noesis.Button>("ButtonAssistant");
        btn2.SetVisibility(Noesis.Visibility.Hidden);

        m_UIElement.SetGroupName(displayName);
        m_UIElement.SetDescription(description);
        m_UIElement.SetImageSource(imageSource);

    }

    public Noesis.UIGroupSelectionElement GetUIElement()
    {
        return m_UIElement;
    }

    private void OnButtonSelect(Noesis.BaseComponent b, Noesis.RoutedEventArgs a)
    {
        // Both dialogs close before the insert runs.
        AddConfigurationPg2Window.CloseDialog();
        AddConfigurationWindow.CloseDialog();
        MainWindow.GetInstance().GetConfigBuilder().InsertConfiguration(m_GroupName);
    }
}
