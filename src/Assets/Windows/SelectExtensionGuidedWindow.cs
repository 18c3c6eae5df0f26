/*
 * Runs a guided dialog for picking one extension of a family by narrowing three combo boxes
 * (category, description, connector), either to add it to the current configuration or to change
 * or delete an existing part. OpenDialog creates an instance, and Init wires the buttons, fills
 * the boxes and, in change mode, preselects the part's current values. Every box change calls
 * UpdateComboboxData, which refilters the family's offered extensions, refills each box with the
 * values still reachable from the locked boxes, and uses CheckForValidExtension to enable OK only
 * when exactly one extension matches; that match's identifier is kept in m_ExtensionId. The OK,
 * reset, back and delete handlers act on that identifier, m_oPart and the accessory map, while
 * CloseDialog and SetUIVisibility reach the window through a static field set by the latest Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Noesis;

public class SelectExtensionGuidedWindow
{
    /// <summary>
    /// Identifier of the single extension that matches the three selections. Only
    /// CheckForValidExtension sets it, and only when exactly one extension matches, so it keeps its
    /// last value otherwise; while empty, UpdatePartHeadline leaves the identifier out of the
    /// headline.
    /// </summary>
    string m_ExtensionId = string.Empty;
    /// <summary>
    /// Static, so every instance shares it: each Init overwrites it, and the static CloseDialog and
    /// SetUIVisibility act on the window created most recently.
    /// </summary>
    static UIListWindow                     m_UIListWindow;
    string                                  m_GroupName;
    Button                                  m_OkButton;
    Button                                  m_ResetButton;
    Button                                  m_DeleteButton;
    CheckBox                                m_CheckBox;
    /// <summary>
    /// When true, OnAddExtension leaves the dialog open after adding, so another extension can be
    /// picked; it can only become true through the checkbox shown in add mode.
    /// </summary>
    bool                                    m_bKeepOpen;

    /// <summary>
    /// Current selections of the three boxes. UpdateComboboxData and
    /// AdjustComboboxesToMatchingDevice write them, and the filter methods compare each extension's
    /// properties against them.
    /// </summary>
    string                                  m_Category;
    string                                  m_Description;
    string                                  m_Connector;
    TextBlock                               m_AccessoryUI;

    bool                                    m_bChangeMode;
    /// <summary>
    /// Part being changed or deleted; set only when a part is passed, and the change-mode handlers
    /// read it.
    /// </summary>
    ConfigurationPart                       m_oPart;
    /// <summary>
    /// Identifier of the part being changed, or the localized unknown-part text when the part's
    /// device is unknown; stays null in add mode.
    /// </summary>
    string                                  m_strIdentifier;

    /// <summary>
    /// Keyed by the literal strings "category", "description" and "connector". Several methods
    /// index these keys directly, so those methods need Init to have added all three boxes, which
    /// it does not do for an unknown device.
    /// </summary>
    Dictionary<string, GuidedSelectionElement> m_DataBoxes =
        new Dictionary<string, GuidedSelectionElement>();

    /// <summary>
    /// Accessory identifier to quantity being edited. It is loaded from m_oPart, replaced by the
    /// editor's callback, and filtered by GetVisibleAccessories before it is shown or stored.
    /// </summary>
    Dictionary<string, int>                 m_AccessoryData =
        new Dictionary<string, int>();

    UIAssistantSelectionElement             m_guidedElement;
    /// <summary>
    /// When true, the combo boxes and reset button are hidden and no box data is built.
    /// </summary>
    bool                                    m_bUnknownDevice;

    public SelectExtensionGuidedWindow()
    {
    }


    /// <summary>
    /// Reads the group name from the "group" entry of data. The indexer throws if that key is
    /// absent, and a value that is not a string gives a null group name. Pass bChangeMode with the
    /// part to edit in oPart.
    /// </summary>
    public static UIListWindow OpenDialog(
        Dictionary<string, object> data, bool bChangeMode = false, ConfigurationPart oPart = null)
    {
        var selectExtensionWindow = new SelectExtensionGuidedWindow();
        return selectExtensionWindow.Init(data["group"] as string, bChangeMode, oPart);
    }

    public static void CloseDialog()
    {
        MainWindow.RemoveUIElement(m_UIListWindow);
    }

    /// <summary>
    /// Order matters here: the boxes must be registered before the first UpdateComboboxData, and
    /// the change-mode defaults are set only after that first fill.
    /// </summary>
    UIListWindow Init(string groupName, bool bChangeMode, ConfigurationPart oPart)
    {
        m_UIListWindow        = new UIListWindow();
        MainWindow.AddUIElement(m_UIListWindow);

        // Set position of Guided Assistant for Extension
        Grid clientArea = m_UIListWindow.FindName("ClientArea") as Grid;
        clientArea.SetHorizontalAlignment(HorizontalAlignment.Center);
        clientArea.SetVerticalAlignment(VerticalAlignment.Top);

        m_guidedElement = new UIAssistantSelectionElement();
        clientArea.GetChildren().Add(m_guidedElement);

        m_AccessoryUI   = m_guidedElement.FindName("text1Block")     as TextBlock;

        // Load all language specific windows texts
        string locale   = MainWindow.GetInstance().GetLocale();

        m_bChangeMode     = bChangeMode;
        m_bUnknownDevice  = false;

        // Add mode passes no part, so m_oPart and m_strIdentifier stay null and none of the
        // change-mode paths run.
        if(oPart != null)
        {
            m_oPart = oPart;

            if(!m_oPart.IsDeviceUnknown())
            {
                m_strIdentifier = oPart.GetIdentifier();
            }
            else
            {
                m_bUnknownDevice = true;
                m_strIdentifier = MainWindow.GetString("DBPartUnknownDisplayNameTxt");
                m_guidedElement.SetGroupName(m_strIdentifier);
            }
        }

        m_GroupName       = groupName;

        // Create ok Button and set click callback
        StackPanel bottomPanel = m_UIListWindow.FindName("bottomPanel") as StackPanel;
        bottomPanel.SetVisibility(Visibility.Visible);

        m_OkButton              = m_UIListWindow.FindName("btnOK") as Button;
        m_OkButton.SetContent(MainWindow.GetString("GlobalOKBtn"));
        // Only CheckForValidExtension enables it, once exactly one extension matches.
        m_OkButton.SetIsEnabled(false); // Disable ok-button in default

        // Add mode adds a new extension through OnAddExtension and offers the keep-open checkbox.
        // Change mode updates m_oPart through OnUpdateExtension and hides the checkbox.
        if(!m_bChangeMode)
        {
            m_OkButton.Click            += OnAddExtension;

            // Create checkbox
            m_CheckBox                  = m_UIListWindow.FindName("Checkbox") as CheckBox;
            m_CheckBox.SetContent(MainWindow.GetString("AddExtCheckbox"));
            m_CheckBox.SetVisibility(Visibility.Visible);
            m_CheckBox.Click            += OnKeepOpen;
            m_bKeepOpen                 = false;
        }
        else
        {
            m_OkButton.Click            += OnUpdateExtension;

            // Create checkbox
            m_CheckBox                  = m_UIListWindow.FindName("Checkbox") as CheckBox;
            m_CheckBox.SetVisibility(Visibility.Hidden);
            m_bKeepOpen                 = false;
        }


        // Create Reset-Button and set click callback
        m_ResetButton           = m_UIListWindow.FindName("btnReset") as Button;
        m_ResetButton.SetVisibility(Visibility.Visible);
        m_ResetButton.Click     += OnResetConfiguration;
        m_ResetButton.SetContent(MainWindow.GetString("GlobalResetBtn"));
        // With an unknown device there are no boxes, so reset is hidden.
        if(m_bUnknownDevice)
            m_ResetButton.SetVisibility(Visibility.Hidden);

        // Create Back-Button and set click callback
        Button backButton       = bottomPanel.FindName("btnBack") as Button;
        // Back returns to family selection, so it is only visible when adding.
        if(m_bChangeMode)
        {
            backButton.SetVisibility(Visibility.Hidden);
        }
        else
        {
            backButton.SetVisibility(Visibility.Visible);
        }
        backButton.SetContent(MainWindow.GetString("GlobalnBackBtn"));
        backButton.Click        += OnButtonBack;

        // Create Delete-Button and set click callback
        if(m_bChangeMode)
        {
            m_DeleteButton          = m_UIListWindow.FindName("btnDelete") as Button;
            m_DeleteButton.SetVisibility(Visibility.Visible);
            m_DeleteButton.Click    += OnDelete;
            m_DeleteButton.SetContent(MainWindow.GetString("GlobalDeleteBtn"));
        }

        // Set Texts
        var windowTitle = m_UIListWindow.FindName("WindowTitle") as TextBlock;
        if(!m_bChangeMode)
            windowTitle.SetText(MainWindow.GetString("SelectExtensionGuidedWindowTitleTxt"));
        else
            windowTitle.SetText(MainWindow.GetString("ChangeExtensionWindowTitleTxt"));

        var descriptionLine1 = m_UIListWindow.FindName("DescriptionLine1") as TextBlock;
        descriptionLine1.SetText(MainWindow.GetString("SelectExtensionGuidedDescriptionLine1Txt"));

        var descriptionLine2 = m_UIListWindow.FindName("DescriptionLine2") as TextBlock;
        descriptionLine2.SetText(MainWindow.GetString("SelectExtensionGuidedDescriptionLine2Txt"));

        var accessoriesTitle = m_guidedElement.FindName("text1Name") as TextBlock;
        accessoriesTitle.SetText( MainWindow.GetString("SelectExtensionGuidedAccessoriesTxt"));

        // Generate ComboBoxes
        if(!m_bUnknownDevice)
        {
            // All three boxes share UpdateComboboxData as their change callback, so a change in
            // any one refilters and refills every box.
            AddCombobox("category",    new GuidedSelectionElement(m_guidedElement, "combo1", UpdateComboboxData, MainWindow.GetString("SelectExtensionGuidedCategoryTxt")));
            AddCombobox("description", new GuidedSelectionElement(m_guidedElement, "combo2", UpdateComboboxData, MainWindow.GetString("SelectExtensionGuidedDescriptionTxt")));
            AddCombobox("connector",   new GuidedSelectionElement(m_guidedElement, "combo3", UpdateComboboxData, MainWindow.GetString("SelectExtensionGuidedConnectionTxt")));
        }
        else
        {
            SetComboElementVisibility(m_guidedElement,"combo1", Visibility.Collapsed);
            SetComboElementVisibility(m_guidedElement,"combo2", Visibility.Collapsed);
            SetComboElementVisibility(m_guidedElement,"combo3", Visibility.Collapsed);
        }

        // Boxes combo4 to combo7 are never used in this dialog. The text1 accessory row is hidden
        // here and shown again only in change mode further down.
        SetComboElementVisibility(m_guidedElement,"combo4", Visibility.Collapsed);
        SetComboElementVisibility(m_guidedElement,"combo5", Visibility.Collapsed);
        SetComboElementVisibility(m_guidedElement,"combo6", Visibility.Collapsed);
        SetComboElementVisibility(m_guidedElement,"combo7", Visibility.Collapsed);

        SetTextElementVisibility(m_guidedElement, "text1", Visibility.Collapsed);

        if(!m_bUnknownDevice)
            UpdateComboboxData();

        // The part's current values are passed to InitDefault between the first fill and the
        // refill at the end of this block, so the refill's SetDefault call runs with these values
        // in place.
        if(m_bChangeMode && !m_bUnknownDevice)
        {
            var extension    = (DBPartExtension)MainWindow.GetDB().GetPartByIdentifier(m_strIdentifier);
            m_Category       = extension.GetCategory();
            m_DataBoxes["category"].InitDefault(m_Category);
            m_Description    = extension.GetDescription();
            m_DataBoxes["description"].InitDefault(m_Description);
            m_Connector      = extension.GetConnector();
            m_DataBoxes["connector"].InitDefault(m_Connector);

            // TM3XREC1 and TM3XTRA1 got predefined items
            if(m_strIdentifier == "TM3XREC1" || m_strIdentifier == "TM3XTRA1")
            {
                // For these two identifiers, the values are selected and the boxes are logged in,
                // so the refill restores them. The refill also disables every box, and with reset
                // disabled the selection cannot change.
                m_ResetButton.SetIsEnabled(false);

                m_DataBoxes["category"].SelectItem(m_Category);
                m_DataBoxes["description"].SelectItem(m_Description);
                m_DataBoxes["connector"].SelectItem(m_Connector);

                m_DataBoxes["category"].SetLoggedIn(true);
                m_DataBoxes["description"].SetLoggedIn(true);
                m_DataBoxes["connector"].SetLoggedIn(true);
            }

            UpdateComboboxData();

            // Edit Accessories element
            SetTextElementVisibility(m_guidedElement,"text1", Visibility.Visible);
            // Loads the part's accessories into the label; the button beside it opens the
            // accessory editor.
            ReloadAccessorys();

            var accessoryBtn    = m_guidedElement.FindName("text1Btn")     as Button;
            accessoryBtn.Click  += OnEditAccessories;
        }

        return m_UIListWindow;
    }

    /// <summary>
    /// Replaces any edited accessory map with a fresh copy of the part's accessories, then redraws
    /// the label. Init and reset call it in change mode.
    /// </summary>
    void ReloadAccessorys()
    {
        m_AccessoryData.Clear();
        foreach(KeyValuePair<string, int> entry in m_oPart.GetAccessories())
        {
            m_AccessoryData.Add(entry.Key, entry.Value);
        }
        UpdateAccessories();
    }

    /// <summary>
    /// Relabels OK as an add button while keep-open is checked, because the dialog will stay open
    /// for the next pick.
    /// </summary>
    void OnKeepOpen(BaseComponent b, RoutedEventArgs args)
    {
        m_bKeepOpen = m_CheckBox.GetIsChecked().Value;

        if(m_bKeepOpen)
        {
            m_OkButton.SetContent(MainWindow.GetString("GlobalAddBtn"));
        }
        else
        {
            m_OkButton.SetContent(MainWindow.GetString("GlobalOKBtn"));
        }
    }

    /// <summary>
    /// Relies on the element template naming each box identifier+"Box" and its label
    /// identifier+"Name".
    /// </summary>
    void SetComboElementVisibility(UIAssistantSelectionElement containerElement, string identifier, Visibility visible)
    {
        var Box     = containerElement.FindName(identifier + "Box")   as ComboBox;
        Box.SetVisibility(visible);

        var name    = containerElement.FindName(identifier + "Name")  as TextBlock;
        name.SetVisibility(visible);
    }

    /// <summary>
    /// Relies on the template naming the parts identifier+"Block", "Border", "Name" and "Btn".
    /// </summary>
    void SetTextElementVisibility(UIAssistantSelectionElement containerElement, string identifier, Visibility visible)
    {
        var textBlock   = containerElement.FindName(identifier + "Block")   as TextBlock;
        textBlock.SetVisibility(visible);

        var borderBox   = containerElement.FindName(identifier + "Border")  as Border;
        borderBox.SetVisibility(visible);

        var name        = containerElement.FindName(identifier + "Name")    as TextBlock;
        name.SetVisibility(visible);

        var btn         = containerElement.FindName(identifier + "Btn")     as Button;
        btn.SetVisibility(visible);
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each type may be registered only once.
    /// </summary>
    void AddCombobox(string type, GuidedSelectionElement box)
    {
        m_DataBoxes.Add(type, box);
    }

    /// <summary>
    /// Refills all boxes from the family's extensions after a selection change, then tries to
    /// resolve them to a single extension.
    /// </summary>
    public void UpdateComboboxData()
    {
        List<DBPartExtension> Extensions = MainWindow.GetDB().GetAllExtensionOfFamily(m_GroupName);
        Extensions                       = MainWindow.GetDB().FilterExtensionsByLocalOffer(Extensions, MainWindow.GetInstance().GetOffer());
        // When adding, the first TM3XREC1 entry is always removed from the choices. The first
        // TM3XTRA1 entry is removed only when the current configuration already has an extension
        // with bus type "TM2".
        if(!m_bChangeMode)
        {
            for(int i = 0; i < Extensions.Count; ++i)
            {
                if(Extensions[i].Identifier == "TM3XREC1")
                {
                    Extensions.RemoveAt(i);
                    break;
                }
            }

            Configuration currentConfig = MainWindow.GetInstance().GetProject().GetCurrentConfiguration();
            if(currentConfig.ContainsExtensionWithBusType("TM2"))
            {
                for(int i = 0; i < Extensions.Count; ++i)
                {
                    if(Extensions[i].Identifier == "TM3XTRA1")
                    {
                        Extensions.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        else // Changing device
        {
            // When changing, both identifiers are removed unless the part being changed is one of
            // them; in that case the list keeps both.
            if(m_strIdentifier != "TM3XREC1" && m_strIdentifier != "TM3XTRA1")
            {
                RemoveExtension(Extensions, "TM3XREC1");
                RemoveExtension(Extensions, "TM3XTRA1");
            }
        }

        // Captures every box's current selection before any box is cleared, so that
        // GetComboxDataListByType filters by what is on screen and not by half-rebuilt boxes.
        foreach(var box in m_DataBoxes)
        {
            var selectBox = box.Value;

            if(box.Key == "category")
                m_Category = selectBox.GetSelectedItem();
            else if(box.Key == "description")
                m_Description = selectBox.GetSelectedItem();
            else if(box.Key == "connector")
                m_Connector = selectBox.GetSelectedItem();
        }

        // For each box: remember its selection, clear it, and refill it with the values compatible
        // with the other locked boxes. A locked box gets its previous item back, and an unlocked
        // box falls back to its default. The field for the box is updated straight away, so boxes
        // handled afterwards filter by the new value.
        foreach(var box in m_DataBoxes)
        {
            var   selectBox     = box.Value;
            int   selectedIndex = selectBox.GetSelectedIndex();
            string preSelect    = null;

            // Index -1 means nothing is selected, so preSelect stays null.
            if(selectedIndex != -1)
                preSelect = selectBox.GetSelectedItem();

            selectBox.Clear();
            var list = GetComboxDataListByType(box.Key, Extensions);

            if(list != null)
            {
                foreach(var label in list)
                    selectBox.AddItem(label);

                if(!selectBox.IsLoggedIn())
                    selectBox.SetDefault();
                else
                    selectBox.SelectItem(preSelect);

                if(box.Key == "category")
                    m_Category = selectBox.GetSelectedItem();
                else if(box.Key == "description")
                    m_Description = selectBox.GetSelectedItem();
                else if(box.Key == "connector")
                    m_Connector = selectBox.GetSelectedItem();

                if(m_bChangeMode)
                {
                    if(m_strIdentifier == "TM3XREC1" || m_strIdentifier == "TM3XTRA1")
                    {
                        selectBox.SetEnabled(false);
                        continue;
                    }
                }

                // A box with fewer than two options is disabled, since there is nothing to choose.
                // For example, a list of one connector disables the connector box.
                selectBox.SetEnabled(list.Count > 1);
            }
        }

        // If the three selections match no extension, a search first uses the locked boxes plus
        // any box still on its default. If that finds nothing, it uses only the locked boxes. On
        // any hit the boxes snap to the first match, and the recheck then resolves m_ExtensionId
        // and OK.
        int extensionListSize = CheckForValidExtension();  // Try to find at least one extension
        if(extensionListSize == 0) // Exact match with device not possible
        {
            extensionListSize = AdjustComboboxesToMatchingDevice(true); // Search with default values
            if(extensionListSize == 0)
            {
                extensionListSize = AdjustComboboxesToMatchingDevice(false);
            }

            if(extensionListSize > 0)
                CheckForValidExtension();
        }

        // Visible accessories depend on m_ExtensionId, so the label is redrawn after a new match
        // in change mode.
        if(m_bChangeMode)
        {
            UpdateAccessories();
        }

        UpdatePartHeadline();
    }

    /// <summary>
    /// Filters by every locked box except the one being filled, so each box lists every value still
    /// reachable given the other boxes. Example: with category locked to X, the description box
    /// lists the distinct descriptions of X extensions, in first-seen order. Returns null for an
    /// unrecognised type.
    /// </summary>
    List<string> GetComboxDataListByType(string type, List<DBPartExtension> Extensions)
    {
        var locale = MainWindow.GetInstance().GetLocale();

        if(m_DataBoxes["category"].IsLoggedIn() && type != "category")
        {
            Extensions = Extensions.Select(x => x).Where(x => x.GetCategory() == m_Category).ToList();
        }
        if(m_DataBoxes["description"].IsLoggedIn() && type != "description")
        {
            Extensions = Extensions.Select(x => x).Where(x => x.GetDescription() == m_Description).ToList();
        }
        if(m_DataBoxes["connector"].IsLoggedIn() && type != "connector")
        {
            Extensions = Extensions.Select(x => x).Where(x => x.GetConnector() == m_Connector).ToList();
        }

        if(type == "category")
        {
            var cats = Extensions.Select(x => x.GetCategory()).ToList();
            return cats.Distinct().ToList();
        }
        else if(type == "description")
        {
            var descriptions = Extensions.Select(x => x.GetDescription()).ToList();
            return descriptions.Distinct().ToList();
        }
        else if(type == "connector")
        {
            var connectors = Extensions.Select(x => x.GetConnector()).ToList();
            return connectors.Distinct().ToList();
        }

        return null;
    }

    /// <summary>
    /// Keep-open resets each box's background and re-enables the boxes for the next pick; otherwise
    /// the dialog closes before the add. Either way, m_ExtensionId goes into the TM4 list when the
    /// group is "TM4" and into the TM3 list for any other group.
    /// </summary>
    void OnAddExtension(BaseComponent b, RoutedEventArgs a)
    {
        if(m_bKeepOpen)
        {
            foreach(var box in m_DataBoxes)
            {
                var selectBox = box.Value;
                selectBox.SetComboBoxBackgroundColor("transparent");
                selectBox.SetEnabled(true);
            }
        }
        else
            CloseDialog();

        var config     = MainWindow.GetInstance().GetProject().GetCurrentConfiguration();
        var tm3        = new List<string>();
        var tm4        = new List<string>();

        // Add one extension to current configuration
        if(m_GroupName == "TM4")
            tm4.Add(m_ExtensionId);
        else
            tm3.Add(m_ExtensionId);

        ConfigurationBuilder.AddExtensionsToConfig(config, tm3, tm4, true);
    }

    /// <summary>
    /// Hides this window while the editor shows the current map; OnAccessoriesChanged receives the
    /// editor's result.
    /// </summary>
    void OnEditAccessories(BaseComponent b, RoutedEventArgs a)
    {
        EditAccessorysWindow.OpenDialog(m_ExtensionId, m_AccessoryData, OnAccessoriesChanged);
        m_UIListWindow.SetVisibility(Visibility.Collapsed);
    }

    /// <summary>
    /// Keeps only entries whose identifier exists in the database, so identifiers the database does
    /// not know are dropped here.
    /// </summary>
    void OnAccessoriesChanged(Dictionary<string, int> newAccessories)
    {
        m_AccessoryData.Clear();
        foreach(KeyValuePair<string, int> entry in newAccessories)
        {
            var part = MainWindow.GetDB().GetPartByIdentifier(entry.Key);
            if(part != null)
            {
                m_AccessoryData[entry.Key] = entry.Value;
            }
        }
        UpdateAccessories();
    }

    /// <summary>
    /// Joins one localized formatted entry (quantity, description) per visible accessory. Parts
    /// missing from the database show the unknown-part text.
    /// </summary>
    void UpdateAccessories()
    {
        string accessorysLabel = string.Empty;
        var accessories = GetVisibleAccessories();
        foreach(KeyValuePair<string, int> entry in accessories)
        {
            string description = string.Empty;
            var part = MainWindow.GetDB().GetPartByIdentifier(entry.Key);
            if(part != null)
            {
                description  = MainWindow.GetDB().GetDescription(entry.Key);
            }
            else
            {
               description = MainWindow.GetString("DBPartUnknownDisplayNameTxt");
            }

            accessorysLabel += String.Format(MainWindow.GetString("format.bom.accessories.controller"), entry.Value, description);
        }

        // Everything from the last comma on is cut off. A label with no comma is left as it is,
        // and an empty map gives an empty label.
        int commaIndex = accessorysLabel.LastIndexOf(",");

        if(commaIndex >= 0)
            accessorysLabel = accessorysLabel.Remove(commaIndex);

        m_AccessoryUI.SetText(accessorysLabel);
    }

    /// <summary>
    /// Keeps entries that are compatible with the current m_ExtensionId, or missing from the
    /// database, and that have a non-zero quantity. Choosing a different extension therefore hides
    /// accessories it cannot take.
    /// </summary>
    Dictionary<string, int> GetVisibleAccessories()
    {
        var compVariants = MainWindow.GetDB().GetAllCompatibleAccessoriesForExtension(m_ExtensionId, "accessory").Select(part => part.Identifier).ToList();

        var shownAccessories = new Dictionary<string, int>();
        foreach(KeyValuePair<string, int> entry in m_AccessoryData)
        {
            var isUnknown = (MainWindow.GetDB().GetPartByIdentifier(entry.Key) == null);
            if(compVariants.Contains(entry.Key) || isUnknown)
            {
                if(entry.Value != 0)
                {
                    shownAccessories.Add(entry.Key, entry.Value);
                }
            }
        }
        return shownAccessories;
    }

    /// <summary>
    /// Switches the part only when the match differs from its identifier. A duplicate-TM4 check can
    /// stop the switch with a popup and leave the dialog open. The part then gets only the visible
    /// accessories, so zero-quantity and incompatible entries are dropped.
    /// </summary>
    void OnUpdateExtension(BaseComponent b, RoutedEventArgs a)
    {
        if(m_oPart.GetIdentifier() != m_ExtensionId)
        {
            if(MainWindow.GetInstance().GetProject().GetCurrentConfiguration().IsTm4AlreadyInConfig(m_oPart, m_ExtensionId))
            {
                Configuration.ShowDoubleTM4Popup();
                return;
            }

            m_oPart.ChangeTo(m_ExtensionId);
        }

        var visibleAccessories = GetVisibleAccessories();
        m_oPart.ChangeAccessories(visibleAccessories);

        CloseDialog();
        MainWindow.GetInstance().GetProject().SetChanged(true);
    }

    /// <summary>
    /// In change mode, discards accessory edits by reloading them from the part. Logging every box
    /// out makes the refill fall back to the box defaults.
    /// </summary>
    void OnResetConfiguration(BaseComponent b, RoutedEventArgs a)
    {
        if(m_bChangeMode)
            ReloadAccessorys();

        // Clear all preselections
        foreach(var box in m_DataBoxes)
        {
            var selectBox = box.Value;
            selectBox.SetLoggedIn(false);
        }

        UpdateComboboxData();
    }

    /// <summary>
    /// Counts extensions of the family's offer whose category, description and connector all equal
    /// the current selections. OK is enabled only for exactly one match, and m_ExtensionId is set
    /// only then.
    /// </summary>
    int CheckForValidExtension()
    {
        List<DBPartExtension> Extensions = MainWindow.GetDB().GetAllExtensionOfFamily(m_GroupName);
        Extensions                       = MainWindow.GetDB().FilterExtensionsByLocalOffer(Extensions, MainWindow.GetInstance().GetOffer());
        var locale                       = MainWindow.GetInstance().GetLocale();

        List<DBPartExtension> extensionList = Extensions.Select(x => x).Where(x => x.GetConnector() == m_Connector && x.GetCategory() == m_Category && x.GetDescription() == m_Description).ToList();

        m_OkButton.SetIsEnabled(extensionList.Count == 1);

        if(extensionList.Count == 1)
            m_ExtensionId = extensionList.First().Identifier;

        return extensionList.Count;
    }

    /// <summary>
    /// Transmitter or receiver parts get their own warning text; both popups report the answer to
    /// OnDeleteCallback.
    /// </summary>
    void OnDelete(BaseComponent b, RoutedEventArgs a)
    {
        if(Configuration.IsTransmitterOrReceiver(m_oPart.GetIdentifier()))
        {
            GenericInfoPopup.OpenDialog(
                MainWindow.GetString("SelectExtensionGuidedPopUpDeleteTitleTxt"),
                MainWindow.GetString("SelectExtensionGuidedPopUpDeleteTxt"),
                MainWindow.GetString("GlobalNoBtn"), MainWindow.GetString("GlobalYesBtn"), OnDeleteCallback);
        }
        else
        {
            GenericInfoPopup.OpenDialog(
                MainWindow.GetString("DeleteExtensionPopupTitleTxt"),
                MainWindow.GetString("DeleteExtensionPopupContentTxt"),
                MainWindow.GetString("GlobalNoBtn"), MainWindow.GetString("GlobalYesBtn"), OnDeleteCallback);
        }
    }

    /// <summary>
    /// Compares against the localized Yes label. Only Yes closes this dialog and then removes the
    /// part from the configuration; both answers return true.
    /// </summary>
    bool OnDeleteCallback(string ButtonName)
    {
        if(ButtonName == MainWindow.GetString("GlobalYesBtn"))
        {
            CloseDialog();
            MainWindow.GetInstance().GetProject().RemoveExtensionFromCurrentConfiguration(m_oPart);
            return true;
        }
        else
        {
            return true; // always close
        }
    }

    /// <summary>
    /// Closes this dialog and reopens family selection.
    /// </summary>
    void OnButtonBack(BaseComponent b, RoutedEventArgs a)
    {
        CloseDialog();
        SelectExtensionFamilyWindow.OpenDialog();
    }

    /// <summary>
    /// Looks up the group name as a part identifier to get the headline. Once an extension is
    /// matched, its identifier is added in parentheses, as in "Name (ID)".
    /// </summary>
    void UpdatePartHeadline() {
        var partDisplayName = "";
        DBPart part = MainWindow.GetDB().GetPartByIdentifier(m_GroupName);
        partDisplayName = part.GetDisplayName();

        if (m_ExtensionId.Length > 0) {
            partDisplayName = partDisplayName + " (" + m_ExtensionId + ")";
        }

        m_guidedElement.SetGroupName(partDisplayName);
    }

    public static void SetUIVisibility(Visibility visible)
    {
        m_UIListWindow.SetVisibility(visible);
    }

    /// <summary>
    /// Collects the property of each box that is locked, or, when bUseDefaults is set, still equal
    /// to its default. It matches extensions on only those properties and ignores the rest. Returns
    /// the number of matches; zero leaves the boxes unchanged.
    /// </summary>
    public int AdjustComboboxesToMatchingDevice(bool bUseDefaults)
    {
        List<DBPartExtension> Extensions = MainWindow.GetDB().GetAllExtensionOfFamily(m_GroupName);
        Extensions                       = MainWindow.GetDB().FilterExtensionsByLocalOffer(Extensions, MainWindow.GetInstance().GetOffer());
        var locale                       = MainWindow.GetInstance().GetLocale();
        var strCategory                  = string.Empty;
        var strConnector                 = string.Empty;
        var strDescription               = string.Empty;
        var bCategory                    = false;
        var bConnector                   = false;
        var bDescription                 = false;

        // collect device properties
        if(m_DataBoxes["category"].IsLoggedIn())
        {
            strCategory = m_Category;
            bCategory = true;
        }
        else if(bUseDefaults && m_DataBoxes["category"].GetDefault() == m_Category)
        {
            strCategory = m_Category;
            bCategory = true;
        }

        if(m_DataBoxes["description"].IsLoggedIn())
        {
            strDescription = m_Description;
            bDescription = true;
        }
        else if(bUseDefaults && m_DataBoxes["description"].GetDefault() == m_Description)
        {
            strDescription = m_Description;
            bDescription = true;
        }

        if(m_DataBoxes["connector"].IsLoggedIn())
        {
            strConnector = m_Connector;
            bConnector = true;
        }
        else if(bUseDefaults && m_DataBoxes["connector"].GetDefault() == m_Connector)
        {
            strConnector = m_Connector;
            bConnector = true;
        }

        //Check all the permutations of properites to find matching device
        var extensioList = Extensions.Select(x => x).Where(x => (bConnector?x.GetConnector() == strConnector:true)
                                               && (bCategory?x.GetCategory() == strCategory:true)
                                               && (bDescription?x.GetDescription() == strDescription:true)).ToList();

        // For all found devices - use first device to update all comboboxes
        if(extensioList.Count > 0)
        {
            // The first match's three values are written back and selected, so the boxes jump to a
            // device that really exists.
            m_Category    = extensioList[0].GetCategory();
            m_Description = extensioList[0].GetDescription();
            m_Connector   = extensioList[0].GetConnector();
            m_DataBoxes["category"].SelectItem(m_Category);
            m_DataBoxes["description"].SelectItem(m_Description);
            m_DataBoxes["connector"].SelectItem(m_Connector);
        }

        return extensioList.Count;
    }

    /// <summary>
    /// Removes only the first entry with this identifier and does nothing if there is none.
    /// </summary>
    void RemoveExtension(List<DBPartExtension> ExtensionList, string id)
    {
        for(int i = 0; i < ExtensionList.Count; ++i)
        {
            if(ExtensionList[i].Identifier == id)
            {
                ExtensionList.RemoveAt(i);
                break;
            }
        }
    }
}
