/*
 * Wraps one group-selection tile with a name, description, image and up to two buttons. Init must
 * run after construction to fill the tile. Each button gets its handler and label only when its
 * flag is set and is hidden otherwise. The Assistant button closes controller family selection and
 * opens the first page of the add-configuration wizard.
 */
using UnityEngine;
using Noesis;

[Noesis.Extended]
public class AssistantControllerGroupSelection
{
    private UIGroupSelectionElement m_UIElement; 
    private string m_GroupName;

    public AssistantControllerGroupSelection()
    {
        m_UIElement = new UIGroupSelectionElement();
    }

    public static AssistantControllerGroupSelection Create()
    {
        return new AssistantControllerGroupSelection();
    }

    public void Init(string displayName, string groupName, string description, string imageSource, bool hasList, bool hasAssistant)
    {
        Noesis.Button buttonList = m_UIElement.FindName<Noesis.Button>("ButtonList");

        if (hasList)
        {
            buttonList.Click += OnButtonList;
            buttonList.SetContent(MainWindow.GetString("GroupSelectionSelectListBtn"));
        }
        else
            buttonList.SetVisibility(Visibility.Hidden);        

        // Assistant
        Noesis.Button buttonAssistant = m_UIElement.FindName<Noesis.Button>("ButtonAssistant");

        if (hasAssistant)
        {
            buttonAssistant.Click += OnButtonAssistant;

            Noesis.TextBlock assistantText = m_UIElement.FindName<Noesis.TextBlock>("ButtonAssistantText");
            assistantText.SetText(MainWindow.GetString("GroupSelectionSelectAssistantBtn"));
        }
        else
            buttonAssistant.SetVisibility(Visibility.Hidden);

        // The group name is stored apart from the displayed name; only displayName is shown on the
        // tile.
        m_GroupName = groupName;
        m_UIElement.SetGroupName(displayName);
        m_UIElement.SetDescription(description);

        m_UIElement.SetImageSource(imageSource);
    }

    public UIGroupSelectionElement GetUIElement()
    {
        return m_UIElement;
    }

    public void OnButtonList(BaseComponent b, RoutedEventArgs a)
    {
    }

    public void OnButtonAssistant(BaseComponent b, RoutedEventArgs a)
    {
        SelectControllerFamilyWindow.CloseDialog();
        AddConfigurationWindow.OpenDialog();
    }
}
