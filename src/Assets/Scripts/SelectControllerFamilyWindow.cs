/*
 * Builds and shows a dialog in which the user picks a controller family. It creates a
 * UIListWindow, registers it with MainWindow and fills the title and description texts from
 * localized strings. It then lays out one selection tile per controller-family part from the
 * database, plus a cross-reference tile and an assistant tile, three tiles per row. The window is
 * held in a static field so that the static CloseDialog can remove it later. Opening a second
 * dialog overwrites that field, so CloseDialog removes only the most recent window.
 */
using System;
using System.Collections.Generic;
using Noesis;
using UnityEngine;

public class SelectControllerFamilyWindow
{    
    #region Public
    public static UIListWindow OpenDialog()
    {
        SelectControllerFamilyWindow window = new SelectControllerFamilyWindow();
        // Init stores the new window in the shared static field before returning it, which is what
        // later lets CloseDialog find it.
        return window.Init();
    }
    public static void CloseDialog()
    {       
        // The field stays null until OpenDialog has run at least once.
        MainWindow.RemoveUIElement(m_UIListWindow);
    }
    #endregion Public

    #region Internal

    UIListWindow Init()
    {
        m_UIListWindow = new UIListWindow();
        MainWindow.AddUIElement(m_UIListWindow);

        Button btnBack = m_UIListWindow.FindName<Button>("btnBack");
        btnBack.SetVisibility(Noesis.Visibility.Visible);

        TextBlock title = m_UIListWindow.FindName<TextBlock>("WindowTitle");
        title.SetText(MainWindow.GetString("SelectControllerFamilyWindowTitleTxt"));
        TextBlock descriptionLine1 = m_UIListWindow.FindName<TextBlock>("DescriptionLine1");
        descriptionLine1.SetText(MainWindow.GetString("SelectControllerFamilyDescriptionLine1Txt"));
        TextBlock descriptionLine2 = m_UIListWindow.FindName<TextBlock>("DescriptionLine2");
        descriptionLine2.SetText(MainWindow.GetString("SelectControllerFamilyDescriptionLine2Txt"));

        Noesis.Grid clientArea = m_UIListWindow.FindName<Noesis.Grid>("ClientArea");
        clientArea.SetHorizontalAlignment(HorizontalAlignment.Center);

        StackPanel MainStackPanel = new StackPanel();
        clientArea.GetChildren().Add(MainStackPanel);

        List<DBPart> parts = MainWindow.GetDB().GetAllPartsOfType("controllerFamily");

        int partCount = parts.Count;
        // The two extra tiles are counted here so that the row count below leaves room for them.
        partCount = partCount + 2; // crossref + assistant

        // For example, 4 parts give 6 tiles and ceil(6 / 3) = 2 rows, while 0 parts give 2 tiles
        // and 1 row.
        int numRows = Mathf.CeilToInt(partCount / 3.0f);

        List<StackPanel> lineStackPanels = new List<StackPanel>();

        for (int i = 0; i < numRows; ++i)
        {
            StackPanel s = new StackPanel();
            s.SetOrientation(Orientation.Horizontal);
            s.SetMargin(new Thickness(0, 0, 0, 10));
            MainStackPanel.GetChildren().Add(s);
            lineStackPanels.Add(s);
        }

        String currentLocale = MainWindow.GetInstance().GetLocale();

        int controllerIdx = 0;
        foreach(DBPart p in parts)
        {
            // Integer division already rounds down, so index 4 lands in row 1, and each row fills
            // left to right before the next.
            int row = Mathf.FloorToInt(controllerIdx / 3);
            ControllerGroupSelection controllerUIElement = ControllerGroupSelection.Create();
            lineStackPanels[row].GetChildren().Add(controllerUIElement.GetUIElement());

            controllerUIElement.Init(p.GetDisplayName(),
                        p.Identifier,
                        p.GetDescription(),
                        p.Dialogimg,
                        true, true);

            controllerIdx++;
        }

        {
            // This entry is built in code rather than read from the database, and its Identifier
            // is never assigned here.
            DBPart p = new DBPart();
            p.Description = "description.crossref";
            p.DisplayName = "display.crossref";
            p.Dialogimg = "CrossRef";

            // The index here equals parts.Count, so with 4 parts this tile takes row 1.
            int row = Mathf.FloorToInt(controllerIdx / 3);
            CrossRefControllerGroupSelection controllerUIElement = CrossRefControllerGroupSelection.Create();
            lineStackPanels[row].GetChildren().Add(controllerUIElement.GetUIElement());

            controllerUIElement.Init(p.GetDisplayName(),
                        p.Identifier,
                        p.GetDescription(),
                        p.Dialogimg,
                        false, true);

            controllerIdx++;
        }

        {
            DBPart p = new DBPart();
            p.Description = "description.assistant";
            p.DisplayName = "display.assistant";
            p.Dialogimg = "Assistant";

            // The index is now parts.Count + 1, the last slot that the row count reserved.
            int row = Mathf.FloorToInt(controllerIdx / 3);
            AssistantControllerGroupSelection controllerUIElement = AssistantControllerGroupSelection.Create();
            lineStackPanels[row].GetChildren().Add(controllerUIElement.GetUIElement());

            controllerUIElement.Init(p.GetDisplayName(),
                        p.Identifier,
                        p.GetDescription(),
                        p.Dialogimg,
                        false, true);
        }

        return m_UIListWindow;

    }
    #endregion Internal
    
    /// <summary>
    /// This field is shared by all instances, and it links OpenDialog to CloseDialog.
    /// </summary>
    static private UIListWindow m_UIListWindow = null;   
    
};
