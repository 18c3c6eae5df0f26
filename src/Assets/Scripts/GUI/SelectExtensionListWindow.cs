/*
 * Dialog that lists the extensions of one family for the current configuration and adds the chosen
 * one to it. OpenDialog creates an instance, and Init builds a UIListWindow, fills a controller
 * list element with the family's extensions and wires the buttons and list events. The family list
 * is narrowed by the local offer, TM3XREC1 is dropped, and TM3XTRA1 is dropped when the
 * configuration already has a TM2 extension. The window and the scroll viewer registration sit in
 * static fields, so CloseDialog and OnClose act on the dialog opened last. OK, double-click, Back
 * and Close all unregister the scroll viewer; OK, double-click and Back also remove the window.
 */
using Noesis;
using Noesis.Extended;
using System.Collections.Generic;

public class SelectExtensionListWindow
{
    /// <summary>
    /// Static, so CloseDialog reaches the window without an instance; opening a second dialog
    /// overwrites it, and CloseDialog then removes only the newer window.
    /// </summary>
    private static UIListWindow m_UIListWindow = null;
    private Button m_OkButton = null;
    private Button m_CloseButton = null;
    private static GCScrollViewerList.ScrollViewerListObject  oScrollViewerListObject = null;
    /// <summary>
    /// Identifier of the selected row, null while no row is selected; OnAddExtension adds the part
    /// it names.
    /// </summary>
    private string m_ExtensionId = null;

    public SelectExtensionListWindow()
    {
    }
    public static UIListWindow OpenDialog(Dictionary<string, object> data)
    {
        SelectExtensionListWindow extensionListWindow = new SelectExtensionListWindow();
        // data must hold the family name under "group": a missing key throws KeyNotFoundException,
        // and a value that is not a string gives a null name.
        return extensionListWindow.Init(data["group"] as string);
    }

    public static void CloseDialog()
    {
        MainWindow.RemoveUIElement(m_UIListWindow);
    }

    private UIListWindow Init(string groupName)
    {
        // Initialization of window UI
        m_UIListWindow = new UIListWindow();

        // Add default/behind/front
        MainWindow.AddUIElement(m_UIListWindow);
        StackPanel bottomPanel = m_UIListWindow.FindName<StackPanel>("bottomPanel");
        bottomPanel.SetVisibility(Visibility.Visible);

        // Obtain all buttons and fields
        m_OkButton = m_UIListWindow.FindName<Button>("btnOK");
        m_OkButton.SetContent(MainWindow.GetString("GlobalOKBtn"));
        // OK stays disabled until OnSelectExtension sees a selected row.
        m_OkButton.SetIsEnabled(false);
        m_OkButton.Click += new BaseButton.ClickDelegate(OnAddExtension);
        m_CloseButton = m_UIListWindow.FindName<Button>("btnClose");
        // UIListWindow's constructor has already hooked its own handler, which removes the window;
        // this handler only adds removing the scroll viewer registration.
        m_CloseButton.Click += new BaseButton.ClickDelegate(OnClose);
        Button btnBack = bottomPanel.FindName<Button>("btnBack");
        btnBack.SetVisibility(Visibility.Visible);
        btnBack.SetContent(MainWindow.GetString("GlobalnBackBtn"));
        btnBack.Click += new BaseButton.ClickDelegate(OnButtonBack);

        TextBlock title = m_UIListWindow.FindName<TextBlock>("WindowTitle");
        title.SetText(MainWindow.GetString("SelectExtensionListWindowTitleTxt"));
        TextBlock description1 = m_UIListWindow.FindName<TextBlock>("DescriptionLine1");
        description1.SetText(MainWindow.GetString("SelectExtensionListDescriptionLine1Txt"));
        TextBlock description2 = m_UIListWindow.FindName<TextBlock>("DescriptionLine2");
        description2.SetText(MainWindow.GetString("SelectExtensionListDescriptionLine2Txt"));

        // the controller list element with the columns an extension has: identifier, description and connector
        Grid clientArea = m_UIListWindow.FindName<Grid>("ClientArea");
        UIControllerListElement listItem = new UIControllerListElement();
        clientArea.GetChildren().Add(listItem);

        Label refIdentifier = listItem.FindName<Label>("RefIdentifier");
        refIdentifier.SetContent(MainWindow.GetString("SelectControllerListIdentifierTxt"));
        Label refDescription = listItem.FindName<Label>("RefDescription_logicio");
        refDescription.SetContent(MainWindow.GetString("SelectExtensionGuidedDescriptionTxt"));
        Label refConnector = listItem.FindName<Label>("RefConnector");
        refConnector.SetContent(MainWindow.GetString("SelectExtensionGuidedConnectionTxt"));
        // Columns that a controller list shows but an extension has no value for are collapsed.
        listItem.FindName<Label>("RefSupplyvoltage").SetVisibility(Visibility.Collapsed);
        listItem.FindName<Label>("RefDescription_communication").SetVisibility(Visibility.Collapsed);
        listItem.FindName<Label>("RefCartridgeslots").SetVisibility(Visibility.Collapsed);

        Collection extensionList = new Collection();
        ListBox listBox = listItem.FindName<ListBox>("ControllerList");
        // Reaches the ListBox's ScrollViewer through its template, a Border whose first child is
        // the ScrollViewer, and registers it with the main window's scroll viewer list; the
        // template must already be applied. OnClose removes this registration.
        oScrollViewerListObject= MainWindow.oScrollViewerList.Add(
            new GCScrollViewerList.ScrollViewerListObject(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(listBox, 0).As<Border>(), 0).As<ScrollViewer>())
        );
        // The collection is bound while still empty; the rows added to it below still show in the
        // list.
        listBox.SetItemsSource(extensionList);
        listBox.SetSelectionMode(SelectionMode.Single);

