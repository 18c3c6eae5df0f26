/*
 * Dialog for setting how many of each compatible accessory a part gets. OpenDialog builds a new
 * instance whose Init adds a list window to the main window, fills a scroll list with one numeric
 * box per compatible accessory seeded from the current counts, and subscribes the caller's
 * callback. Number changes update an internal count map; OK closes the dialog, shows the guided
 * selection window again and hands the map to the callback, while the close button shuts the
 * guided window too and reports nothing. The window and its scroll-list entry are static, so
 * CloseDialog acts on the most recently opened dialog.
 */
using System.Collections.Generic;
using Noesis;
using UnityEngine;

public class EditAccessorysWindow
{
    /// <summary>
    /// Receives the accessory identifier mapped to a count for every compatible accessory, zero
    /// counts included.
    /// </summary>
    public delegate void OnChangedEvent(Dictionary<string, int> aNewAccessorys);
    public event OnChangedEvent m_OnChanged;
    
    
    private static Noesis.UIListWindow m_UIListWindow;
    private static GCScrollViewerList.ScrollViewerListObject oScrollViewerListObject;
    private Noesis.Button m_OkButton;

    /// <summary>
    /// Holds only accessories compatible with the part; counts for any other accessory in the
    /// incoming map are dropped, so the callback never sees them.
    /// </summary>
    private Dictionary<string, int> m_aAccessorys = new Dictionary<string, int>();

    private ConfigurationBuilder m_ConfigBuilder;

    private string m_strIdentifier;
    private string m_partType;

    /// <summary>
    /// Margin for each numeric box: 120 left, 0 top, 60 right, 30 below.
    /// </summary>
    private Noesis.Thickness m_MainMargin = new Noesis.Thickness(120, 0, 60, 30);

    public static Noesis.UIListWindow OpenDialog(string strIdentifier, Dictionary<string, int> aCurrentAccessorys, OnChangedEvent callbackMethod)
    {
        EditAccessorysWindow dialog = new EditAccessorysWindow();
        return dialog.Init(strIdentifier, aCurrentAccessorys, callbackMethod);
    }

    public static void CloseDialog()
    {
        // Undoes both registrations made in Init.
        MainWindow.RemoveUIElement(m_UIListWindow);
        MainWindow.oScrollViewerList.Remove(oScrollViewerListObject);
    }

