/*
 * Opens a list window that shows the database's extension families as selectable tiles, three per
 * row, followed by one extra tile for the cross reference. Rows are created up front for the
 * family count plus one. Each family that passes the controller and island filters then takes the
 * next slot, and the cross reference tile takes the slot after the last family. The window is kept
 * in a static field so CloseDialog removes the latest one.
 */
using Noesis;
using UnityEngine;
using System.Collections.Generic;

public class SelectExtensionFamilyWindow {

    private static UIListWindow m_UIListWindow = null;

    public SelectExtensionFamilyWindow() {
    }

    public static UIListWindow OpenDialog() {
        SelectExtensionFamilyWindow window = new SelectExtensionFamilyWindow();
        return window.Init();
    }

    public static void CloseDialog()
    {
        MainWindow.RemoveUIElement(m_UIListWindow);
    }

    private UIListWindow Init()
    {

        m_UIListWindow = new UIListWindow();
        MainWindow.AddUIElement(m_UIListWindow);

        //Set dialog title
        TextBlock lblTitle = m_UIListWindow.FindName<TextBlock>("WindowTitle");
        lblTitle.SetText(MainWindow.GetString("SelectExtensionFamilyWindowTitleTxt"));

        //Set dialog description line 1
        TextBlock lblDescripton1 = m_UIListWindow.FindName<TextBlock>("DescriptionLine1");
        lblDescripton1.SetText(MainWindow.GetString("SelectExtensionFamilyDescriptionLine1Txt"));

        TextBlock lblDescripton2 = m_UIListWindow.FindName<TextBlock>("DescriptionLine2");
        lblDescripton2.SetText(MainWindow.GetString("SelectExtensionFamilyDescriptionLine2Txt"));

        StackPanel BottomPanel = m_UIListWindow.FindName<StackPanel>("bottomPanel");
        Button btnBack = BottomPanel.FindName<Button>("btnBack");
        btnBack.SetVisibility(Visibility.Visible);

        Grid ClientArea = m_UIListWindow.FindName<Grid>("ClientArea");
        ClientArea.SetHorizontalAlignment(HorizontalAlignment.Center);

        //preparation of the flow list with the free extension families
        StackPanel ButtonPanel = new StackPanel();
        ClientArea.GetChildren().Add(ButtonPanel);

        List<DBPart> availableExtensionFamilies = MainWindow.GetDB().GetAllPartsOfType("extensionFamily");
        // The count covers every family before filtering, plus one for the cross reference tile,
        // so there are always enough rows; 5 families give 6 entries and 2 rows, and filtered
        // families can leave the last row empty.
        int numberOfEntriesInList = availableExtensionFamilies.Count;
        // add one for the cross reference
        numberOfEntriesInList++;

        //calculate how many rows we need for the vertical stack panel
        int RowCount = Mathf.CeilToInt(numberOfEntriesInList / 3.0f);
        //create stack panels for that much rows
        //add them to the vertical list
        List<StackPanel> horizontalList = new List<StackPanel>();
        for (uint i = 0; i < RowCount; i++)
        {
            StackPanel h = new StackPanel();
            h.SetOrientation(Orientation.Horizontal);
            h.SetMargin(new Thickness(0, 0, 0, 20));

            ButtonPanel.GetChildren().Add(h);
            horizontalList.Add(h);
        }

        string UIXLanguageID = MainWindow.GetInstance().GetLocale();

        //fetch current configuration controller's identifier
        Configuration CurrentConfig = MainWindow.GetInstance().GetProject().GetCurrentConfiguration();
        string controllerIdentifier = CurrentConfig.getControllerName();
        DBPartController existingController = MainWindow.GetDB().GetPartByIdentifier(controllerIdentifier) as DBPartController;

        //for each row
        //add a certain amount of extension groups
        int index = 0;
        foreach (DBPart extensionFamily in availableExtensionFamilies)
        {
            bool addFamily = true;
            // TM4 is left out when the current controller's family is M221 or M221 book, and TM2
            // is left out when the configuration has more than one island.
            if (existingController.Family == "M221" || existingController.Family == "M221 book")
            {
                if (extensionFamily.Identifier == "TM4")
                {
                    addFamily = false;
                }
            }
            if ( (CurrentConfig.GetIslandCount() > 1) && (extensionFamily.Identifier == "TM2"))
            {
                addFamily = false;
            }
            if (addFamily)
            {
                //determine the row id
                int horizontalPanel = Mathf.FloorToInt(index / 3);
                // index counts only added tiles, and the integer division happens before
                // FloorToInt, so tile n goes in row n / 3; for example, the fourth tile (index 3)
                // starts row 1.
                ExtensionGroupSelection thisselect = ExtensionGroupSelection.Create();
                horizontalList[horizontalPanel].GetChildren().Add(thisselect.GetUIElement());
                thisselect.Init(extensionFamily.GetDisplayName(), extensionFamily.Identifier, extensionFamily.GetDescription(), extensionFamily.Dialogimg, true, true);

                index++;
            }
        }

        // add the cross reference itemView
        {
            // This DBPart only carries the cross reference's description, display name and image
            // values, so the tile can use the same display calls as the real families.
            DBPart extensionFamily = new DBPart();
            extensionFamily.Description = "description.crossref";
            extensionFamily.DisplayName = "display.crossref";
            extensionFamily.Dialogimg = "CrossRef";

            // Placed in the slot right after the last added family.
            int horizontalPanel = Mathf.FloorToInt(index / 3);
            CrossRefExtensionGroupSelection thisselect = CrossRefExtensionGroupSelection.Create();
            horizontalList[horizontalPanel].GetChildren().Add(thisselect.GetUIElement());
            thisselect.Init(extensionFamily.GetDisplayName(), extensionFamily.Identifier, extensionFamily.GetDescription(), extensionFamily.Dialogimg, false, true);

            index++;
        }
        return m_UIListWindow;
    }

}
