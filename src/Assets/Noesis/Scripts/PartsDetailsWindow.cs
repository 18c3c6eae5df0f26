/*
 * Shows the project's parts list in a list window. OpenDialog builds a fresh instance whose Init
 * adds the window to MainWindow, fills its title, description lines and column headers from
 * localized strings, and binds the list to the project's parts list collection. The close button
 * handler unbinds that list and hands the collection back to the main window's parts list element.
 * The window and the scroll registration are held in static fields, so only the most recently
 * opened window is tracked.
 */
using UnityEngine;
using Noesis;
using static GCScrollViewerList;

public class PartsDetailsWindow {
    private ListBox controllerList;
    /// <summary>
    /// Static and shared by every instance, so a second OpenDialog replaces it and CloseDialog then
    /// removes only the newest window.
    /// </summary>
    private static UIListWindow m_UIListWindow;
    private Button m_CloseButton;
    private static ScrollViewerListObject oScrollViewerListObject;
    private string m_ControllerId;
    public PartsDetailsWindow() {

    }
    public static UIListWindow OpenDialog() {
        PartsDetailsWindow Dlg = new PartsDetailsWindow();
        return Dlg.Init();
    }

    public static void CloseDialog() {
        //close the dialog
        MainWindow.RemoveUIElement(m_UIListWindow);
    }
    private UIListWindow Init() {
        m_UIListWindow = new UIListWindow();
        MainWindow.AddUIElement(m_UIListWindow);

        StackPanel bottomPanel = m_UIListWindow.FindName<StackPanel>("bottomPanel");
        bottomPanel.SetVisibility(Visibility.Visible);

        m_CloseButton = m_UIListWindow.FindName<Button>("btnClose");
        m_CloseButton.Click += new BaseButton.ClickDelegate(OnClose);

        TextBlock windowTitle = m_UIListWindow.FindName<TextBlock>("WindowTitle");
        windowTitle.SetText(MainWindow.GetString("PartsDetailsTitleTxt"));
        TextBlock panelLine1 = m_UIListWindow.FindName<TextBlock>("DescriptionLine1");
        panelLine1.SetText(MainWindow.GetString("PartsDetailsText1Txt"));
        TextBlock panelLine2 = m_UIListWindow.FindName<TextBlock>("DescriptionLine2");
        panelLine2.SetText(MainWindow.GetString("PartsDetailsText2Txt"));
        Grid ClientArea = m_UIListWindow.FindName<Grid>("ClientArea");
        ClientArea.SetHorizontalAlignment(HorizontalAlignment.Center);

        // The header element also contains the ListBox, so the column labels and the rows are
        // found in the same element.
        UIPartsDetailsListElement listHeader = new UIPartsDetailsListElement();
        ClientArea.GetChildren().Add(listHeader);

        Label RefHeader = listHeader.FindName<Label>("RefHeader");
        RefHeader.SetContent(MainWindow.GetString("PartsDetailsReferenceTxt"));

        Label NameHeader = listHeader.FindName<Label>("NameHeader");
        NameHeader.SetContent(MainWindow.GetString("PartsDetailsNameTxt"));

        Label QtyHeader = listHeader.FindName<Label>("QtyHeader");
        QtyHeader.SetContent(MainWindow.GetString("PartsDetailsQuantityTxt"));

        TextBlock DescHeader = listHeader.FindName<TextBlock>("DescHeader");
        DescHeader.SetText(MainWindow.GetString("PartsDetailsDescriptionTxt"));
        DescHeader.SetTextWrapping(TextWrapping.NoWrap);

        controllerList = listHeader.FindName<ListBox>("ControllerList");
        // Walks the ListBox's visual tree, expecting its first child to be a Border whose first
        // child is the ScrollViewer, and registers that viewer with MainWindow; the returned entry
        // is kept so OnClose removes that same one.
        oScrollViewerListObject = MainWindow.oScrollViewerList.Add(new ScrollViewerListObject(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(controllerList, 0).As<Border>(), 0).As<ScrollViewer>()));
        controllerList.SetItemsSource(MainWindow.GetInstance().GetProject().GetPartsListCollection());

        return m_UIListWindow;
    }

    private void OnClose(BaseComponent b, RoutedEventArgs args) {
        // Clearing this binding detaches the shared collection from the dialog's list before the
        // same collection is assigned to the main window's element.
        controllerList.SetItemsSource(null);
        MainWindow.GetInstance().GetPartsListUIElement().SetItemsSource(MainWindow.GetInstance().GetProject().GetPartsListCollection());
        MainWindow.oScrollViewerList.Remove(oScrollViewerListObject);
    }
}
