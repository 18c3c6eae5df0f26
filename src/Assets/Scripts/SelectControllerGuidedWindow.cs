/*
 * Builds a dialog that narrows one controller family down to a single device through five linked
 * selection boxes: supply voltage, logic I/O, terminal connector, on-board communication and
 * cartridge slot count. Init creates the window, wires the buttons and registers each box in
 * m_DataBoxes with UpdateComboboxData as its update callback. That method re-reads all selections
 * and refills each box with only the values that fit the other chosen ones.
 * CheckForValidController then enables OK and stores m_ControllerId when exactly one controller
 * matches. When a ConfigurationPart is being changed, Init preloads its values and adds two
 * cartridge slot boxes and an accessory summary, which OnUpdateController writes back to the part.
 * The window handle is a static field, so the static CloseDialog and SetUIVisibility act on the
 * most recently opened dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class SelectControllerGuidedWindow
{
    /// <summary>
    /// Shared by every instance, and each OpenDialog call overwrites it, so CloseDialog and
    /// SetUIVisibility only reach the latest window.
    /// </summary>
    private static Noesis.UIListWindow m_UIListWindow = null;
    private string m_GroupName;
    /// <summary>
    /// Identifier of the single controller that matches all current selections. It stays empty
    /// until CheckForValidController finds exactly one match, and it keeps the last match when
    /// later selections match none or several. OK, the headline and the cartridge and accessory
    /// lookups all use it.
    /// </summary>
    private string m_ControllerId = string.Empty;
    private Noesis.Button m_OkButton = null;
    private Noesis.Button m_ResetButton;
    private Noesis.Button m_DeleteButton = null;
    private Noesis.UIAssistantSelectionElement m_guidedElement;
    /// <summary>
    /// Current values of the five boxes, kept in step by UpdateComboboxData and
    /// AdjustComboboxesToMatchingDevice and compared against each DBPartController when filtering;
    /// m_Cartridgeslots is also parsed as the integer slot count.
    /// </summary>
    private string m_Supplyvoltage;
    private string m_Description_logicio;
    private string m_Connector;
    private string m_Description_communication;
    private string m_Cartridgeslots;
    /// <summary>
    /// Cartridges compatible with m_ControllerId, reloaded before each slot rebuild; used to map a
    /// slot's displayed description back to a cartridge identifier.
    /// </summary>
    private List<DBPart> m_CartridgeslotData = new List<DBPart>();
    /// <summary>
    /// Created only in change mode for a known device and null otherwise, which is why
    /// UpdateCardrigeSlots returns early when slot 1 is null.
    /// </summary>
    private GuidedSelectionElement m_Cartridgeslot1;
    private GuidedSelectionElement m_Cartridgeslot2;
    /// <summary>
    /// Accessory identifier mapped to quantity as edited in this dialog; GetVisibleAccessories
    /// decides which entries are shown and saved.
    /// </summary>
    private Dictionary<string, int> m_AccessoryData = new Dictionary<string,int>();
    private Noesis.TextBlock m_AccessoryUI;
    /// <summary>
    /// Keyed by the property name ("supplyvoltage", "description_logicio", "connector",
    /// "description_communication", "cartridgeslots"); the filtering and sync code match on these
    /// exact strings.
    /// </summary>
    private Dictionary<string, GuidedSelectionElement> m_DataBoxes = new Dictionary<string,GuidedSelectionElement>();
    private bool m_bChangeMode = false;
    private ConfigurationPart m_oPart = null;
    /// <summary>
    /// Identifier of the part being changed, or the localized unknown-device display name when the
    /// part reports an unknown device.
    /// </summary>
    private string m_strIdentifier = null;
    /// <summary>
    /// When true, no boxes are registered, so m_DataBoxes stays empty and all combobox logic is
    /// skipped.
    /// </summary>
    private bool m_bUnknownDevice;

    public SelectControllerGuidedWindow()
    {

    }

    /// <summary>
    /// Reads the family from the "group" entry. A missing key throws from the dictionary indexer,
    /// and a non-string value yields a null group name through the as cast.
    /// </summary>
    public static Noesis.UIListWindow OpenDialog(Dictionary<string, object> data, bool bChangeMode = false, ConfigurationPart oPart = null)
    {
        SelectControllerGuidedWindow win = new SelectControllerGuidedWindow();
        return win.Init((data["group"] as string), bChangeMode, oPart);
    }

    /// <summary>
    /// Removes whichever window the static field holds; each closing button handler calls this
    /// before acting on the project.
    /// </summary>
    public static void CloseDialog()
    {
        MainWindow.RemoveUIElement(m_UIListWindow);
    }

    /// <summary>
    /// Order matters here: m_bChangeMode and m_bUnknownDevice must be set before the buttons and
    /// boxes are configured. All five boxes must also be in m_DataBoxes before the first
    /// UpdateComboboxData, because GetComboxDataListByType indexes every key.
    /// </summary>
    private Noesis.UIListWindow Init(string groupName, bool bChangeMode, ConfigurationPart oPart)
    {
        m_UIListWindow = new Noesis.UIListWindow();
        MainWindow.AddUIElement(m_UIListWindow);

        //position the window to be center and in front
        Noesis.Grid clientArea = m_UIListWindow.FindName<Noesis.Grid>("ClientArea");
        clientArea.SetHorizontalAlignment(Noesis.HorizontalAlignment.Center);
        clientArea.SetVerticalAlignment(Noesis.VerticalAlignment.Top);

        //create guided Element
        m_guidedElement = new Noesis.UIAssistantSelectionElement();
        clientArea.GetChildren().Add(m_guidedElement);

        // Target of the accessory summary written by UpdateAccessories.
        m_AccessoryUI = m_guidedElement.FindName<Noesis.TextBlock>("text1Block");

        m_bChangeMode = bChangeMode;
        m_bUnknownDevice = false;

        if(oPart != null)
        {
            m_oPart = oPart;
            // For an unknown device, the identifier is replaced by the localized unknown name,
            // which is shown as the headline; no database lookup is made for it later.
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

        m_GroupName = groupName;

        //opk button
        Noesis.StackPanel bottomPanel = m_UIListWindow.FindName<Noesis.StackPanel>("bottomPanel");
        bottomPanel.SetVisibility(Noesis.Visibility.Visible);
        m_OkButton = m_UIListWindow.FindName<Noesis.Button>("btnOK");
        m_OkButton.SetContent(MainWindow.GetString("GlobalOKBtn"));
        // OK stays disabled until CheckForValidController finds exactly one matching controller.
        m_OkButton.SetIsEnabled(false);
        // The same button adds a new configuration in add mode and rewrites the existing part in
        // change mode.
        if(!m_bChangeMode)
        {
            m_OkButton.Click += OnAddController;
        }
        else
        {
            m_OkButton.Click += OnUpdateController;
        }

        //reset button
        m_ResetButton = m_UIListWindow.FindName<Noesis.Button>("btnReset");
        m_ResetButton.SetVisibility(Noesis.Visibility.Visible);
        m_ResetButton.Click += OnResetConfiguration;
        m_ResetButton.SetContent(MainWindow.GetString("GlobalResetBtn"));
        // Reset is hidden for unknown devices, since there are no selection boxes to reset.
        if (m_bUnknownDevice)
        {
            m_ResetButton.SetVisibility(Noesis.Visibility.Hidden);
        }
        

        //back button
        Noesis.Button backButton = bottomPanel.FindName<Noesis.Button>("btnBack");
        // Back returns to family selection and is only offered when adding.
        if(m_bChangeMode)
        {
            backButton.SetVisibility(Noesis.Visibility.Hidden);
        }
        else
        {
            backButton.SetVisibility(Noesis.Visibility.Visible);
        }
        backButton.SetContent(MainWindow.GetString("GlobalnBackBtn"));
        backButton.Click += OnButtonBack;

        //Delete btn
        if(m_bChangeMode)
        {
            m_DeleteButton = m_UIListWindow.FindName<Noesis.Button>("btnDelete");
            m_DeleteButton.SetVisibility(Noesis.Visibility.Visible);
            m_DeleteButton.Click += OnDelete;
            m_DeleteButton.SetContent(MainWindow.GetString("GlobalDeleteBtn"));
        }

        //set texts
        Noesis.TextBlock title = m_UIListWindow.FindName<Noesis.TextBlock>("WindowTitle");
        if(!m_bChangeMode)
        {
            title.SetText(MainWindow.GetString("SelectControllerGuidedWindowTitleTxt"));
        }
        else
        {
            title.SetText(MainWindow.GetString("ChangeControllerWindowTitleTxt"));
        }
        
        Noesis.TextBlock description1 = m_UIListWindow.FindName<Noesis.TextBlock>("DescriptionLine1");
        description1.SetText(MainWindow.GetString("SelectControllerGuidedDescriptionLine1Txt"));

        Noesis.TextBlock description2 = m_UIListWindow.FindName<Noesis.TextBlock>("DescriptionLine2");
        description2.SetText(MainWindow.GetString("SelectControllerGuidedDescriptionLine2Txt"));

        Noesis.TextBlock AccessoriesText = m_guidedElement.FindName<Noesis.TextBlock>("text1Name");
        AccessoriesText.SetText(MainWindow.GetString("SelectControllerGuidedAccessoriesTxt"));

        //init comboboxes
        if (!m_bUnknownDevice)
        {
            // Each box gets UpdateComboboxData as its callback, so a change in any one re-filters
            // all five; the first argument to AddCombobox is the key the filtering code switches
            // on.
            AddCombobox("supplyvoltage", new GuidedSelectionElement(m_guidedElement, "combo1", new GuidedSelectionElement.OnUpdateEvent(UpdateComboboxData), MainWindow.GetString("SelectControllerGuidedSupplyVoltageTxt")));
            AddCombobox("description_logicio", new GuidedSelectionElement(m_guidedElement, "combo2", new GuidedSelectionElement.OnUpdateEvent(UpdateComboboxData), MainWindow.GetString("SelectControllerGuidedLogicIOTxt")));
            AddCombobox("connector", new GuidedSelectionElement(m_guidedElement, "combo3", new GuidedSelectionElement.OnUpdateEvent(UpdateComboboxData), MainWindow.GetString("SelectControllerGuidedTerminalBlockTxt")));
            AddCombobox("description_communication", new GuidedSelectionElement(m_guidedElement, "combo4", new GuidedSelectionElement.OnUpdateEvent(UpdateComboboxData), MainWindow.GetString("SelectControllerGuidedOnBoardTxt")));
            AddCombobox("cartridgeslots", new GuidedSelectionElement(m_guidedElement, "combo5", new GuidedSelectionElement.OnUpdateEvent(UpdateComboboxData), MainWindow.GetString("SelectControllerGuidedCartridgeSlotsTxt")));
        }
        else
        {
            // With an unknown device, all five selector rows are collapsed instead.
            SetComboElementVisibility(m_guidedElement, "combo1", Noesis.Visibility.Collapsed);
            SetComboElementVisibility(m_guidedElement, "combo2", Noesis.Visibility.Collapsed);
            SetComboElementVisibility(m_guidedElement, "combo3", Noesis.Visibility.Collapsed);
            SetComboElementVisibility(m_guidedElement, "combo4", Noesis.Visibility.Collapsed);
            SetComboElementVisibility(m_guidedElement, "combo5", Noesis.Visibility.Collapsed);
        }
        
        if(!m_bUnknownDevice)
        {
           // First fill: with nothing logged in yet, each box lists every value in the family's
           // offered controllers and falls to its default.
           UpdateComboboxData();
        }
        

        // Change mode presets the boxes with the existing controller's values; the part found for
        // m_strIdentifier must be a DBPartController, or the cast throws.
        if (m_bChangeMode && !m_bUnknownDevice)
        {
            DBPartController controller = (DBPartController)MainWindow.GetDB().GetPartByIdentifier(m_strIdentifier);
            string sLocale = MainWindow.GetInstance().GetLocale();

            m_Supplyvoltage = controller.GetSupplyvoltage();
            // Each box receives the part's current value through InitDefault, and the matching
            // field is set first so later filtering compares against it.
            m_DataBoxes["supplyvoltage"].InitDefault(m_Supplyvoltage);

            m_Description_logicio = controller.GetDescription_logicio();
            m_DataBoxes["description_logicio"].InitDefault(m_Description_logicio);

            m_Connector = controller.GetConnector();
            m_DataBoxes["connector"].InitDefault(m_Connector);

            m_Description_communication = controller.GetDescription_communication();
            m_DataBoxes["description_communication"].InitDefault(m_Description_communication);

            m_Cartridgeslots = controller.Cartridgeslots;
            m_DataBoxes["cartridgeslots"].InitDefault(m_Cartridgeslots);


            //init cardridgeslots
            m_Cartridgeslot1 = new GuidedSelectionElement(m_guidedElement, "combo6", new GuidedSelectionElement.OnUpdateEvent(UpdateComboboxData), MainWindow.GetString("SelectControllerGuidedCartridgeSlot1Txt"));
            m_Cartridgeslot2 = new GuidedSelectionElement(m_guidedElement, "combo7", new GuidedSelectionElement.OnUpdateEvent(UpdateComboboxData), MainWindow.GetString("SelectControllerGuidedCartridgeSlot2Txt"));

            // Second pass: the boxes now carry the part's values and the slot boxes exist, so this
            // pass can resolve m_ControllerId and, in change mode, refresh the slots and
            // accessories.
            UpdateComboboxData();

            //init cartridges and accessorys
            ReloadCartridgesAndAccessorys();

            //init accessory button
            Noesis.Button accessoryBtn = m_guidedElement.FindName<Noesis.Button>("text1Btn");
            // The accessory edit button is wired only in this branch; elsewhere its row is
            // collapsed below.
            accessoryBtn.Click += OnEditAccessories;
        }
        else
        {
            // Add mode or an unknown device: the two slot rows and the accessory row are hidden.
            SetComboElementVisibility(m_guidedElement, "combo6", Noesis.Visibility.Collapsed);
            SetComboElementVisibility(m_guidedElement, "combo7", Noesis.Visibility.Collapsed);
            SetTextElementVisibility(m_guidedElement, "text1", Noesis.Visibility.Collapsed);
        }

        
        return m_UIListWindow;
    }

    /// <summary>
    /// Restores the slot boxes and accessory map from m_oPart, discarding unsaved edits. It needs
    /// m_oPart and both slot boxes to be non-null, so it only works in change mode for a known
    /// device.
    /// </summary>
    private void ReloadCartridgesAndAccessorys()
    {
        //cartridges
        m_CartridgeslotData = MainWindow.GetDB().GetAllCompatibleObjectsOfType(m_ControllerId, "cartridge");

        List<string> currentCartridges = m_oPart.GetCartridges();
        // Both slots start cleared and not logged in; only slots the part fills are marked logged
        // in, and that makes UpdateCardridgeSlot keep their selection.
        m_Cartridgeslot1.SetDefault();
        m_Cartridgeslot2.SetDefault();
        m_Cartridgeslot1.SetLoggedIn(false);
        m_Cartridgeslot2.SetLoggedIn(false);

        // For example, a part with two cartridges fills slot 1 from index 0 and slot 2 from index
        // 1. An identifier that the database cannot resolve is shown with the unknown display
        // name.
        if (currentCartridges.Count > 0)
        {
            m_DataBoxes["cartridgeslots"].SetDefault();
            DBPart currentCartridge= MainWindow.GetDB().GetPartByIdentifier(currentCartridges[0]);
            if(currentCartridge!=null)
            {
                m_Cartridgeslot1.SelectItem(currentCartridge.GetDescription());
            }
            else
            {
                m_Cartridgeslot1.SelectItem(MainWindow.GetString("DBPartUnknownDisplayNameTxt"));
            }
            m_Cartridgeslot1.SetLoggedIn(true);
        }
        if (currentCartridges.Count > 1)
        {
            m_DataBoxes["cartridgeslots"].SetDefault();
            DBPart currentCartridge = MainWindow.GetDB().GetPartByIdentifier(currentCartridges[1]);
            if(currentCartridge!=null)
            {
                m_Cartridgeslot2.SelectItem(currentCartridge.GetDescription());
            }
            else
            {
                m_Cartridgeslot2.SelectItem(MainWindow.GetString("DBPartUnknownDisplayNameTxt"));
            }
            m_Cartridgeslot2.SetLoggedIn(true);
        }

        // Rebuilds both slot lists for the current controller; the logged-in slots reselect the
        // entries chosen just above.
        UpdateCardrigeSlots();

        //Accessory
        m_AccessoryData.Clear();
        foreach (KeyValuePair<string, int> entry in m_oPart.GetAccessories())
        {
            m_AccessoryData.Add(entry.Key, entry.Value);
        }

        UpdateAccessories();
    }

    private void AddCombobox(string type, GuidedSelectionElement box)
    {
        // Dictionary.Add throws on a duplicate key, so each box type can be registered only once.
        m_DataBoxes.Add(type, box);
    }

    private void SetComboElementVisibility(Noesis.UIAssistantSelectionElement containerElement, string identifier, Noesis.Visibility visible)
    {
        // Element names are built by suffix, e.g. identifier "combo6" finds "combo6Box" and
        // "combo6Name".
        Noesis.ComboBox comboBox = containerElement.FindName<Noesis.ComboBox>(identifier + "Box");
        comboBox.SetVisibility(visible);
        Noesis.TextBlock nameBlock = containerElement.FindName<Noesis.TextBlock>(identifier + "Name");
        nameBlock.SetVisibility(visible);
    }

    private void SetTextElementVisibility(Noesis.UIAssistantSelectionElement containerElement, string identifier, Noesis.Visibility visible)
    {
        //textblock
        Noesis.TextBlock accessoriesBlock = containerElement.FindName<Noesis.TextBlock>(identifier + "Block");
        accessoriesBlock.SetVisibility(visible);

        //Border
        Noesis.Border accessoriesBorder = containerElement.FindName<Noesis.Border>(identifier + "Border");
        accessoriesBorder.SetVisibility(visible);

        //textblock
        Noesis.TextBlock accessoriesName = containerElement.FindName<Noesis.TextBlock>(identifier + "Name");
        accessoriesName.SetVisibility(visible);

        //button
        Noesis.Button accessoriesBtn = containerElement.FindName<Noesis.Button>(identifier + "Btn");
        accessoriesBtn.SetVisibility(visible);
    }

    /// <summary>
    /// Central refresh. It loads the family's controllers limited to the local offer, then rebuilds
    /// each box from the controllers that fit the other boxes' logged-in values. Next it resolves a
    /// single controller, falling back to auto-adjusting the boxes when none matches, and finally
    /// refreshes the slots, accessories and headline.
    /// </summary>
    public void UpdateComboboxData()
    {
        List<DBPartController> controllers = MainWindow.GetDB().GetAllControllerOfFamily(m_GroupName);
        controllers = MainWindow.GetDB().FilterControllersByLocalOffer(controllers, MainWindow.GetInstance().GetOffer());
        
        //get the data from the guided boxes
        foreach (KeyValuePair<string, GuidedSelectionElement> entry in m_DataBoxes)
        {
            GuidedSelectionElement data = entry.Value;
            if (entry.Key == "supplyvoltage")
            {
                m_Supplyvoltage = data.GetSelectedItem();
            }
            else if (entry.Key == "description_logicio")
            {
                m_Description_logicio = data.GetSelectedItem();
            }
            else if (entry.Key == "connector")
            {
                m_Connector = data.GetSelectedItem();
            }
            else if (entry.Key == "description_communication")
            {
                m_Description_communication = data.GetSelectedItem();
            }
            else if (entry.Key == "cartridgeslots")
            {
                m_Cartridgeslots = data.GetSelectedItem();
            }
        }

        foreach (KeyValuePair<string, GuidedSelectionElement> entry in m_DataBoxes)
        {
            GuidedSelectionElement data = entry.Value;

            //save old data
            int oldData_index = data.GetSelectedIndex();
            string oldData = null;
            if (oldData_index != -1)
            {
                oldData = data.GetSelectedItem();
            }


            data.Clear();
            List<string> currentData = GetComboxDataListByType(entry.Key, controllers);
            if (currentData != null)
            {
                //add new data
                foreach (string item in currentData)
                {
                    data.AddItem(item);
                }

                //check if old data is still available
                if (!data.IsLoggedIn())
                {
                    data.SetDefault();
                }
                else
                {
                    data.SelectItem(oldData);
                }

                // The field takes the value actually shown after the rebuild, so boxes later in
                // this same loop filter by it.
                if (entry.Key == "supplyvoltage")
                {
                    m_Supplyvoltage = data.GetSelectedItem();
                }
                else if (entry.Key == "description_logicio")
                {
                    m_Description_logicio = data.GetSelectedItem();
                }
                else if (entry.Key == "connector")
                {
                    m_Connector = data.GetSelectedItem();
                }
                else if (entry.Key == "description_communication")
                {
                    m_Description_communication = data.GetSelectedItem();
                }
                else if (entry.Key == "cartridgeslots")
                {
                    m_Cartridgeslots = data.GetSelectedItem();
                }

                // A box with a single possible value is disabled, since there is nothing to
                // choose.
                if (currentData.Count > 1)
                {
                    data.SetEnabled(true);
                }
                else
                {
                    data.SetEnabled(false);
                }
            }
        }

        // When no controller matches all five values, the first retry keeps the logged-in values
        // plus those equal to their box default, and the second keeps only the logged-in values.
        // For example, a logged-in voltage with a default connector that no such controller has
        // gives 0, then the second pass adopts the first controller with that voltage, and the
        // recheck enables OK.
        int iValidCtrlCount = CheckForValidController();
        if(iValidCtrlCount==0)
        {
            iValidCtrlCount = AdjustComboboxesToMatchingDevice(true);
            if(iValidCtrlCount==0)
            {
                iValidCtrlCount = AdjustComboboxesToMatchingDevice(false);
            }
            if(iValidCtrlCount>0)
            {
                CheckForValidController();
            }
        }


        // Slot and accessory lists depend on m_ControllerId, which may have just changed.
        if(m_bChangeMode)
        {
            UpdateCardrigeSlots();
            UpdateAccessories();
        }

        UpdatePartHeadline();
    }

    /// <summary>
    /// Filters by every logged-in box except the one being filled, so a box lists all alternatives
    /// compatible with the other choices. For example, with connector A logged in, filling the
    /// connector box still lists every connector, while filling voltage lists only voltages of
    /// controllers with connector A. Values are returned distinct, in first-seen order.
    /// </summary>
    private List<string> GetComboxDataListByType(string type, List<DBPartController> controllers)
    {
        string sLocale = MainWindow.GetInstance().GetLocale();
        // All five keys are indexed here, so m_DataBoxes must hold every one of them or a
        // KeyNotFoundException is thrown.
        if (m_DataBoxes["supplyvoltage"].IsLoggedIn() && type!="supplyvoltage")
        {
            controllers = controllers.Select(x => x).Where(x => x.GetSupplyvoltage() == m_Supplyvoltage).ToList();
        }
        if (m_DataBoxes["description_logicio"].IsLoggedIn() && type != "description_logicio")
        {
            controllers = controllers.Select(x => x).Where(x => x.GetDescription_logicio() == m_Description_logicio).ToList();
        }
        if (m_DataBoxes["connector"].IsLoggedIn() && type != "connector")
        {
            controllers = controllers.Select(x => x).Where(x => x.GetConnector() == m_Connector).ToList();
        }
        if (m_DataBoxes["description_communication"].IsLoggedIn() && type != "description_communication")
        {
            controllers = controllers.Select(x => x).Where(x => x.GetDescription_communication() == m_Description_communication).ToList();
        }
        if (m_DataBoxes["cartridgeslots"].IsLoggedIn() && type != "cartridgeslots")
        {
            controllers = controllers.Select(x => x).Where(x => x.Cartridgeslots == m_Cartridgeslots).ToList();
        }

        if (type == "supplyvoltage")
        {
            List<string> supplyVoltages = controllers.Select(c => c.GetSupplyvoltage()).ToList();
            return supplyVoltages.Distinct().ToList();
        }
        if (type == "description_logicio")
        {
            List<string> description_Logicios = controllers.Select(c => c.GetDescription_logicio()).ToList();
            return description_Logicios.Distinct().ToList();
        }
        if (type == "connector")
        {
            List<string> connectors = controllers.Select(c => c.GetConnector()).ToList();
            return connectors.Distinct().ToList();
        }
        if (type == "description_communication")
        {
            List<string> description_Communications = controllers.Select(c => c.GetDescription_communication()).ToList();
            return description_Communications.Distinct().ToList();
        }
        if (type == "cartridgeslots")
        {
            List<string> cartridgeslots = controllers.Select(c => c.Cartridgeslots).ToList();
            return cartridgeslots.Distinct().ToList();
        }

        // An unrecognized type returns null, and the caller then leaves that box empty.
        return null;
    }

    /// <summary>
    /// Reachable only through the enabled OK button, so m_ControllerId names a single matching
    /// controller.
    /// </summary>
    private void OnAddController(Noesis.BaseComponent b, Noesis.RoutedEventArgs a)
    {
        CloseDialog();
        MainWindow.GetInstance().GetProject().AddConfiguration(m_ControllerId);
    }

    /// <summary>
    /// The dialog is collapsed rather than removed while the editor is open, and the editor gets
    /// the current map and OnAccessoriesChanged as its callback.
    /// </summary>
    private void OnEditAccessories(Noesis.BaseComponent b, Noesis.RoutedEventArgs a)
    {
        EditAccessorysWindow.OpenDialog(m_ControllerId, m_AccessoryData, OnAccessoriesChanged);
        m_UIListWindow.SetVisibility(Noesis.Visibility.Collapsed);
    }

    /// <summary>
    /// Replaces the accessory map with the editor's result, keeping only identifiers the database
    /// can resolve.
    /// </summary>
    private void OnAccessoriesChanged(Dictionary<string, int> newAccessories)
    {
        m_AccessoryData.Clear();
        foreach (KeyValuePair<string, int> entry in newAccessories)
        {
            DBPart testPart = MainWindow.GetDB().GetPartByIdentifier(entry.Key);
            if(testPart!=null)
            {
                m_AccessoryData[entry.Key] = entry.Value;
            }
            
        }
        UpdateAccessories();
    }

    /// <summary>
    /// Switches the part to the chosen controller, then stores the filled slots and the visible
    /// accessories, and marks the project changed.
    /// </summary>
    private void OnUpdateController(Noesis.BaseComponent b, Noesis.RoutedEventArgs a)
    {
        CloseDialog();
        //update current device
        m_oPart.ChangeTo(m_ControllerId);

        List<string> slots = new List<string>();
        // m_Cartridgeslots must hold an integer string. Slot 2 is read only when the count exceeds
        // 1, so a hidden slot's old selection is ignored.
        int slotCount = Int32.Parse(m_Cartridgeslots);
        if (slotCount >0)
        {
            int selectedcartridge = m_Cartridgeslot1.GetSelectedIndex();
            if (selectedcartridge != -1)
            {
                // The empty entry means an empty slot, so nothing is added; the list holds only
                // filled slots, in slot order.
                if (m_Cartridgeslot1.GetSelectedItem() != string.Empty)
                {
                    // an entry that is not in the list of cartridges is the unknown cartridge the slot holds
                    DBPart cartridge = m_CartridgeslotData.Find(c => c.GetDescription() == m_Cartridgeslot1.GetSelectedItem());
                    // The fallback takes the part's own cartridge at the same index as the slot.
                    slots.Add(cartridge != null ? cartridge.Identifier : m_oPart.GetCartridges()[0]);
                }
            }
        }
        if (slotCount > 1)
        {
            int selectedcartridge = m_Cartridgeslot2.GetSelectedIndex();
            if (selectedcartridge != -1)
            {
                if (m_Cartridgeslot2.GetSelectedItem() != string.Empty)
                {
                    // an entry that is not in the list of cartridges is the unknown cartridge the slot holds
                    DBPart cartridge = m_CartridgeslotData.Find(c => c.GetDescription() == m_Cartridgeslot2.GetSelectedItem());
                    slots.Add(cartridge != null ? cartridge.Identifier : m_oPart.GetCartridges()[1]);
                }
            }
        }
        m_oPart.ChangeCartridges(slots);
        // GetVisibleAccessories now filters by the new m_ControllerId, dropping incompatible known
        // accessories and zero quantities.
        m_oPart.ChangeAccessories(GetVisibleAccessories());

        MainWindow.GetInstance().GetProject().SetChanged(true);
    }

    private void OnResetConfiguration(Noesis.BaseComponent b, Noesis.RoutedEventArgs a)
    {
        // Change mode first restores the slots and accessories from the part.
        if(m_bChangeMode)
        {
            ReloadCartridgesAndAccessorys();
        }

        // Clearing every logged-in flag makes the following refresh set each box back to its
        // default.
        foreach (KeyValuePair<string, GuidedSelectionElement> entry in m_DataBoxes)
        {
            GuidedSelectionElement data = entry.Value;
            data.SetLoggedIn(false);
        }

        UpdateComboboxData();
    }

    /// <summary>
    /// Requires an exact match on all five fields. OK is enabled only for exactly one match, and
    /// only then is m_ControllerId updated; the returned count drives the fallback in
    /// UpdateComboboxData.
    /// </summary>
    private int CheckForValidController()
    {
        List<DBPartController> controllers = MainWindow.GetDB().GetAllControllerOfFamily(m_GroupName);
        controllers = MainWindow.GetDB().FilterControllersByLocalOffer(controllers,MainWindow.GetInstance().GetOffer());

        string sLocale = MainWindow.GetInstance().GetLocale();
        List<DBPartController> filteredControllers = controllers.Select(x => x).Where(x =>
                (x.GetSupplyvoltage() == m_Supplyvoltage) && (x.GetDescription_logicio() == m_Description_logicio) && 
                (x.GetConnector() == m_Connector) && (x.GetDescription_communication() == m_Description_communication) &&
                x.Cartridgeslots == m_Cartridgeslots)
                .ToList();

        if (filteredControllers.Count == 1)
        {
            m_OkButton.SetIsEnabled(true);
            m_ControllerId = filteredControllers.First().Identifier;
        }
        else
        {
            m_OkButton.SetIsEnabled(false);
        }
        return filteredControllers.Count;
    }

    private void UpdateCardrigeSlots()
    {
        // Slot boxes exist only in change mode for a known device.
        if(m_Cartridgeslot1 == null)
        {
            return;
        }

        //get the cartridges
        m_CartridgeslotData = MainWindow.GetDB().GetAllCompatibleObjectsOfType(m_ControllerId, "cartridge");

        string sLocale = MainWindow.GetInstance().GetLocale();

        //number of cardrige slots
        int cartridgeCount = Int32.Parse(m_Cartridgeslots);
        
        //update the comboboxes
        bool bSlot1TMC2SL1 = false;
        bool bSlot2TMC2SL1 = false;
        // With two slots, an index above 0 (entry 0 is the empty entry) whose text is the TMC2SL1
        // cartridge's description marks that slot. The other slot then omits TMC2SL1, so it cannot
        // be picked in both slots. The flags come from the selections before the rebuild.
        if (cartridgeCount > 1)
        {
            int cat1 = m_Cartridgeslot1.GetSelectedIndex();
            int cat2 = m_Cartridgeslot2.GetSelectedIndex();
            //check for combination of TMC2SL1 and TMC2REV1 etc.
            if (cat1 > 0 && m_CartridgeslotData.Exists(c => c.Identifier == "TMC2SL1" && c.GetDescription() == m_Cartridgeslot1.GetSelectedItem()))
            {
                bSlot1TMC2SL1 = true;
            }
            if (cat2 > 0 && m_CartridgeslotData.Exists(c => c.Identifier == "TMC2SL1" && c.GetDescription() == m_Cartridgeslot2.GetSelectedItem()))
            {
                bSlot2TMC2SL1 = true;
            }
        }

        // The part's stored cartridges are checked for identifiers the database cannot resolve,
        // which get an extra unknown entry.
        List<string> cartridges = m_oPart.GetCartridges();
        if (cartridgeCount > 0)
        {
            SetComboElementVisibility(m_guidedElement, "combo6", Noesis.Visibility.Visible);
            // Slot 1 is rebuilt without TMC2SL1 when slot 2 holds it.
            UpdateCardridgeSlot(m_Cartridgeslot1, sLocale, bSlot2TMC2SL1);
            if (cartridges.Count > 0)
            {
                //add missing local content to combo
                DBPart testPart = MainWindow.GetDB().GetPartByIdentifier(cartridges[0]);
                if (testPart == null)
                {
                    //content unknown
                    m_Cartridgeslot1.AddItem(MainWindow.GetString("DBPartUnknownDisplayNameTxt"));
                    if (m_Cartridgeslot1.GetSelectedIndex() == -1)
                    {
                        // the refresh above could not select the unknown content yet
                        m_Cartridgeslot1.SelectItem(MainWindow.GetString("DBPartUnknownDisplayNameTxt"));
                    }
                }  
            }
            // Slot 2 is collapsed here and shown again below only for a count above 1. For
            // example, a count of 1 shows only combo6, and a count of 2 shows both.
            SetComboElementVisibility(m_guidedElement, "combo7", Noesis.Visibility.Collapsed);
        }

        if (cartridgeCount > 1)
        {
            SetComboElementVisibility(m_guidedElement, "combo7", Noesis.Visibility.Visible);
            UpdateCardridgeSlot(m_Cartridgeslot2, sLocale, bSlot1TMC2SL1);
            if (cartridges.Count > 1)
            {   
                //add missing local content to combo
                DBPart testPart = MainWindow.GetDB().GetPartByIdentifier(cartridges[1]);
                if(testPart == null)
                {
                    //content unknown
                    m_Cartridgeslot2.AddItem(MainWindow.GetString("DBPartUnknownDisplayNameTxt"));
                    if (m_Cartridgeslot2.GetSelectedIndex() == -1)
                    {
                        // the refresh above could not select the unknown content yet
                        m_Cartridgeslot2.SelectItem(MainWindow.GetString("DBPartUnknownDisplayNameTxt"));
                    }
                }
            }
        }

        // A count of 0 hides both slot rows.
        if (cartridgeCount == 0)
        {
            SetComboElementVisibility(m_guidedElement, "combo6", Noesis.Visibility.Collapsed);
            SetComboElementVisibility(m_guidedElement, "combo7", Noesis.Visibility.Collapsed);
        }
    }

    /// <summary>
    /// Entry 0 is always the empty string, meaning no cartridge, followed by each compatible
    /// cartridge's description. When removeTMC2SL1 is set and the controller has more than one
    /// slot, the cartridge whose raw Description key is "enum.description.TMC2SL1" is skipped.
    /// </summary>
    private void UpdateCardridgeSlot(GuidedSelectionElement slotBox, string locale, bool removeTMC2SL1)
    {
        //save old data
        int oldData_index = slotBox.GetSelectedIndex();
        string oldData = null;
        if (oldData_index != -1)
        {
            oldData = slotBox.GetSelectedItem();
        }

        //reset combo box
        slotBox.Clear();

        //add empty
        slotBox.AddItem(string.Empty);

        //add available content
        foreach (DBPart cardLocalData in m_CartridgeslotData)
        {
            if (Int32.Parse(m_Cartridgeslots) > 1 && cardLocalData.Description == "enum.description.TMC2SL1" && removeTMC2SL1)
            {
                continue;
            }
            slotBox.AddItem(cardLocalData.GetDescription());
        }

        //check if old data is still available
        if (!slotBox.IsLoggedIn())
        {
            slotBox.SetDefault();
        }
        else
        {
           slotBox.SelectItem(oldData);
        }

        // Counts compatible cartridges, not list entries. For example, one compatible cartridge
        // gives two entries (empty and that cartridge), yet the box is disabled.
        if (m_CartridgeslotData.Count > 1)
        {
            slotBox.SetEnabled(true);
        }
        else
        {
            slotBox.SetEnabled(false);
        }
    }

    /// <summary>
    /// Builds the accessory summary from the localized format, with the quantity and name of each
    /// visible accessory. Accessories the database cannot resolve show the unknown display name.
    /// </summary>
    private void UpdateAccessories()
    {
        string accesoriesText = string.Empty;
        Dictionary<string, int> accesories = GetVisibleAccessories();
        foreach (KeyValuePair<string, int> entry in accesories)
        {
            string displayName = string.Empty;
            DBPart testPart = MainWindow.GetDB().GetPartByIdentifier(entry.Key);
            if(testPart!=null)
            {
                displayName = MainWindow.GetDB().GetDescription(entry.Key);
            }
            else
            {
                displayName = MainWindow.GetString("DBPartUnknownDisplayNameTxt");
            }
            
            accesoriesText += string.Format(MainWindow.GetString("format.bom.accessories.controller"), entry.Value, displayName);
        }
        //remove comma at the end
        int index = accesoriesText.LastIndexOf(",");
        if (index >= 0)
        {
            accesoriesText = accesoriesText.Remove(index);
        }

        m_AccessoryUI.SetText(accesoriesText);
    }

    /// <summary>
    /// Keeps entries compatible with m_ControllerId or unknown to the database, dropping zero
    /// quantities. For example, {A:2, B:0, C:1}, with A and B compatible and C unknown, gives {A:2,
    /// C:1}.
    /// </summary>
    private Dictionary<string, int> GetVisibleAccessories()
    {
        //get all possible accessories
        List<string> allowedAccessories = MainWindow.GetDB().GetAllCompatibleObjectsOfType(m_ControllerId, "accessory").Select(part => part.Identifier).ToList();
       
        Dictionary<string, int> usedAccessories = new Dictionary<string, int>();
        //get all used accessories of current device
        foreach (KeyValuePair<string, int> entry in m_AccessoryData)
        {
           DBPart testPart = MainWindow.GetDB().GetPartByIdentifier(entry.Key);
           if (allowedAccessories.Contains(entry.Key) || testPart==null)
           {
               if(entry.Value!=0)
               {
                   usedAccessories.Add(entry.Key, entry.Value);
               }
           }
        }
        return usedAccessories;
    }

    /// <summary>
    /// Replaces this dialog with the family selection dialog.
    /// </summary>
    private void OnButtonBack(Noesis.BaseComponent b, Noesis.RoutedEventArgs a)
    {
        CloseDialog();
        SelectControllerFamilyWindow.OpenDialog();
    }

    private void OnDelete(Noesis.BaseComponent b, Noesis.RoutedEventArgs a)
    {
        // The popup's buttons are labelled No and Yes, and the callback receives the clicked
        // button's text.
        GenericInfoPopup.OpenDialog(
            MainWindow.GetString("DeleteControllerPopupTitleTxt"),
            MainWindow.GetString("DeleteControllerPopupContentTxt"),
            MainWindow.GetString("GlobalNoBtn"),
            MainWindow.GetString("GlobalYesBtn"),
            OnDeleteCallback);
    }

    private bool OnDeleteCallback(string ButtonName)
    {
        // Compared against the localized Yes text; only Yes closes the dialog and removes the
        // current configuration, and both paths return true.
        if (ButtonName == MainWindow.GetString("GlobalYesBtn"))
        {
            CloseDialog();
            MainWindow.GetInstance().GetProject().RemoveCurrentConfiguration();
            return true;
        }
        return true;
    }

    public static void SetUIVisibility(Noesis.Visibility visible)
    {
        // Acts on the static field, i.e. the most recently opened dialog.
        m_UIListWindow.SetVisibility(visible);
    }

    /// <summary>
    /// The headline is the family part's display name, with m_GroupName used as its identifier, and
    /// " (id)" appended once a controller is resolved, e.g. "Family (X1)". The family part must
    /// exist, or GetDisplayName is called on null.
    /// </summary>
    private void UpdatePartHeadline()
    {
        DBPart pMaster =  MainWindow.GetDB().GetPartByIdentifier(m_GroupName);
        string controllerName;
        controllerName = pMaster.GetDisplayName();
        if (m_ControllerId.Length>0)
        {
            controllerName = controllerName + " (" + m_ControllerId + ")";
        }
        m_guidedElement.SetGroupName(controllerName);
    }

    /// <summary>
    /// Builds a looser filter: logged-in boxes always constrain, and with bUseDefaults a box whose
    /// value equals its default constrains too, while every other field is left free. On any match,
    /// the first controller's five values are adopted and selected in the boxes. Returns the match
    /// count.
    /// </summary>
    public int AdjustComboboxesToMatchingDevice(bool bUseDefaults)
    {
        List<DBPartController> controllers = MainWindow.GetDB().GetAllControllerOfFamily(m_GroupName);
        controllers = MainWindow.GetDB().FilterControllersByLocalOffer(controllers, MainWindow.GetInstance().GetOffer());

        string sLocale = MainWindow.GetInstance().GetLocale();
        string strSupplyVoltage = string.Empty;
        string strDescriptionLo = string.Empty;
        string strConnector = string.Empty;
        string strDescriptionCom = string.Empty;
        string strCartdridgeSlots = string.Empty;

        bool bSupplyVoltage = false;
        bool bDescriptionLo = false;
        bool bConnector = false;
        bool bDescriptionCom = false;
        bool bCartdridgeSlots = false;

        if (m_DataBoxes["supplyvoltage"].IsLoggedIn())
        {
            strSupplyVoltage  = m_Supplyvoltage;
            bSupplyVoltage = true;
        }
        else if(bUseDefaults && m_DataBoxes["supplyvoltage"].GetDefault() == m_Supplyvoltage)
        {
            strSupplyVoltage = m_Supplyvoltage;
            bSupplyVoltage = true;
        }

        if (m_DataBoxes["description_logicio"].IsLoggedIn())
        {
            strDescriptionLo = m_Description_logicio;
            bDescriptionLo = true;
        }
        else if(bUseDefaults && m_DataBoxes["description_logicio"].GetDefault() == m_Description_logicio)
        {
            strDescriptionLo = m_Description_logicio;
            bDescriptionLo = true;
        }

        if (m_DataBoxes["connector"].IsLoggedIn())
        {
            strConnector = m_Connector;
            bConnector = true;
        }
        else if (bUseDefaults && m_DataBoxes["connector"].GetDefault() == m_Connector)
        {
            strConnector = m_Connector;
            bConnector = true;
        }

        if (m_DataBoxes["description_communication"].IsLoggedIn())
        {
            strDescriptionCom = m_Description_communication;
            bDescriptionCom = true;
        }
        else if (bUseDefaults && m_DataBoxes["description_communication"].GetDefault() == m_Description_communication)
        {
            strDescriptionCom = m_Description_communication;
            bDescriptionCom = true;
        }

        if (m_DataBoxes["cartridgeslots"].IsLoggedIn())
        {
            strCartdridgeSlots = m_Cartridgeslots;
            bCartdridgeSlots = true;
        }
        else if (bUseDefaults && m_DataBoxes["cartridgeslots"].GetDefault() == m_Cartridgeslots)
        {
            strCartdridgeSlots = m_Cartridgeslots;
            bCartdridgeSlots = true;
        }

        // An unconstrained field passes through the ": true" branch of its conditional.
        List<DBPartController> filteredControllers = controllers.Select(x => x).Where(x =>
                (bSupplyVoltage? x.GetSupplyvoltage() == strSupplyVoltage:true) && (bDescriptionLo? x.GetDescription_logicio() == strDescriptionLo:true) &&
                (bConnector? x.GetConnector() == strConnector:true) && (bDescriptionCom? x.GetDescription_communication() == strDescriptionCom:true) &&
                (bCartdridgeSlots ? x.Cartridgeslots == strCartdridgeSlots : true))
                .ToList();

        // The first controller in list order decides the adopted values.
        if (filteredControllers.Count > 0)
        {
            m_Supplyvoltage = filteredControllers[0].GetSupplyvoltage();
            m_Description_logicio = filteredControllers[0].GetDescription_logicio();
            m_Connector = filteredControllers[0].GetConnector();
            m_Description_communication = filteredControllers[0].GetDescription_communication();
            m_Cartridgeslots = filteredControllers[0].Cartridgeslots;

            m_DataBoxes["supplyvoltage"].SelectItem(m_Supplyvoltage);
            m_DataBoxes["description_logicio"].SelectItem(m_Description_logicio);
            m_DataBoxes["connector"].SelectItem(m_Connector);
            m_DataBoxes["description_communication"].SelectItem(m_Description_communication);
            m_DataBoxes["cartridgeslots"].SelectItem(m_Cartridgeslots);
        }

        return filteredControllers.Count;
    }
}
