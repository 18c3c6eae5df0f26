/*
 * Builds the second add-configuration page as a UIListWindow added to the main window. It shows
 * one selection card for each controller family that has configurations available, laid out in
 * horizontal rows of three. The window is kept in a static field so the static CloseDialog can
 * remove it. Back closes this page and shows the first wizard page again, while the close button
 * shuts down both pages.
 */
using Noesis;
using System.Collections.Generic;
using UnityEngine;

public class AddConfigurationPg2Window
{
    static UIListWindow m_UIListWindow;

    public AddConfigurationPg2Window() { }

    public static UIListWindow OpenDialog()
    {
        AddConfigurationPg2Window dlg = new AddConfigurationPg2Window();
        return dlg.Init();
    }
    public static void CloseDialog()
    {
        MainWindow.RemoveUIElement(m_UIListWindow);
    }
    /// <summary>
    /// Each call creates and adds a new window and replaces whatever m_UIListWindow referred to
    /// before.
    /// </summary>
    UIListWindow Init()
    {
        // instantiate the wizard window markup
        m_UIListWindow = new UIListWindow();
        MainWindow.AddUIElement(m_UIListWindow);

        // customize buttons
        StackPanel bottomPanel = m_UIListWindow.FindName("bottomPanel") as StackPanel;
        bottomPanel.SetVisibility(Visibility.Visible);
        bottomPanel.SetHorizontalAlignment(HorizontalAlignment.Left);

        Button buttonOk = bottomPanel.FindName("btnOK") as Button;
        buttonOk.SetVisibility(Visibility.Collapsed);
        Button buttonBack = bottomPanel.FindName("btnBack") as Button;
        buttonBack.SetVisibility(Visibility.Visible);
        buttonBack.SetContent(MainWindow.GetString("GlobalnBackBtn"));
        buttonBack.Click += OnButtonBack;

        Button buttonClose = m_UIListWindow.FindName("btnClose") as Button;
        // The default close handling is detached so that this page's close button also closes the
        // first page through OnCloseButton.
        m_UIListWindow.UnregisterCloseButtonEvent();
        buttonClose.Click += OnCloseButton;

        Noesis.TextBlock windowTitle = m_UIListWindow.FindName("WindowTitle") as TextBlock;
        windowTitle.SetText(MainWindow.GetString("AddConfiguration2HeadlineTxt"));
        Noesis.TextBlock descriptionLine1 = m_UIListWindow.FindName("DescriptionLine1") as TextBlock;
        descriptionLine1.SetText(MainWindow.GetString("AddConfiguration2Desc1Txt"));
        Noesis.TextBlock descriptionLine2 = m_UIListWindow.FindName("DescriptionLine2") as TextBlock;
        descriptionLine2.SetText(MainWindow.GetString("AddConfiguration2Desc2Txt"));
        Noesis.Grid clientPanel = m_UIListWindow.FindName("ClientArea") as Noesis.Grid;
        clientPanel.SetHorizontalAlignment(HorizontalAlignment.Center);
        Noesis.StackPanel containerPanel = new Noesis.StackPanel();
        clientPanel.GetChildren().Add(containerPanel);

        // get all controllerFamily
        List<DBPart> controllerFamilyParts = MainWindow.GetDB().GetAllPartsOfType("controllerFamily");
        // create splittedList
        int count = controllerFamilyParts.Count;
        const int columns = 3;
        // The row count covers every family part, including those skipped later; for example, 7
        // parts give ceil(7 / 3.0) = 3 rows.
        int rows = Mathf.CeilToInt(count / (float)columns);
        List<StackPanel> containerList = new List<StackPanel>();
        for (int i= 0; i < rows; ++i)
        {
            // create Rows
            StackPanel container = new StackPanel();
            container.SetOrientation(Orientation.Horizontal);
            container.SetMargin(new Noesis.Thickness(0, 0, 0, 10));
            containerPanel.GetChildren().Add(container);
            containerList.Add(container);
        }

        // select all built configurations
        // create ControllerSelectionAddConfig for each controllerFamily
        string locale = MainWindow.GetInstance().GetLocale();
        ConfigurationBuilder configs = MainWindow.GetInstance().GetConfigBuilder();
        int placedCount = 0;
        foreach (DBPart controllerFamilyPart in controllerFamilyParts)
        {
            // The row comes from placedCount rather than the loop position, so skipped families
            // leave no gaps: the fifth placed card (placedCount 4) goes into row 4 / 3 = 1.
            int currentRow = Mathf.FloorToInt(placedCount / columns);
            if (configs.IsConfigurationsAvailable(controllerFamilyPart.Identifier))
            {
                ControllerSelectionAddConfig controllerSelection = ControllerSelectionAddConfig.Create();
                containerList[currentRow].GetChildren().Add(controllerSelection.GetUIElement());
                controllerSelection.Init(controllerFamilyPart.GetDisplayName(), controllerFamilyPart.Identifier, controllerFamilyPart.GetDescription(), controllerFamilyPart.Dialogimg);
                placedCount++;
            }
        }

        return m_UIListWindow;
    }

    private void OnButtonBack(BaseComponent b, RoutedEventArgs a)
    {
        // Only this page is removed, and the first page is shown again rather than rebuilt.
        CloseDialog();
        AddConfigurationWindow.SetUIVisibility(Visibility.Visible);
    }

    private void OnCloseButton(BaseComponent b, RoutedEventArgs a)
    {
        // The first page is closed before this one, so both windows are removed from the main
        // window.
        AddConfigurationWindow.CloseDialog();
        CloseDialog();
    }
}
