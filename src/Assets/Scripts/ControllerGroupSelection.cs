/*
 * One tile in the controller family picker: Init fills a group-selection element with name,
 * description and image and shows a list button, an assistant button, or both. The group name is
 * kept for the click handlers, which close the family dialog and open either the controller list
 * or the guided controller dialog for that group.
 */
using System.Collections.Generic;
using Noesis.Extended;

[Noesis.Extended]
public class ControllerGroupSelection
{
    private Noesis.UIGroupSelectionElement m_UIElement;
    /// <summary>
    /// Group key passed on to the next dialog; the display name shown on the tile is kept
    /// separately by the element.
    /// </summary>
    private string m_GroupName;

    public ControllerGroupSelection()
    {
        m_UIElement = new Noesis.UIGroupSelectionElement();
    }

    public static ControllerGroupSelection Create()
    {
        return new ControllerGroupSelection();
    }

    public void Init(string displayName, string groupName, string description, string imageSource, bool hasList, bool hasAssistant)
    {
        Noesis.Button btn = m_UIElement.FindName<Noesis.Button>("ButtonList");
        // A hidden button gets neither a Click handler nor a label.
        if (hasList == true)
        {
            btn.Click += OnButtonList;
            btn.SetContent(MainWindow.GetString("GroupSelectionSelectListBtn"));
        }
        else
        {
             btn.SetVisibility(Noesis.Visibility.Hidden);
        }

        Noesis.Button btn2 = m_UIElement.FindName<Noesis.Button>("ButtonAssistant");
        if (hasAssistant == true)
        {
            btn2.Click += OnButtonAssistant;
            Noesis.TextBlock txt = m_UIElement.FindName<Noesis.TextBlock>("ButtonAssistantText");
            txt.SetText(MainWindow.GetString("GroupSelectionSelectAssistantBtn"));
        }
        else
        {
            btn2.SetVisibility(Noesis.Visibility.Hidden);
        }

        m_GroupName = groupName;

        m_UIElement.SetGroupName(displayName);
        m_UIElement.SetDescription(description);
        m_UIElement.SetImageSource(imageSource);

    }

    public Noesis.UIGroupSelectionElement GetUIElement()
    {
        return m_UIElement;
    }

    private void OnButtonList(Noesis.BaseComponent b, Noesis.RoutedEventArgs a)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"group", m_GroupName}
        };

        // The family dialog closes before the list opens, so the two are not shown together.
        SelectControllerFamilyWindow.CloseDialog();
        SelectControllerListWindow.OpenDialog(parameters);
    }

    private void OnButtonAssistant(Noesis.BaseComponent b, Noesis.RoutedEventArgs a)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            {"group", m_GroupName}
        };
        
        SelectControllerFamilyWindow.CloseDialog();

        // Passes false and no part, where ConfigurationPart.OnSelectPart passes true and itself.
        SelectControllerGuidedWindow.OpenDialog(parameters, false, null);
    }
}