    private Noesis.UIListWindow Init(string strIdentifier, Dictionary<string, int> aCurrentAccessorys, OnChangedEvent callbackMethod)
    {
        string locale = MainWindow.GetInstance().GetLocale();
        m_strIdentifier = strIdentifier;

        m_UIListWindow = new Noesis.UIListWindow();
        m_ConfigBuilder = MainWindow.GetInstance().GetConfigBuilder();

        MainWindow.AddUIElement(m_UIListWindow);

        Noesis.Button btnClose = m_UIListWindow.FindName<Noesis.Button>("btnClose");
        // The window's built-in close event is unregistered before OnCloseButton is attached, so
        // that handler decides what closes.
        m_UIListWindow.UnregisterCloseButtonEvent();
        btnClose.Click += OnCloseButton;

        // Make Bottom Panel invisible
        Noesis.StackPanel panelbutton = m_UIListWindow.FindName<Noesis.StackPanel>("bottomPanel");
        panelbutton.SetVisibility(Noesis.Visibility.Collapsed);

        m_OkButton = m_UIListWindow.FindName<Noesis.Button>("btnOK");
        m_OkButton.Click += OnOkay;
        m_OkButton.SetContent(MainWindow.GetString("GlobalOKBtn"));

        Noesis.TextBlock textWindowTitle = m_UIListWindow.FindName<Noesis.TextBlock>("WindowTitle");
        textWindowTitle.SetText(MainWindow.GetString("EditAccessorysHeadlineTxt"));

        Noesis.TextBlock textDescription1 = m_UIListWindow.FindName<Noesis.TextBlock>("DescriptionLine1");
        textDescription1.SetText(MainWindow.GetString("EditAccessorysDesc1Txt"));

        Noesis.TextBlock textDescription2 = m_UIListWindow.FindName<Noesis.TextBlock>("DescriptionLine2");
        textDescription2.SetText(MainWindow.GetString("EditAccessorysDesc2Txt"));

        Noesis.Grid clientArea = m_UIListWindow.FindName<Noesis.Grid>("ClientArea");
        clientArea.SetVerticalAlignment(Noesis.VerticalAlignment.Top);

        // Ein Scrollviewer wird erstellt der auf der clientarea platziert wird
        Noesis.ScrollViewer sc = new Noesis.ScrollViewer();
		// Das StackPanel wird als content des scrollViewer gesetzt
        Noesis.StackPanel panel = new Noesis.StackPanel();
        sc.SetContent(panel);

		// Add the Scrollviewer to the "client area" (Grid in the Window)
        clientArea.GetChildren().Add(sc);
        // The returned entry is kept so CloseDialog can remove the same one.
        oScrollViewerListObject = MainWindow.oScrollViewerList.Add(new GCScrollViewerList.ScrollViewerListObject(sc));


        string currentFamily = string.Empty;

        // Getting the availible items
        m_partType = MainWindow.GetDB().GetTypeOfPart(m_strIdentifier);
        List<DBPart> aAccessorys;
        // Extensions use a dedicated compatibility query; any other part type, including one the
        // database does not know, uses the general query for objects of type "accessory".
        if (m_partType == "extension") 
        {
            aAccessorys = MainWindow.GetDB().GetAllCompatibleAccessoriesForExtension(m_strIdentifier, "accessory");
        }
        else
        {
            aAccessorys = MainWindow.GetDB().GetAllCompatibleObjectsOfType(m_strIdentifier, "accessory");
        }

        for (int i = 0; i < aAccessorys.Count; i++)
        {
            // The query results must all be DBPartAccessory records, or the cast throws.
            DBPartAccessory accessory = (DBPartAccessory)aAccessorys[i];
            // Starts at the current count, or 0 when the part had none of this accessory, so every
            // listed accessory gets a key.
            int nValue = 0;
            if (aCurrentAccessorys.ContainsKey(accessory.Identifier))
            {
                Debug.Log(accessory.Identifier);
                nValue = aCurrentAccessorys[accessory.Identifier];
            }
            m_aAccessorys[accessory.Identifier] = nValue;

            if (accessory.Family != currentFamily)
            {
                // Family header
                currentFamily = accessory.Family;
            }

            string strText = accessory.GetDescription();
            string strId = accessory.Identifier;

            // Each box gets OnItemChanged and the accessory identifier, which matches the keys
            // seeded above.
            new AddConfigNumericBox(panel, OnItemChanged, strText, strId, m_MainMargin, nValue, accessory.Identifier, 830);

        }

        // Subscribed after the list is built; the event belongs to this instance, so each dialog
        // notifies only its own caller.
        m_OnChanged += callbackMethod;

        return m_UIListWindow;
    }

    private void AddHeadLine(string text, Noesis.StackPanel panel)
    {
        Noesis.TextBlock label = new Noesis.TextBlock();
        label.SetMargin(m_MainMargin);
        label.SetText(text);
        label.SetFontWeight(Noesis.FontWeight.Bold);
        label.SetFontSize(36);
        label.SetForeground(MainWindow.GetResources().FindName<Noesis.SolidColorBrush>("ZallanexTextForegroundBrush"));
        panel.GetChildren().Add(label);        
    }

    private void OnItemChanged(string id, int newValue)
    {
        // Ids not seeded in Init are logged and ignored, so the map never gains new keys.
        if (m_aAccessorys.ContainsKey(id))
        {
            m_aAccessorys[id] = newValue;
        }
        else
        {
            Debug.Log("ID not found: " + id);
        }
    }

    private void OnOkay(Noesis.BaseComponent b, Noesis.RoutedEventArgs a)
    {
        // Closes, shows the guided window matching the part type again, then reports.
        CloseDialog();

        if (m_partType == "extension")
        {
            SelectExtensionGuidedWindow.SetUIVisibility(Noesis.Visibility.Visible);
        }
        else
        {
            SelectControllerGuidedWindow.SetUIVisibility(Noesis.Visibility.Visible);
        }

        // The whole map goes back, zero counts included.
        m_OnChanged(m_aAccessorys);
    }

    private void OnCloseButton(Noesis.BaseComponent b, Noesis.RoutedEventArgs a)
    {
        // Closing cancels: the guided window for the part type closes as well and the callback is
        // not called.
        if (m_partType == "extension")
        {
            SelectExtensionGuidedWindow.CloseDialog();
        }
        else
        {
            SelectControllerGuidedWindow.CloseDialog();
        }

        CloseDialog();
    }
}