        List<DBPartExtension> usableExtensions = MainWindow.GetDB().GetAllExtensionOfFamily(groupName);
        usableExtensions = MainWindow.GetDB().FilterExtensionsByLocalOffer(usableExtensions, MainWindow.GetInstance().GetOffer());
        // the receiver comes only with the transmitter, the transmitter not into an island with TM2
        usableExtensions.RemoveAll(x => x.Identifier == "TM3XREC1");
        if (MainWindow.GetInstance().GetProject().GetCurrentConfiguration().ContainsExtensionWithBusType("TM2"))
        {
            usableExtensions.RemoveAll(x => x.Identifier == "TM3XTRA1");
        }
        foreach (DBPartExtension extension in usableExtensions)
        {
            // Each row fills only the identifier, description and connector fields, matching the
            // three columns left visible.
            ControllerListElement oBaseListElement = new ControllerListElement();
            oBaseListElement.Identifier = extension.Identifier;
            oBaseListElement.Description_logicio = extension.GetDescription();
            oBaseListElement.Connector = extension.GetConnector();
            extensionList.Add(oBaseListElement);
        }

        // User interaction events
        listBox.SelectionChanged += OnSelectExtension;
        listBox.MouseDoubleClick += OnDoubleClickExtension;

        return m_UIListWindow;
    }

    private void OnSelectExtension(BaseComponent b, Noesis.SelectionChangedEventArgs args)
    {
        ListBox listBox = b.As<ListBox>();
        // Resets first, so an empty selection (index -1) leaves OK disabled and no identifier
        // stored.
        m_OkButton.SetIsEnabled(false);
        m_ExtensionId = null;
        if (listBox.GetSelectedIndex() != -1)
        {
            m_OkButton.SetIsEnabled(true);
            m_ExtensionId = listBox.GetSelectedItem().As<ControllerListElement>().Identifier;
        }
    }

    private void OnDoubleClickExtension(BaseComponent b, Noesis.MouseButtonEventArgs args)
    {
        ListBox listBox = b.As<ListBox>();
        // A double-click adds the part at once, without OK; with nothing selected it only clears
        // the identifier.
        m_ExtensionId = null;
        if (listBox.GetSelectedIndex() != -1)
        {
            m_ExtensionId = listBox.GetSelectedItem().As<ControllerListElement>().Identifier;
            OnAddExtension(null, null);
        }
    }

    private void OnAddExtension(BaseComponent b, RoutedEventArgs args)
    {
        // Unregisters the scroll viewer and removes the window before adding the part to the
        // current configuration. OK and double-click both call this only with a row selected, so
        // m_ExtensionId is set.
        OnClose(null, null);
        CloseDialog();
        MainWindow.GetInstance().GetProject().AddPartToCurrentConfig(m_ExtensionId);
    }

    private void OnClose(BaseComponent b, RoutedEventArgs args)
    {
        // Removes only the scroll viewer registration; the window itself goes through
        // UIListWindow's close handler or CloseDialog.
        MainWindow.oScrollViewerList.Remove(oScrollViewerListObject);
    }

    private void OnButtonBack(BaseComponent b, RoutedEventArgs a)
    {
        // After tearing down this dialog, Back opens the family selection dialog again.
        OnClose(null, null);
        CloseDialog();
        SelectExtensionFamilyWindow.OpenDialog();
    }
}
