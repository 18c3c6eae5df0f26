/*
 * Keeps one controller configuration as up to two islands of ConfigurationPart lists and mirrors
 * changes into a Noesis UIConfiguration control, whose rows, add buttons and annotation panels it
 * looks up by name. AddPart is the entry point for both user input and Load: it picks the island
 * and index of a new part, inserts the part into the data list and into the matching UI panel at
 * the same position, updates the TM3 slot counters and refreshes annotations and the add buttons.
 * Adding the transmitter opens the second island and adds the receiver automatically, and removing
 * either one through RemoveExtension tears the second island down again. The counters
 * m_nCurrentTm3Count, m_nFirstTm3Count and m_nMaxTm3Count are shared by AddPart, RemovePart and
 * CountTm3, and they feed the slot texts and IsTm3InsertionPossible. Init must run first, because
 * it creates the island list, the UI control and the annotation borders that
 * UpdateAnnotationValues later fills by part index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

/// <summary>
/// Holds the islands and counters for one configuration. Each instance owns one UIConfiguration
/// control, which Init creates and which Remove, RemoveFromPanel and MoveToPanel detach or move.
/// </summary>
public class Configuration
{
    #region Variables

    public enum CurrentStatus
    { 
        neutral,
        normal,
        alerted
    }

    /// <summary>
    /// Number of TM3 slots per island. The slot texts show it as each row's limit, and
    /// m_nMaxTm3Count grows by this amount for each island.
    /// </summary>
    public const int c_MaxTm3PerIsland = 7;
    public const int c_MaxIslands = 2;
    /// <summary>
    /// Number of annotation cells Init creates per row. UpdateAnnotationValues addresses the cells
    /// by part index, so an island must not hold more parts than this.
    /// </summary>
    private const int c_MaxAnnotationsPerIsland = 12;

    /// <summary>
    /// Island 0 is the first row. Init creates it, and AddPart appends island 1 only when the
    /// transmitter is added while on island 0, so the code builds at most two entries.
    /// </summary>
    private List<List<ConfigurationPart>> m_aIslands;
    /// <summary>
    /// The control built in Init; every named element lookup in this class goes through it.
    /// </summary>
    private Noesis.UIConfiguration m_UIConfig;
    /// <summary>
    /// The island that receives new parts when no insertion rule in AddPart applies. It is 0 until
    /// the transmitter is added, then 1, and RemoveExtension sets it back to 0.
    /// </summary>
    private int m_nCurrentIsland;
    /// <summary>
    /// TM3 slot users across all islands: extensions whose bus type is not TM4 and that are neither
    /// transmitter nor receiver.
    /// </summary>
    public int m_nCurrentTm3Count;
    /// <summary>
    /// The share of m_nCurrentTm3Count that lies in island 0. Island 1's usage is the difference
    /// between the two counters.
    /// </summary>
    private int m_nFirstTm3Count;
    /// <summary>
    /// c_MaxTm3PerIsland for each island: 7 with one island, 14 once the transmitter opens the
    /// second.
    /// </summary>
    public int m_nMaxTm3Count;
    /// <summary>
    /// Changed only through SetShowAnnotations, and applied at the next UpdateAnnotationsVisibility
    /// call.
    /// </summary>
    private bool m_bShowAnnotations;

    #endregion

    #region "Public"

    /// <summary>
    /// Init
    /// </summary>
    public void Init()
    {
        // Resets to one empty island with 7 TM3 slots. All other members use m_aIslands and
        // m_UIConfig, so this must be called before any of them.
        m_aIslands = new List<List<ConfigurationPart>>();

        List<ConfigurationPart> island = new List<ConfigurationPart>();
        m_aIslands.Add(island);

        m_nCurrentIsland = 0;
        m_nFirstTm3Count = 0;
        m_nCurrentTm3Count = 0;
        m_nMaxTm3Count = c_MaxTm3PerIsland;

        // The root framework is used only to find the ConfigurationList panel that the control is
        // added to.
        Noesis.FrameworkElement oRootFramework = MainWindow.GetInstance().GetRootFramework();

        // Get UIConfiguration xaml and add it to list
        m_UIConfig = new Noesis.UIConfiguration();
        // Layout changes of the control only raise a flag on MainWindow through OnLayoutUpdate;
        // the annotations are not recomputed here.
        m_UIConfig.m_OnLayoutUpdate += new Noesis.UIConfiguration.OnLayoutUpdateEvent(OnLayoutUpdate);

        Noesis.StackPanel configurationControlList = oRootFramework.FindName<Noesis.StackPanel>("ConfigurationList");
        configurationControlList.GetChildren().Add(m_UIConfig);

        // init to one island
        m_UIConfig.ShowIslands(1);

        // Both add buttons share one handler. The island a new part goes to is decided later in
        // AddPart from m_nCurrentIsland and the insertion rules, not from which button was
        // pressed.
        Noesis.Button plusButton = m_UIConfig.FindName<Noesis.Button>("btnAreaLarge1");
        plusButton.Click += OnAddPart;

        Noesis.Button plusButton2 = m_UIConfig.FindName<Noesis.Button>("btnAreaLarge2");
        plusButton2.Click += OnAddPart;

        // Annotation Boxes first island
        Noesis.StackPanel p24v1 = m_UIConfig.FindName<Noesis.StackPanel>("ConfigRow1Info24vPanel");
        Noesis.StackPanel p24v2 = m_UIConfig.FindName<Noesis.StackPanel>("ConfigRow2Info24vPanel");
        Noesis.StackPanel p5v1 = m_UIConfig.FindName<Noesis.StackPanel>("ConfigRow1Info5vPanel");
        Noesis.StackPanel p5v2 = m_UIConfig.FindName<Noesis.StackPanel>("ConfigRow2Info5vPanel");
        Noesis.StackPanel pWidth1 = m_UIConfig.FindName<Noesis.StackPanel>("ConfigRow1InfoWidthPanel");
        Noesis.StackPanel pWidth2 = m_UIConfig.FindName<Noesis.StackPanel>("ConfigRow2InfoWidthPanel");

        // Pre-creates c_MaxAnnotationsPerIsland value cells in each of the six annotation panels
        // looked up above. UpdateAnnotationValues later shows the first n cells for n parts and
        // collapses the rest.
        for (int i = 0; i < c_MaxAnnotationsPerIsland; i++)
        {
            p24v1.GetChildren().Add(CreateAnnotationValue());
            p24v2.GetChildren().Add(CreateAnnotationValue());
            p5v1.GetChildren().Add(CreateAnnotationValue());
            p5v2.GetChildren().Add(CreateAnnotationValue());
            pWidth1.GetChildren().Add(CreateAnnotationValue());
            pWidth2.GetChildren().Add(CreateAnnotationValue());
        }

        // Update texts on config panel row 1
        SetTexts();
    }

    /// <summary>
    /// Create Annaotion Values
    /// </summary>
    public Noesis.Border CreateAnnotationValue()
    {
        // Builds one annotation cell: a styled Border wrapping a styled TextBlock.
        // UpdateAnnotationValues reaches the text through GetChild, so the Border must keep
        // exactly this one child.
        Noesis.Border poBox = new Noesis.Border();
        Noesis.Style poStyle = MainWindow.GetResources().FindName<Noesis.Style>("ZallanexAnnotationValueBorder");
        poBox.SetStyle(poStyle);

        Noesis.TextBlock poValue = new Noesis.TextBlock();
        poStyle = MainWindow.GetResources().FindName<Noesis.Style>("ZallanexAnnotationValue");
        poValue.SetStyle(poStyle);

        poBox.SetChild(poValue);

        return poBox;
    }

    /// <summary>
    /// Add Part
    /// </summary>
    public ConfigurationPart AddPart(string strIdentifier, bool bLoading=false)
    {
        // A transmitter is refused once a second island is active. The user gets a popup and the
        // caller gets null, and nothing is added to the islands or to the parts list.
        if (strIdentifier == GetTransmitterId() && m_nCurrentIsland != 0)
        {
            GenericInfoPopup.OpenDialog(MainWindow.GetString("ConfigurationPopUpTitleTxt"), MainWindow.GetString("ConfigurationDoubleTransmitterTxt"), MainWindow.GetString("ConfigurationPopUpCloseBtn"), null);
            return null;
        }

        // The part is initialised before the TM4 check because its type and bus type come from it.
        // If the part is then refused, its UI element is created but never placed in a panel.
        ConfigurationPart oConfigPart = new ConfigurationPart();
        Noesis.UIConfigurationPart oPart = oConfigPart.Init(strIdentifier);

        // Check for double TM4
        if (IsTm4AlreadyInConfig(oConfigPart, strIdentifier))
        {
            ShowDoubleTM4Popup();
            return null;
        }

        // The part is put on the project's parts list before its position is decided. The
        // transmitter branch further down also adds the cable identifier.
        MainWindow.GetInstance().GetProject().AddToPartsList(strIdentifier);
        // bPositionChanges records that one of the three rules below chose the island, and
        // possibly an index, instead of a plain append to the current island.
        bool bPositionChanges = false;
        int nInsertIsland = -1;
        int nInsertIndex = -1;

        // Rule 1: a TM3 extension goes into island 0 just before the first TM2 extension there.
        // Example: island 0 = [controller, A(TM3), B(TM2)] and a new TM3 part C gets index 2,
        // giving [controller, A, C, B].
        if (oConfigPart.GetType() == "extension" && !IsTransmitterOrReceiver(strIdentifier) && oConfigPart.GetBusType() == "TM3")
        {
            for (int i = 0; i < m_aIslands[0].Count; i++)
            {
                ConfigurationPart oExistingPart = m_aIslands[0][i];
                if (oExistingPart.GetType() == "extension" && oExistingPart.GetBusType()=="TM2")
                {
                    bPositionChanges = true;
                    nInsertIndex = i;
                    nInsertIsland = 0;
                    break;
                }
            }
        }

        // Rule 2: while working on island 1, if island 1 already holds more than 7 parts and
        // island 0 still has free TM3 slots, the part goes into island 0 at Count - 1, which is in
        // front of its last entry. This overrides an index chosen by rule 1.
        if (!IsTransmitterOrReceiver(strIdentifier) && m_nCurrentIsland == 1 && m_aIslands[1].Count > 7 && m_nFirstTm3Count < c_MaxTm3PerIsland)
        {
            bPositionChanges = true;
            nInsertIsland = 0;
            nInsertIndex = m_aIslands[0].Count - 1;
        }

        // Special TM4
        if (oConfigPart.GetType() == "extension" && oConfigPart.GetBusType() == "TM4")
        {
            // Rule 3 overrides the others: a TM4 extension always goes to island 0, at index 0 for
            // user input. When loading, the index from the earlier rules is kept, which is -1
            // unless rule 2 applied, so the part is appended in saved order.
            bPositionChanges = true;
            // Do not change index since this is a normal saved configuration extension
            if (!bLoading)
            {
                nInsertIndex = 0;
            }
            nInsertIsland = 0;
        }

        // Insert object to data
        if (bPositionChanges)
        {
            // -1 means no index was chosen, so the part is appended to the chosen island.
            if (nInsertIndex == -1)
            {
                m_aIslands[nInsertIsland].Add(oConfigPart);
            }
            else
            {
                m_aIslands[nInsertIsland].Insert(nInsertIndex, oConfigPart);
            }
        }
        else
        {
            // Default case: the part is appended to the current island.
            m_aIslands[m_nCurrentIsland].Add(oConfigPart);
        }

        Noesis.Panel oPanelRow;
        // Add Element to Panel
        if (oConfigPart.GetType() == "extension")
        {
            // TM4 parts are shown in a separate left panel rather than the centre row, even though
            // their data sits in island 0.
            if (oConfigPart.GetBusType() == "TM4")
            {
                oPanelRow = m_UIConfig.FindName<Noesis.Panel>("ConfigRow1Left");
            }
            else if (m_nCurrentIsland == 0 || (bPositionChanges && nInsertIsland == 0))
            {
                oPanelRow = m_UIConfig.FindName<Noesis.Panel>("ConfigRow1Center");
                // A transmitter can only reach this point while island 0 is current, so it is
                // always linked as cable connection 1 on row 1.
                if (IsTransmitter(strIdentifier))
                {
                    m_UIConfig.SetCableConnection1(oPart);
                }

                // The centre panel holds no TM4 elements, so a data index into island 0 is reduced
                // by the TM4 count to get the panel index. Example: island 0 = [TM4, controller,
                // X(TM2)] and a TM3 part at data index 2 lands at panel index 2 - 1 = 1, before X.
                if (nInsertIndex != -1)
                {
                    nInsertIndex = nInsertIndex - GetTm4Count();
                }
            }
            else
            {
                oPanelRow = m_UIConfig.FindName<Noesis.Panel>("ConfigRow2Center");
                // Cable connection 2 is set only when the receiver is the first part of island 1.
                // That is the case for the automatic AddPart call made from the transmitter
                // branch.
                if (IsReceiver(strIdentifier) && m_aIslands[m_nCurrentIsland].Count==1)
                {
                    m_UIConfig.SetCableConnection2(oPart);
                }
            }
        }
        else
        {
            // Parts that are not extensions, such as a controller, go to row 1's centre panel
            // whatever the current island is.
            oPanelRow = m_UIConfig.FindName<Noesis.StackPanel>("ConfigRow1Center");
        }


        if (bPositionChanges)
        {
            if (nInsertIndex == -1)
            {
                oPanelRow.GetChildren().Add(oPart);
            }
            else
            {
                // The panel insert uses the adjusted index, so data order and panel order stay
                // aligned. The uint cast needs nInsertIndex >= 0, which holds because -1 takes the
                // Add branch.
                oPanelRow.GetChildren().Insert((uint)nInsertIndex, oPart);
            }
        }
        else
        {
            oPanelRow.GetChildren().Add(oPart);
        }

        oConfigPart.SetPanel(oPanelRow);
        oConfigPart.UpdateUIElement();

        // Count extenders for tm3-slots info
        if (oConfigPart.GetType() == "extension" && oConfigPart.GetBusType() != "TM4" && !IsTransmitterOrReceiver(strIdentifier))
        {
            // Same slot rule as CountTm3 and RemovePart. A part counts toward island 0 when it
            // landed there, either by default while island 0 is current or through an insertion
            // rule.
            m_nCurrentTm3Count++;

            if (m_nCurrentIsland == 0 || (bPositionChanges && nInsertIsland == 0))
            {
                m_nFirstTm3Count++;
            }
        }

        // Update count
        UpdateTm3Count();

        // Adding the transmitter on island 0 opens island 1. The slot limit grows by 7, the
        // control shows two rows, the cable goes onto the parts list, and the receiver is added by
        // a recursive AddPart call that lands in the new island because m_nCurrentIsland is
        // already 1.
        if (IsTransmitter(strIdentifier) && m_nCurrentIsland < 1)
        {
            // Create new island for transmitter (only for one island)
            List<ConfigurationPart> island = new List<ConfigurationPart>();
            m_aIslands.Add(island);
            m_nMaxTm3Count = m_nMaxTm3Count + c_MaxTm3PerIsland;

            m_nCurrentIsland++;
            m_UIConfig.ShowIslands(2);
            MainWindow.GetInstance().GetProject().AddToPartsList(GetCableId());
            AddPart(GetReceiverId());
        }

        // Update annotations
        UpdateAnnotationValues();
        UpdateAnnotationsVisibility();

        // Run last so that the add buttons reflect whether the new part reports an unknown device.
        UpdateUnknownDeviceStatus();

        return oConfigPart;
    }

    /// <summary>
    /// Called on button add extension pressed
    /// </summary>
    private void OnAddPart(Noesis.BaseComponent sender, Noesis.RoutedEventArgs args)
    {
        // Marks this configuration as the project's current one, then opens the extension family
        // dialog.
        MainWindow.GetInstance().GetProject().SetCurrentConfigIndexByConfiguration(this);
        SelectExtensionFamilyWindow.OpenDialog();
    }

    /// <summary>
    /// Update tm3 count
    /// </summary>
    private void UpdateTm3Count()
    {
        // Row 1 shows island 0's usage against 7. Row 2, written only once a second island exists,
        // shows the remainder. Example: a current count of 9 and a first count of 7 give 7 and 2,
        // each against 7.
        string strText = string.Format(MainWindow.GetString("format.annotations.tm3count"), m_nFirstTm3Count, c_MaxTm3PerIsland);
        m_UIConfig.SetTm3Count(0, strText);

        if (m_aIslands.Count > 1)
        {
            strText = string.Format(MainWindow.GetString("format.annotations.tm3count"), m_nCurrentTm3Count- m_nFirstTm3Count, c_MaxTm3PerIsland);
            m_UIConfig.SetTm3Count(1, strText);
        }

    }

    /// <summary>
    /// Applies m_bShowAnnotations to both TM3 count rows, both info grids and every part. Row 2's
    /// info grid is shown only while the second island is active, even when annotations are on.
    /// </summary>
    public void UpdateAnnotationsVisibility()
    {
        bool bShow = m_bShowAnnotations;
        Noesis.StackPanel poTMRow1 = m_UIConfig.FindName<Noesis.StackPanel>("Tm3PanelRow1");
        Noesis.StackPanel poTMRow2 = m_UIConfig.FindName<Noesis.StackPanel>("Tm3PanelRow2");
        Noesis.Grid poRow1 = m_UIConfig.FindName<Noesis.Grid>("ConfigRow1Info");
        Noesis.Grid poRow2 = m_UIConfig.FindName<Noesis.Grid>("ConfigRow2Info");

        if (bShow)
        {
            poTMRow1.SetVisibility(Noesis.Visibility.Visible);
            poTMRow2.SetVisibility(Noesis.Visibility.Visible);
            poRow1.SetVisibility(Noesis.Visibility.Visible);
            if (m_nCurrentIsland > 0)
            {
                poRow2.SetVisibility(Noesis.Visibility.Visible);
            }
            else
            {
                poRow2.SetVisibility(Noesis.Visibility.Collapsed);
            }
        }
        else
        {
            poTMRow1.SetVisibility(Noesis.Visibility.Collapsed);
            poTMRow2.SetVisibility(Noesis.Visibility.Collapsed);
            poRow1.SetVisibility(Noesis.Visibility.Collapsed);
            poRow2.SetVisibility(Noesis.Visibility.Collapsed);
        }

        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];
            for (int i = 0; i < island.Count; i++)
            {
                ConfigurationPart oPart = island[i];
                oPart.ShowAnnotations(bShow);
            }
        }
    }

    /// <summary>
    /// Get power data in Island
    /// </summary>
    private int GetPowerAvailable(string strBus, int island)
    {
        // Sums the positive current values of one island's parts for the given bus key, which is
        // what the island supplies. An island index that does not exist throws, and the catch
        // turns that into 0.
        try
        {
            int nValue = 0;
            List<ConfigurationPart> configIsland = m_aIslands[island];
            for (int i = 0; i < configIsland.Count; i++)
            {
                ConfigurationPart oPart = configIsland[i];
                int nPartVal = oPart.GetCurrentValue(strBus);
                if (nPartVal > 0)
                {
                    nValue += nPartVal;
                }
            }
            return nValue;
        }
        catch (Exception)
        {

        }

        return 0;
    }

    /// <summary>
    /// Get power data in Island
    /// </summary>
    private int GetPowerConsumption(string strBus, int island)
    {
        // Walks the island like GetPowerAvailable but sums only negative values, so the result is
        // zero or below; callers negate it for display. A missing island gives 0.
        try
        {
            int nValue = 0;
            List<ConfigurationPart> configIsland = m_aIslands[island];

            for (int i = 0; i < configIsland.Count; i++)
            {
                ConfigurationPart oPart = configIsland[i];
                int nPartVal = oPart.GetCurrentValue(strBus);
                if (nPartVal < 0)
                {
                    nValue += nPartVal;
                }
            }
            return nValue;
        }
        catch (Exception)
        {

        }
        return 0;
    }

    /// <summary>
    /// Get power data upTo a certein part in Island
    /// </summary>
    private int GetPowerConsumptionUpTo(string strBus, int nMaxIsland, int nMaxPart)
    {
        // Sums the negative values of all islands up to nMaxIsland, stopping in that last island
        // before index nMaxPart. Example: nMaxIsland 1 and nMaxPart 2 take every part of island 0
        // and parts 0 and 1 of island 1. This method has no try/catch, so an island index beyond
        // m_aIslands throws.
        int nValue = 0;
        for (int j = 0; j <= nMaxIsland; j++)
        {
            List<ConfigurationPart> configIsland = m_aIslands[j];
            for (int i = 0; i < configIsland.Count; i++)
            {
                if (j >= nMaxIsland && i >= nMaxPart)
                {
                    break;
                }
                ConfigurationPart oPart = configIsland[i];
                int nPartVal = oPart.GetCurrentValue(strBus);
                if (nPartVal < 0)
                {
                    nValue += nPartVal;
                }
            }
        }
        return nValue;
    }

    /// <summary>
    /// Only stores the flag; call UpdateAnnotationsVisibility to apply it.
    /// </summary>
    public void SetShowAnnotations(bool bShow)
    {
        m_bShowAnnotations = bShow;
    }

    /// <summary>
    /// Remove
    /// </summary>
    public void Remove()
    {
        // Takes the whole control out of its parent StackPanel and lets each part remove itself.
        // For a transmitter, the cable that AddPart put on the project's parts list is removed
        // from it as well.
        Noesis.StackPanel oPanel = m_UIConfig.GetParent().As<Noesis.StackPanel>();
        oPanel.GetChildren().Remove(m_UIConfig);

        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];
            for (int i = 0; i < island.Count; i++)
            {
                ConfigurationPart oPart = island[i];
                oPart.Remove();

                if(IsTransmitter(oPart.GetIdentifier()))
                    MainWindow.GetInstance().GetProject().RemoveFromPartsList(GetCableId());

            }
        }
    }

    /// <summary>
    /// Expects the control's parent to be a StackPanel, like the ConfigurationList panel used in
    /// Init.
    /// </summary>
    public void RemoveFromPanel()
    {
        Noesis.StackPanel oPanel = m_UIConfig.GetParent().As<Noesis.StackPanel>();
        oPanel.GetChildren().Remove(m_UIConfig);
    }

    /// <summary>
    /// Detaches the control first and then adds it to the new panel; the parts stay in their rows
    /// inside the control.
    /// </summary>
    public void MoveToPanel(Noesis.Panel oPanel)
    {
        RemoveFromPanel();
        oPanel.GetChildren().Add(m_UIConfig);
    }

    /// <summary>
    /// Save configuration
    /// </summary>
    public System.Xml.Linq.XElement Save()
    {
        // Flattens all islands in order, island 0 then island 1, into SaveParts records, and Load
        // replays this order through AddPart. The receiver is written too, but Load skips it
        // because adding the transmitter recreates it.
        var save = new List<SaveParts>();

        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];
            for (int i = 0; i < island.Count; i++)
            {
                ConfigurationPart oPart = island[i];
                SaveParts newPart = new SaveParts();
                newPart.m_Identifier = oPart.GetIdentifier();

                newPart.m_Cartridges = new List<string>();
                if (oPart.HasCartridges())
                {
                    foreach (string cartridge in oPart.GetCartridges())
                    {
                        newPart.m_Cartridges.Add(cartridge);
                    }
                }

                newPart.m_Accessories = new Dictionary<string, int>();
                if (oPart.HasAccessories())
                {
                    foreach (var accessory in oPart.GetAccessories())
                    {
                        newPart.m_Accessories.Add(accessory.Key, accessory.Value);
                    }
                }
                save.Add(newPart);
            }
        }


        // Produces <parts><part><identifier/>[cartridges][accessories]</part>...</parts>. The
        // optional writers return null for empty collections, and LINQ to XML ignores null
        // content, so those elements are left out.
        var doc = new XElement("parts",
            from part in save
            select new XElement("part",
                new XElement("identifier", part.m_Identifier),
                WriteOptionalDataCartridges(part.m_Cartridges ,"cartridges", "identifier"),
                WriteOptionalDataAccessories(part.m_Accessories, "accessories", "accessory", "identifier", "count")));

        return doc;
    }

    /// <summary>
    /// Returns null for an empty list. Otherwise returns &lt;motherTag&gt; with one
    /// &lt;childTag&gt; per entry, for example
    /// &lt;cartridges&gt;&lt;identifier&gt;..&lt;/identifier&gt;&lt;/cartridges&gt;.
    /// </summary>
    private XElement WriteOptionalDataCartridges(List<string> additionalData, string motherTag, string childTag)
    {
        var element = (XElement)null;
        if (additionalData.Count > 0)
        {
            element = new XElement(motherTag,
                                   from child in additionalData
                                   select new XElement(childTag, child));
        }
        return element;
    }

    /// <summary>
    /// Returns null for an empty dictionary. Otherwise returns &lt;motherTag1&gt; with one
    /// &lt;motherTag2&gt; per entry, holding the key in &lt;childTag1&gt; and the count in
    /// &lt;childTag2&gt;.
    /// </summary>
    private XElement WriteOptionalDataAccessories(Dictionary<string, int> additionalData, string motherTag1, string motherTag2, string childTag1, string childTag2)
    {
        var element = (XElement)null;
        if (additionalData.Count > 0)
        {
            element = new XElement(motherTag1,
                from child in additionalData
                select new XElement(new XElement(motherTag2,
                                                new XElement(childTag1, child.Key),
                                                new XElement(childTag2, child.Value)
                    )
                )
            );
        }
        return element;
    }

    /// <summary>
    /// Expects an element that contains the &lt;parts&gt; element written by Save, not that element
    /// itself. Parts are added with bLoading set, so TM4 extensions keep their saved position.
    /// </summary>
    public void Load(XElement data)
    {
        // Read data
        var dataParts =
            from con in data.Element("parts").Elements()
            select con;

        foreach (var part in dataParts)
        {
            string identifier = (string)part.Element("identifier");

            // The receiver is skipped because adding the transmitter already puts a receiver into
            // island 1. Adding the saved one as well would place a second receiver there.
            if (!IsReceiver(identifier))
            {
                ConfigurationPart oConfigPart = AddPart(identifier, true);

                if (part.Element("cartridges") != null)
                {
                    var cartridges = from carts in part.Element("cartridges").Elements()
                                     select carts;

                    List<string> cartridgeList = new List<string>();

                    foreach (var carts in cartridges)
                    {
                        string cartridge = carts.Value;
                        cartridgeList.Add(cartridge);
                    }

                    // Cartridge identifiers are handed over in their saved order.
                    oConfigPart.ChangeCartridges(cartridgeList);
                }

                if (part.Element("accessories") != null)
                {
                    var accessories = from access in part.Element("accessories").Elements()
                                      select access;

                    Dictionary<string, int> accessoryList = new Dictionary<string, int>();

                    foreach (var access in accessories)
                    {
                        string accessory = access.Element("identifier").Value;
                        // A missing count element or a non-numeric count throws, and a repeated
                        // accessory identifier makes Dictionary.Add throw, so malformed data stops
                        // the load part-way through.
                        int count = int.Parse(access.Element("count").Value);

                        accessoryList.Add(accessory, count);
                    }

                    oConfigPart.ChangeAccessories(accessoryList);
                }
            }
        }
    }

    /// <summary>
    /// Returns false once the TM3 users across all islands reach the limit, for example 7 of 7 with
    /// one island. It does not check which island still has room.
    /// </summary>
    public bool IsTm3InsertionPossible()
    {
        if (m_nCurrentTm3Count >= m_nMaxTm3Count)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Pure identity checks against the fixed identifiers below. They compare whole strings with
    /// ==, so case and spacing must match exactly.
    /// </summary>
    public static bool IsTransmitterOrReceiver(string identifier)
    {
        if (IsTransmitter(identifier) == true)
        {
            return true;
        }

        if (IsReceiver(identifier) == true)
        {
            return true;
        }

        return false;
    }

    public static bool IsTransmitter(string identifier)
    {
        if (identifier == Configuration.GetTransmitterId())
        {
            return true;
        }

        return false;
    }

    public static bool IsReceiver(string identifier)
    {
        if (identifier == Configuration.GetReceiverId())
        {
            return true;
        }

        return false;
    }

    public static string GetTransmitterId()
    {
        return "TM3XTRA1";
    }

    public static string GetReceiverId()
    {
        return "TM3XREC1";
    }

    /// <summary>
    /// The cable has no ConfigurationPart of its own in this class; AddPart, Remove and
    /// RemoveExtension add or remove it directly on the project's parts list.
    /// </summary>
    public static string GetCableId()
    {
        return "VDIP184546050";
    }

    /// <summary>
    /// 0 while there is one island, 1 after the transmitter has been added.
    /// </summary>
    public int GetCurrentIslandIndex()
    {
        return m_nCurrentIsland;
    }

    /// <summary>
    /// In capture mode the add buttons and TM3 count texts are hidden, and each part receives the
    /// same flag. Leaving capture mode shows only the add button that matches the island count and
    /// leaves the other button's visibility as it was.
    /// </summary>
    public void SetCaptureMode(bool bShow)
    {
        Noesis.Button plusButton = m_UIConfig.FindName<Noesis.Button>("btnAreaLarge1");
        Noesis.Button plusButton2 = m_UIConfig.FindName<Noesis.Button>("btnAreaLarge2");
        Noesis.TextBlock tmCount1 = m_UIConfig.FindName<Noesis.TextBlock>("Tm3CountRow1");
        Noesis.TextBlock tmCount2 = m_UIConfig.FindName<Noesis.TextBlock>("Tm3CountRow2");
        Noesis.TextBlock txtCount1 = m_UIConfig.FindName<Noesis.TextBlock>("DescTm3CountRow1");
        Noesis.TextBlock txtCount2 = m_UIConfig.FindName<Noesis.TextBlock>("DescTm3CountRow2");

        if (bShow)
        {
            plusButton.SetVisibility(Noesis.Visibility.Collapsed);
            plusButton2.SetVisibility(Noesis.Visibility.Collapsed);
            tmCount1.SetVisibility(Noesis.Visibility.Collapsed);
            tmCount2.SetVisibility(Noesis.Visibility.Collapsed);
            txtCount1.SetVisibility(Noesis.Visibility.Collapsed);
            txtCount2.SetVisibility(Noesis.Visibility.Collapsed);
        }
        else
        {
            if (GetIslandCount() == 1)
            {
                plusButton.SetVisibility(Noesis.Visibility.Visible);
            }
            else if(GetIslandCount() == 2)
            {
                plusButton2.SetVisibility(Noesis.Visibility.Visible);
            }

            tmCount1.SetVisibility(Noesis.Visibility.Visible);
            tmCount2.SetVisibility(Noesis.Visibility.Visible);
            txtCount1.SetVisibility(Noesis.Visibility.Visible);
            txtCount2.SetVisibility(Noesis.Visibility.Visible);
        }

        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];
            for (int i = 0; i < island.Count; i++)
            {
                island[i].SetCaptureMode(bShow);
            }
        }
    }

    /// <summary>
    /// Matches by identifier, so it returns true if any part of that kind exists in any island;
    /// Contains below matches one instance by reference.
    /// </summary>
    public bool ContainsPart(string strIdentifier)
    {
        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];
            for (int i = 0; i < island.Count; i++)
            {
                ConfigurationPart oPart = island[i];
                if (oPart.GetIdentifier() == strIdentifier)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool Contains(ConfigurationPart oPart)
    {
        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];
            for (int i = 0; i < island.Count; i++)
            {
                ConfigurationPart oPartInConfig = island[i];
                if (oPartInConfig == oPart)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Merges the connection dictionaries of all parts, adding up counts for keys that repeat.
    /// Example: {a:2} and {a:1, b:3} give {a:3, b:3}.
    /// </summary>
    public Dictionary<string, int> getIslandConnectionDictionary()
    {
        Dictionary<string, int> islandConnections = new Dictionary<string, int>();

        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];
            for (int i = 0; i < island.Count; i++)
            {
                ConfigurationPart oPart = island[i];
               Dictionary<string, int> islandPartConnections = oPart.GetConnectionsDictionary();

                foreach(KeyValuePair<string, int> connectionPart in islandPartConnections)
                {
                    if(islandConnections.ContainsKey(connectionPart.Key))
                    {
                        islandConnections[connectionPart.Key] += connectionPart.Value;
                    }
                    else
                    {
                        islandConnections.Add(connectionPart.Key, connectionPart.Value);
                    }
                }
            }
        }

        return islandConnections;
    }

    /// <summary>
    /// Searches only island 0 and returns the first controller's identifier, or null if there is
    /// none.
    /// </summary>
    public string getControllerName()
    {
        for (int i = 0; i < m_aIslands[0].Count; i++)
        {
                ConfigurationPart oPart = m_aIslands[0][i];
                if (oPart.GetType() == "controller")
                {
                    return oPart.GetIdentifier();
                }
        }

        return null;
    }

    /// <summary>
    /// Returns the internal list itself, so changes the caller makes bypass the TM3 counters and
    /// the UI.
    /// </summary>
    public List<List<ConfigurationPart>> GetIslands()
    {
        return m_aIslands;
    }

    /// <summary>
    /// Remove configuration part, remove transmitter island
    /// </summary>
    public void RemoveExtension(ConfigurationPart oConfigPart)
    {
        // Removing the transmitter or the receiver dissolves the second island. Both cable links
        // are cleared, island 1's parts are removed from last to first so that the indices still
        // to be visited stay valid, and the island entry itself is dropped.
        if (IsTransmitterOrReceiver(oConfigPart.GetIdentifier()))
        {
            m_UIConfig.SetCableConnection1(null);
            m_UIConfig.SetCableConnection2(null);

            // remove second island
            List<ConfigurationPart> island2 = m_aIslands[1];
            for (int i = island2.Count - 1; i >= 0; i--)
            {
                RemovePart(island2[i]);
            }
            m_aIslands.RemoveAt(1);
            m_nCurrentIsland = 0;
            m_UIConfig.ShowIslands(1);
            MainWindow.GetInstance().GetProject().RemoveFromPartsList(GetCableId());

            //remove last extender in first island
            List<ConfigurationPart> island = m_aIslands[0];
            // The last part of island 0 is removed next, on the assumption that it is the
            // transmitter AddPart appended there.
            RemovePart(island[island.Count - 1]);

            // A full recount replaces RemovePart's per-part decrements; it also brings
            // m_nMaxTm3Count back to 7 for one island.
            CountTm3();
            UpdateTm3Count();
        }
        else
        {
            RemovePart(oConfigPart);
        }
    }

    /// <summary>
    /// Removes the first entry that is this exact instance, removes its UI element and undoes the
    /// TM3 counting done in AddPart. The island index j decides whether island 0's counter drops
    /// too. A part that is in no island leaves everything unchanged.
    /// </summary>
    public void RemovePart(ConfigurationPart oConfigPart)
    {
        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];
            for (int i = 0; i < island.Count; i++)
            {
                ConfigurationPart confPart = island[i];
                if (confPart == oConfigPart)
                {
                    island.RemoveAt(i);
                    oConfigPart.Remove();

                    // only extensions take tm3 slots, and tm4 are not affaecting them, thus exclude here
                    if (confPart.GetType() == "extension" && confPart.GetBusType() != "TM4")
                    {
                        // if transmitter or receiver we dont count for tm3 slots
                        if (!IsTransmitterOrReceiver(confPart.GetIdentifier()))
                        {
                            m_nCurrentTm3Count--;
                            if (j == 0)
                            {
                                m_nFirstTm3Count--;
                            }
                        }

                        // The slot texts are refreshed for every non-TM4 extension, including the
                        // transmitter and the receiver, even though removing those does not change
                        // the counts.
                        UpdateTm3Count();
                    }
                    UpdateUnknownDeviceStatus();

                    return;
                }
            }
        }

    }

    /// <summary>
    /// Count Tm3 slots in two row design, where both slot pancels are receiver
    /// </summary>
    private void CountTm3()
    {
        // Rebuilds all three counters from the islands using the same slot rule as AddPart. The
        // limit becomes 7 for each island present.
        m_nFirstTm3Count = 0;
        m_nCurrentTm3Count = 0;
        m_nMaxTm3Count = m_aIslands.Count * c_MaxTm3PerIsland;

        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];
            for (int i = 0; i < island.Count; i++)
            {
                ConfigurationPart confPart = island[i];

                // tm4 and receiver are not affaecting tm3 slots, thus exclude here
                if (confPart.GetType() == "extension" && confPart.GetBusType() != "TM4")
                {
                    if (!IsTransmitterOrReceiver(confPart.GetIdentifier()))
                    {
                        m_nCurrentTm3Count++;
                        if (j == 0)
                        {
                            m_nFirstTm3Count++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Check if already in config
    /// </summary>
    public bool IsTm4AlreadyInConfig(ConfigurationPart oConfigPart, string strIdentifier)
    {
        // Only TM4 extensions are checked. AddPart calls this before inserting the new part, so a
        // match means an earlier part with the same identifier is already present.
        if (oConfigPart.GetType() == "extension" && oConfigPart.GetBusType() == "TM4")
        {
            if (this.ContainsPart(strIdentifier))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Show popup for only one slot
    /// </summary>
    public static void ShowDoubleTM4Popup()
    {
        // Opens the generic info dialog with the duplicate-TM4 text; no callback is passed.
        GenericInfoPopup.OpenDialog(MainWindow.GetString("ConfigurationPopUpTitleTxt"), MainWindow.GetString("ConfigurationDoubleTM4Txt"), MainWindow.GetString("ConfigurationPopUpCloseBtn"), null);
    }

    /// <summary>
    /// Returns the first controller in island 0, or null. IsUnknownPartController compares parts
    /// against this result.
    /// </summary>
    public ConfigurationPart GetController()
    {
        for (int j = 0; j < m_aIslands[0].Count; j++)
        {
            if (m_aIslands[0][j].GetType() == "controller")
            {
                return m_aIslands[0][j];
            }
        }
        return null;
    }

    /// <summary>
    /// The index is into island 0's data list, which also counts TM4 parts, so it can differ from
    /// the position in the centre panel. Returns -1 when there is no controller.
    /// </summary>
    public int GetControllerIndex()
    {
        for (int j = 0; j < m_aIslands[0].Count; j++)
        {
            if (m_aIslands[0][j].GetType() == "controller")
            {
                return j;
            }
        }
        return -1;
    }

    /// <summary>
    /// For each island, writes one cell per part into the three annotation rows at the part's index
    /// and collapses the unused cells, then fills the row totals. Row 2's totals are written even
    /// with one island; the missing island yields 0 from the summing helpers.
    /// </summary>
    public void UpdateAnnotationValues()
    {
        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];

            Noesis.StackPanel oPanel24v;
            Noesis.StackPanel oPanel5v;
            Noesis.StackPanel oPanelWidth;

            if (j == 0)
            {
                // Determine island
                oPanel24v = m_UIConfig.FindName<Noesis.StackPanel>("ConfigRow1Info24vPanel");
                oPanel5v = m_UIConfig.FindName<Noesis.StackPanel>("ConfigRow1Info5vPanel");
                oPanelWidth = m_UIConfig.FindName<Noesis.StackPanel>("ConfigRow1InfoWidthPanel");
            }
            else
            {
                oPanel24v = m_UIConfig.FindName<Noesis.StackPanel>("ConfigRow2Info24vPanel");
                oPanel5v = m_UIConfig.FindName<Noesis.StackPanel>("ConfigRow2Info5vPanel");
                oPanelWidth = m_UIConfig.FindName<Noesis.StackPanel>("ConfigRow2InfoWidthPanel");
            }

            for (int i = 0; i < island.Count; i++)
            {
                ConfigurationPart oPart = island[i];

                // TM4 extensions show "-" instead of numbers in both current rows but still get a
                // width cell.
                bool bTm4 = false;
                if (oPart.GetType() == "extension" && oPart.GetBusType() == "TM4")
                {
                    bTm4 = true;
                }

                // Each cell's width is the part's graphic width plus 6, the same for all three
                // rows.
                int nWidth = oPart.GetGfxWidth() + 6;
                

                // 24v
                int n24v = oPart.GetCurrentValue("24vio");
                // Cell i belongs to part i of the island, so Get(i) needs i to be below
                // c_MaxAnnotationsPerIsland.
                Noesis.Border oBorderValue = oPanel24v.GetChildren().Get((uint)i).As<Noesis.Border>();
                oBorderValue.SetVisibility(Noesis.Visibility.Visible);
                Noesis.TextBlock oTextblock = oBorderValue.GetChild().As<Noesis.TextBlock>();
                if (!bTm4)
                {
                    oTextblock.SetText(n24v.ToString());
                }
                else
                {
                    oTextblock.SetText("-");
                }

                oBorderValue.SetWidth(nWidth);

                // 5v
                int n5v = oPart.GetCurrentValue("5vtm3");
                oBorderValue = oPanel5v.GetChildren().Get((uint)i).As<Noesis.Border>();
                oBorderValue.SetVisibility(Noesis.Visibility.Visible);
                oTextblock = oBorderValue.GetChild().As<Noesis.TextBlock>();
                if (!bTm4)
                {
                    oTextblock.SetText(n5v.ToString());
                }
                else
                {
                    oTextblock.SetText("-");
                }

                oBorderValue.SetWidth(nWidth);

                // width
                float fPhyisicalWidth = oPart.GetPhysicalWidth();
                oBorderValue = oPanelWidth.GetChildren().Get((uint)i).As<Noesis.Border>();
                oBorderValue.SetVisibility(Noesis.Visibility.Visible);
                oTextblock = oBorderValue.GetChild().As<Noesis.TextBlock>();
                oTextblock.SetText(MainWindow.GetMetricalWidthValue(fPhyisicalWidth));

                // Parts with a physical width below 23.6 get font size 20 and a raised top margin.
                // Wider parts use size 26 with no top offset.
                if(oPart.GetPhysicalWidth() < 23.6f)
                {
                    oTextblock.SetFontSize(20);
                    oTextblock.SetMargin(new Noesis.Thickness(0f, -8f, 2f, 0f));
                }
                else
                {
                    oTextblock.SetFontSize(26);
                    oTextblock.SetMargin(new Noesis.Thickness(0f, 0f, 2f, 0f));
                }

                oBorderValue.SetWidth(nWidth);
            }

            // Cells from island.Count up to c_MaxAnnotationsPerIsland are collapsed, so removed
            // parts leave no stale values visible.
            for (int i = island.Count; i < c_MaxAnnotationsPerIsland; i++)
            {
                Noesis.Border oBorderValue = oPanel24v.GetChildren().Get((uint)i).As<Noesis.Border>();
                oBorderValue.SetVisibility(Noesis.Visibility.Collapsed);
                oBorderValue = oPanel5v.GetChildren().Get((uint)i).As<Noesis.Border>();
                oBorderValue.SetVisibility(Noesis.Visibility.Collapsed);
                oBorderValue = oPanelWidth.GetChildren().Get((uint)i).As<Noesis.Border>();
                oBorderValue.SetVisibility(Noesis.Visibility.Collapsed);
            }

        }

        // Consumption is negated into a positive number before the percentage is taken. Example: a
        // supply of 1000 and a consumption of -250 give 250 and 25 %.
        int nPowerAvailable = GetPowerAvailable("24vio", 0);
        int nPowerConsumed = -GetPowerConsumption("24vio", 0);
        float fCurrent = GetCurrentPercentage(nPowerConsumed, nPowerAvailable);

        Noesis.TextBlock poTextSum = m_UIConfig.FindName<Noesis.TextBlock>("ConfigRow1Info24vTotal");
        Noesis.TextBlock poTextSum2 = m_UIConfig.FindName<Noesis.TextBlock>("ConfigRow2Info24vTotal");

        string strText = string.Format(MainWindow.GetString("format.annotations.24vdc.sum"), nPowerAvailable, nPowerConsumed, (int)fCurrent);
        poTextSum.SetText(strText);

        // With only one island, index 1 has no list. The helpers return 0 and GetCurrentPercentage
        // returns 100 for a zero total, so row 2 shows 0, 0 and 100.
        nPowerAvailable = GetPowerAvailable("24vio", 1);
        nPowerConsumed = -GetPowerConsumption("24vio", 1);
        fCurrent = GetCurrentPercentage(nPowerConsumed, nPowerAvailable);

        strText = string.Format(MainWindow.GetString("format.annotations.24vdc.sum"), nPowerAvailable, nPowerConsumed, (int)fCurrent);
        poTextSum2.SetText(strText);

        // 5v
        nPowerAvailable = GetPowerAvailable("5vtm3", 0);
        nPowerConsumed = -GetPowerConsumption("5vtm3", 0);
        fCurrent = GetCurrentPercentage(nPowerConsumed, nPowerAvailable);

        poTextSum = m_UIConfig.FindName<Noesis.TextBlock>("ConfigRow1Info5vTotal");
        poTextSum2 = m_UIConfig.FindName<Noesis.TextBlock>("ConfigRow2Info5vTotal");

        strText = string.Format(MainWindow.GetString("format.annotations.5vdc.sum"), nPowerAvailable, nPowerConsumed, (int)fCurrent);
        poTextSum.SetText(strText);

        nPowerAvailable = GetPowerAvailable("5vtm3", 1);
        nPowerConsumed = -GetPowerConsumption("5vtm3", 1);
        fCurrent = GetCurrentPercentage(nPowerConsumed, nPowerAvailable);

        strText = string.Format(MainWindow.GetString("format.annotations.5vdc.sum"), nPowerAvailable, nPowerConsumed, (int)fCurrent);
        poTextSum2.SetText(strText);

        // Width
        float fWidth = GetTotalWidth(0);
        string strWidth = string.Format(MainWindow.GetString("format.annotations.width.sum"), MainWindow.GetMetricalWidthValue(fWidth), MainWindow.GetLengthUnitString());

        // GetTotalWidth returns 0 for a missing island, so row 2's width total reads 0 until the
        // second island exists.
        fWidth = GetTotalWidth(1);
        string strWidth2 = string.Format(MainWindow.GetString("format.annotations.width.sum"), MainWindow.GetMetricalWidthValue(fWidth), MainWindow.GetLengthUnitString());

        Noesis.TextBlock poTextSumWidth = m_UIConfig.FindName<Noesis.TextBlock>("ConfigRow1InfoWidthTotal");
        Noesis.TextBlock poTextSumWidth2 = m_UIConfig.FindName<Noesis.TextBlock>("ConfigRow2InfoWidthTotal");

        poTextSumWidth.SetText(strWidth);
        poTextSumWidth2.SetText(strWidth2);

    }

    /// <summary>
    /// Returns consumed as a percentage of total. A total of 0 or below gives 100, which also
    /// avoids a division by zero. Example: 300 of 1200 gives 25.
    /// </summary>
    private float GetCurrentPercentage(int nConsumed, int nTotal)
    {
        float fCurrent = 100.0f;
        if (nTotal > 0)
        {
            fCurrent = ((float)nConsumed / (float)nTotal) * 100.0f;
        }
        return fCurrent;
    }

    /// <summary>
    /// Sums the physical widths of one island's parts; a missing island gives 0 through the catch.
    /// </summary>
    private float GetTotalWidth(int island)
    {
        try
        {
            float fValue = 0.0f;
            List<ConfigurationPart> configIsland = m_aIslands[island];
            for (int i = 0; i < configIsland.Count; i++)
            {
                ConfigurationPart oPart = configIsland[i];
                fValue = fValue + oPart.GetPhysicalWidth();
            }
            return fValue;
        }
        catch (Exception)
        {

        }
        return 0.0f;
    }

    /// <summary>
    /// Returns true if oPart is the controller. With no controller, it is true only if oPart is the
    /// first part of island 0 that reports an unknown device; unknown parts in island 1 are not
    /// considered. When a controller exists, any other part gives false.
    /// </summary>
    public bool IsUnknownPartController(ConfigurationPart oPart)
    {
        if (GetController() == oPart)
        {
            return true;
        }
        else
        {
            if (GetController() == null)
            {
                // find unknown part in other modules (config)
                for (int i = 0; i < m_aIslands[0].Count; i++)
                {
                    ConfigurationPart oConfigPart = m_aIslands[0][i];
                    if (oConfigPart.IsDeviceUnknown())
                    {
                        if (oConfigPart == oPart)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true if any part in any island reports an unknown device. The break leaves only the
    /// inner loop; the outer loop keeps going but cannot reset the result.
    /// </summary>
    public bool ContainsUnknownDevice()
    {
        bool bReturn = false;

        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];
            for (int i = 0; i < island.Count; i++)
            {
                if (island[i].IsDeviceUnknown())
                {
                    bReturn = true;
                    break;
                }
            }
        }


        return bReturn;
    }

    /// <summary>
    /// Returns the first part reporting an unknown device, scanning island 0 before island 1, or
    /// null if there is none.
    /// </summary>
    public ConfigurationPart GetFirstUnknownDeviceInConfig()
    {
        ConfigurationPart oConfigPart = null;

        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];
            for (int i = 0; i < island.Count; i++)
            {
                if (island[i].IsDeviceUnknown())
                {
                    return island[i];
                }
            }
        }

        return oConfigPart;
    }

    /// <summary>
    /// While any part reports an unknown device, both add buttons are disabled. They are enabled
    /// again on the first call after no part reports one.
    /// </summary>
    public void UpdateUnknownDeviceStatus()
    {
        if (ContainsUnknownDevice())
        {
            Noesis.Button plusButton = m_UIConfig.FindName<Noesis.Button>("btnAreaLarge1");
            Noesis.Button plusButton2 = m_UIConfig.FindName<Noesis.Button>("btnAreaLarge2");
            plusButton.SetIsEnabled(false);
            plusButton2.SetIsEnabled(false);
        }
        else
        {
            Noesis.Button plusButton = m_UIConfig.FindName<Noesis.Button>("btnAreaLarge1");
            Noesis.Button plusButton2 = m_UIConfig.FindName<Noesis.Button>("btnAreaLarge2");
            plusButton.SetIsEnabled(true);
            plusButton2.SetIsEnabled(true);

        }
    }

    /// <summary>
    /// Forwards the database update to each part, island 0 first.
    /// </summary>
    public void UpdateDBParts()
    {
        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];
            for (int i = 0; i < island.Count; i++)
            {
                ConfigurationPart oPart = island[i];
                oPart.UpdateDBPart();
            }
        }
    }

    /// <summary>
    /// Asks each part, in island order, to add itself to the project's parts list.
    /// </summary>
    public void AddToPartsList()
    {
        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];
            for (int i = 0; i < island.Count; i++)
            {
                ConfigurationPart oPart = island[i];
                oPart.AddToPartsList();
            }
        }
    }

    /// <summary>
    /// Writes the localized headlines for both rows; the width headline includes the current length
    /// unit. It then recomputes all values, whose width texts also depend on the unit through
    /// GetMetricalWidthValue.
    /// </summary>
    public void SetTexts()
    {
        Noesis.TextBlock text = m_UIConfig.FindName<Noesis.TextBlock>("ConfigRow1Info24vTitle");
        text.SetText(MainWindow.GetString("config.annotations.24vdc.headline"));

        text = m_UIConfig.FindName<Noesis.TextBlock>("ConfigRow1Info5vTitle");
        text.SetText(MainWindow.GetString("config.annotations.5vdc.headline"));

        text = m_UIConfig.FindName<Noesis.TextBlock>("ConfigRow1InfoWidthTitle");
        text.SetText(string.Format(MainWindow.GetString("format.annotations.width.headline"), MainWindow.GetLengthUnitString()));

        text = m_UIConfig.FindName<Noesis.TextBlock>("ConfigRow2Info24vTitle");
        text.SetText(MainWindow.GetString("config.annotations.24vdc.headline"));

        text = m_UIConfig.FindName<Noesis.TextBlock>("ConfigRow2Info5vTitle");
        text.SetText(MainWindow.GetString("config.annotations.5vdc.headline"));

        text = m_UIConfig.FindName<Noesis.TextBlock>("ConfigRow2InfoWidthTitle");
        text.SetText(string.Format(MainWindow.GetString("format.annotations.width.headline"), MainWindow.GetLengthUnitString()));

        Noesis.TextBlock tm3 = m_UIConfig.FindName<Noesis.TextBlock>("DescTm3CountRow1");
        tm3.SetText(MainWindow.GetString("config.annotations.tm3"));

        Noesis.TextBlock tm32 = m_UIConfig.FindName<Noesis.TextBlock>("DescTm3CountRow2");
        tm32.SetText(MainWindow.GetString("config.annotations.tm3"));

        UpdateAnnotationValues();
    }

    /// <summary>
    /// Handler registered in Init. It only sets MainWindow's annotation update flag.
    /// </summary>
    public void OnLayoutUpdate()
    {
        MainWindow.GetInstance().SetAnnotationUpdateFlag(true);
    }

    /// <summary>
    /// 1 before the transmitter is added, 2 after it. SetCaptureMode uses this value to pick the
    /// add button to show.
    /// </summary>
    public int GetIslandCount()
    {
        return m_aIslands.Count;
    }

    /// <summary>
    /// Returns true if any island holds an extension of the given bus type, for example "TM4".
    /// </summary>
    public bool ContainsExtensionWithBusType(string busType)
    {
        for (int j = 0; j < m_aIslands.Count; j++)
        {
            List<ConfigurationPart> island = m_aIslands[j];
            for (int i = 0; i < island.Count; i++)
            {
                ConfigurationPart oPart = island[i];
                if(oPart.GetType() == "extension" &&  oPart.GetBusType()==busType)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Counts TM4 extensions in island 0 only. AddPart uses this count to turn an island 0 data
    /// index into a centre-panel index.
    /// </summary>
    public int GetTm4Count()
    {
        int nCount = 0;
        List<ConfigurationPart> island = m_aIslands[0];
        for (int i = 0; i < island.Count; i++)
        {
            ConfigurationPart oPart = island[i];
            if (oPart.GetType() == "extension" && oPart.GetBusType() == "TM4")
            {
                nCount++;
            }
        }
        return nCount;
    }

    #endregion
}
