/*
 * Builds and runs the first page of an add-configuration wizard: a scrollable form of numeric and
 * drop-down fields grouped under headlines. Each field has a string id whose value is kept in
 * m_DataValues, starting at 0. Every change goes through OnItemChanged, which stores the value and
 * asks the configuration builder whether the current set yields configurations; Next is enabled
 * and the info message hidden only when it does. The window and its scroll registration sit in
 * static fields, so CloseDialog, SetUIVisibility and EnableScroller act on the page most recently
 * opened by OpenDialog. Next hides this page and opens page two, while Back closes it and reopens
 * controller family selection.
 */
using System.Collections.Generic;
using Noesis;
using static GCScrollViewerList;

public class AddConfigurationWindow
{
    /// <summary>
    /// Each call creates a fresh instance whose Init overwrites the static window and scroll-viewer
    /// fields, so only the latest page is reachable through the static members.
    /// </summary>
    public static UIListWindow OpenDialog()
    {
        AddConfigurationWindow addConfigurationWindow = new AddConfigurationWindow();
        return addConfigurationWindow.Init();
    }

    /// <summary>
    /// Undoes both registrations made in Init: the window added to MainWindow and the scroll viewer
    /// added to the shared scroll list. OnButtonBack calls this, but OnNext only collapses the
    /// page, so after Next both stay registered.
    /// </summary>
    public static void CloseDialog()
    {
        MainWindow.RemoveUIElement(m_UIListWindow);
        MainWindow.oScrollViewerList.Remove(oScrollViewerListObject);
    }

    /// <summary>
    /// m_OkButton, m_InfoIcon and infoText must be looked up before the closing SetUIConfigValid
    /// call, which uses all three, as OnItemChanged later does.
    /// </summary>
    private UIListWindow Init()
    {
        m_UIListWindow = new UIListWindow();
        m_ConfigBuilder = MainWindow.GetInstance().GetConfigBuilder();

        MainWindow.AddUIElement(m_UIListWindow);

        StackPanel bottomPanel = m_UIListWindow.FindName<StackPanel>("bottomPanel");
        bottomPanel.SetVisibility(Visibility.Visible);

        // Next
        m_OkButton = m_UIListWindow.FindName<Button>("btnOK");
        m_OkButton.Click += OnNext;
        // Starts disabled; the validation at the end of Init then sets the real state from the
        // builder's first check.
        m_OkButton.SetIsEnabled(false);
        m_OkButton.SetContent(MainWindow.GetString("GlobalnNxtBtn"));

        
        // Back
        Button backButton = bottomPanel.FindName<Button>("btnBack");
        backButton.SetVisibility(Visibility.Visible);
        backButton.SetContent(MainWindow.GetString("GlobalnBackBtn"));
        backButton.Click += OnButtonBack;


        // Info
        infoText = m_UIListWindow.FindName<TextBlock>("txtInfo");
        // Stays hidden until SetUIConfigValid reports an invalid set.
        infoText.SetVisibility(Visibility.Hidden);
        m_InfoIcon = m_UIListWindow.FindName<Image>("iconInfo");
        m_InfoIcon.SetVisibility(Visibility.Hidden);

        var headlineText = m_UIListWindow.FindName<TextBlock>("WindowTitle");
        headlineText.SetText(MainWindow.GetString("AddConfigurationHeadlineTxt"));

        var line1 = m_UIListWindow.FindName<TextBlock>("DescriptionLine1");
        line1.SetText(MainWindow.GetString("AddConfigurationDesc1Txt"));

        var line2 = m_UIListWindow.FindName<TextBlock>("DescriptionLine2");
        line2.SetText(MainWindow.GetString("AddConfigurationDesc2Txt"));

        var container = m_UIListWindow.FindName<Grid>("ClientArea");
        container.SetVerticalAlignment(VerticalAlignment.Top);

        // The form rows go into a vertical StackPanel inside a ScrollViewer so that a list taller
        // than the client area can scroll; the top alignment makes a short list start at the top.
        ScrollViewer scrollViewer = new ScrollViewer();
        StackPanel stackPanel = new StackPanel();
        scrollViewer.SetContent(stackPanel);
        container.GetChildren().Add(scrollViewer);

        // The handle returned here is what EnableScroller and CloseDialog later act on.
        oScrollViewerListObject = MainWindow.oScrollViewerList.Add(new ScrollViewerListObject(scrollViewer));

        AddHeadLine(MainWindow.GetString("AddConfigurationLogicIOHeadTxt"), stackPanel);
        AddDescription(MainWindow.GetString("AddConfigurationLogicIODescTxt"), stackPanel);

        string desc = MainWindow.GetString("AddConfigurationDescLogicInputs24Txt");
        string id = "logic_inputs_24Vdc";
        // Each row pairs a control that reports to OnItemChanged with an id, and the same id is
        // seeded into m_DataValues at 0. OnItemChanged only logs ids that are missing from the
        // dictionary, so a control added without its matching Add would never reach the builder.
        // Dictionary.Add throws on a repeated id, so every id must be unique.
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MainMargin);
        m_DataValues.Add(id, 0);

        desc = MainWindow.GetString("AddConfigurationDescLogicInputs120Txt");
        id = "logic_inputs_120Vac";
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MainMargin);
        m_DataValues.Add(id, 0);

        desc = MainWindow.GetString("AddConfigurationDescLogicOutputsRelayTxt");
        id = "logic_outputs_relay";
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MainMargin);
        m_DataValues.Add(id, 0);

        desc = MainWindow.GetString("AddConfigurationDescLogicOutputsTSourceTxt");
        id = "logic_outputs_transistor_source";
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MainMargin);
        m_DataValues.Add(id, 0);

        desc = MainWindow.GetString("AddConfigurationDescLogicOutputsTSinkTxt");
        id = "logic_outputs_transistor_sink";
        // The last row of each group uses m_MarginLastEntry, whose bottom margin of 80 instead of
        // 30 separates it from the next headline.
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MarginLastEntry);
        m_DataValues.Add(id, 0);


        AddHeadLine(MainWindow.GetString("AddConfigurationAnalogIOHeadTxt"), stackPanel);
        AddDescription(MainWindow.GetString("AddConfigurationAnalogIODescTxt"), stackPanel);

        desc = MainWindow.GetString("AddConfigurationDescAnalogInputCurTxt");
        id = "analog_inputs_current";
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MainMargin);
        m_DataValues.Add(id, 0);

        desc = MainWindow.GetString("AddConfigurationDescAnalogInputVolTxt");
        id = "analog_inputs_voltage";
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MainMargin);
        m_DataValues.Add(id, 0);

        desc = MainWindow.GetString("AddConfigurationDescAnalogInputTemTxt");
        id = "analog_inputs_temperature";
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MainMargin);
        m_DataValues.Add(id, 0);

        desc = MainWindow.GetString("AddConfigurationDescAnalogOutputsCurTxt");
        id = "analog_outputs_current";
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MainMargin);
        m_DataValues.Add(id, 0);

        desc = MainWindow.GetString("AddConfigurationDescAnalogOutputsVolTxt");
        id = "analog_outputs_voltage";
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MarginLastEntry);
        m_DataValues.Add(id, 0);

        // Safety
        AddHeadLine(MainWindow.GetString("AddConfigurationSafetyHeadTxt"), stackPanel);
        AddDescription(MainWindow.GetString("AddConfigurationSafetyDescTxt"), stackPanel);

        desc = MainWindow.GetString("AddConfigurationDescSafetyTMSAC5RTxt");
        id = "TM3SAC5R_G";
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MainMargin);
        m_DataValues.Add(id, 0);

        desc = MainWindow.GetString("AddConfigurationDescSafetyTMSAF5RTxt");
        id = "TM3SAF5R_G";
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MainMargin);
        m_DataValues.Add(id, 0);
        
        desc = MainWindow.GetString("AddConfigurationDescSafetyTMSAFL5RTxt");
        id = "TM3SAFL5R_G";
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MainMargin);
        m_DataValues.Add(id, 0);

        desc = MainWindow.GetString("AddConfigurationDescSafetyTMSAK6RTxt");
        id = "TM3SAK6R_G";
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MarginLastEntry);
        m_DataValues.Add(id, 0);

        // Communcation Buses
        AddHeadLine(MainWindow.GetString("AddConfigurationCommunicationMotionHeadTxt"), stackPanel);
        AddDescription(MainWindow.GetString("AddConfigurationCommunicationMotionTxt"), stackPanel);

        // Choice lists go to AddConfigComboBox in display order; whatever value the box reports
        // for a selection is what lands in m_DataValues.
        System.Collections.Generic.List<string> cBChoiceList = new System.Collections.Generic.List<string>
        {
            MainWindow.GetString("enum.communicationmotionethernet.None"),
            MainWindow.GetString("enum.communicationmotionethernet.1"),
            MainWindow.GetString("enum.communicationmotionethernet.2"),
            MainWindow.GetString("enum.communicationmotionethernet.4")
        };

        desc = MainWindow.GetString("AddConfigurationDescCommunicationMotionEthernetTxt");
        id = "ethernet_network_ports";
        // For drop-down rows the id is seeded before the control is built, whereas the numeric
        // rows create the control first.
        m_DataValues.Add(id, 0);
        new AddConfigComboBox(stackPanel, cBChoiceList, OnItemChanged, desc, id, m_MainMargin);

        cBChoiceList = new System.Collections.Generic.List<string>
        {
            MainWindow.GetString("enum.communicationmotionserial.0"),
            MainWindow.GetString("enum.communicationmotionserial.1"),
            MainWindow.GetString("enum.communicationmotionserial.2")
        };

        desc = MainWindow.GetString("AddConfigurationDescCommunicationMotionSerialLinesTxt");
        id = "serial_lines";
        m_DataValues.Add(id, 0);
        new AddConfigComboBox(stackPanel, cBChoiceList, OnItemChanged, desc, id, m_MainMargin);

        cBChoiceList = new System.Collections.Generic.List<string>
        {
            MainWindow.GetString("enum.communicationmotionethernet.None"),
            MainWindow.GetString("enum.communicationmotionethernet.CANopen"),
            MainWindow.GetString("enum.communicationmotionethernet.Modbus")
        };

        desc = MainWindow.GetString("AddConfigurationDescCommunicationMotionFieldbusTxt");
        id = "fieldbus";
        m_DataValues.Add(id, 0);
        new AddConfigComboBox(stackPanel, cBChoiceList, OnItemChanged, desc, id, m_MainMargin);

        cBChoiceList = new System.Collections.Generic.List<string>
        {
            MainWindow.GetString("enum.yesno.no"),
            MainWindow.GetString("enum.yesno.yes"),
        };

        desc = MainWindow.GetString("AddConfigurationDescCommunicationMotionProfibusTxt");
        id = "profibus";
        m_DataValues.Add(id, 0);
        new AddConfigComboBox(stackPanel, cBChoiceList, OnItemChanged, desc, id, m_MarginLastEntry);


        // Motion
        AddHeadLine(MainWindow.GetString("AddConfigurationMotionHeadTxt"), stackPanel);
        AddDescription(MainWindow.GetString("AddConfigurationMotionTxt"), stackPanel);

        desc = MainWindow.GetString("AddConfigurationDescMotionTeSysTxt");
        id = "tesys_motor_starters";
        new AddConfigNumericBox(stackPanel, OnItemChanged, desc, id, m_MainMargin);
        m_DataValues.Add(id, 0);

        cBChoiceList = new System.Collections.Generic.List<string>
        {
            MainWindow.GetString("enum.motionhighspeed.none"),
            MainWindow.GetString("enum.motionhighspeed.2"),
            MainWindow.GetString("enum.motionhighspeed.8"),
        };

        desc = MainWindow.GetString("AddConfigurationDescMotionHSCTxt");
        id = "high_speed_counters_fast_inputs";
        m_DataValues.Add(id, 0);
        new AddConfigComboBox(stackPanel, cBChoiceList, OnItemChanged, desc, id, m_MainMargin);

        cBChoiceList = new System.Collections.Generic.List<string>
        {
            MainWindow.GetString("enum.motionpulse.none"),
            MainWindow.GetString("enum.motionpulse.2"),
        };

        desc = MainWindow.GetString("AddConfigurationDescMotionPulseTxt");
        id = "pulse_train_outputs_fast_outputs";
        m_DataValues.Add(id, 0);
        new AddConfigComboBox(stackPanel, cBChoiceList, OnItemChanged, desc, id, m_MarginLastEntry);


        // Advanced
        AddHeadLine(MainWindow.GetString("AddConfigurationAdvancedHeadTxt"), stackPanel);
        AddDescription(MainWindow.GetString("AddConfigurationAdvancedTxt"), stackPanel);

        cBChoiceList = new System.Collections.Generic.List<string>
        {
            MainWindow.GetString("enum.advancedsupplyvoltage.Any"),
            MainWindow.GetString("enum.advancedsupplyvoltage.24Vdc"),
            MainWindow.GetString("enum.advancedsupplyvoltage.100240Vac"),
        };

        desc = MainWindow.GetString("AddConfigurationDescAdvancedSupplyVoltTxt");
        id = "controller_supply_voltage";
        m_DataValues.Add(id, 0);
        new AddConfigComboBox(stackPanel, cBChoiceList, OnItemChanged, desc, id, m_MainMargin);

        cBChoiceList = new System.Collections.Generic.List<string>
        {
            MainWindow.GetString("enum.advancedprefcon.Any"),
            MainWindow.GetString("enum.advancedprefcon.Screw"),
            MainWindow.GetString("enum.advancedprefcon.Spring"),
            MainWindow.GetString("enum.advancedprefcon.HE10"),
        };

        desc = MainWindow.GetString("AddConfigurationDescAdvancedPrefConTxt");
        id = "preferred_connector_style";
        m_DataValues.Add(id, 0);
        new AddConfigComboBox(stackPanel, cBChoiceList, OnItemChanged, desc, id, m_MainMargin);

        cBChoiceList = new System.Collections.Generic.List<string>
        {
            MainWindow.GetString("enum.advancedenvironment.Any"),
            MainWindow.GetString("enum.advancedenvironment.SoMachineBasic"),
            MainWindow.GetString("enum.advancedenvironment.SoMachine"),
        };

        desc = MainWindow.GetString("AddConfigurationDescAdvancedEnvironmentTxt");
        id = "programming_environment";
        m_DataValues.Add(id, 0);
        new AddConfigComboBox(stackPanel, cBChoiceList, OnItemChanged, desc, id, m_MainMargin);

        // First validation, with every value still at 0, so that the initial state of Next and the
        // info message matches the defaults.
        SetUIConfigValid(m_ConfigBuilder.CreateConfigurations(m_DataValues));

        return m_UIListWindow;
    }


    /// <summary>
    /// Headline row for a group: bold, size 36, using the main margin and the shared foreground
    /// brush from MainWindow's resources.
    /// </summary>
    void AddHeadLine(string text, StackPanel panel)
    {
        var txt = new TextBlock();
        txt.SetMargin(m_MainMargin);
        txt.SetText(text);
        txt.SetFontWeight(FontWeight.Bold);
        txt.SetFontSize(36);
        txt.SetForeground(MainWindow.GetResources().FindName<SolidColorBrush>("ZallanexTextForegroundBrush"));
        panel.GetChildren().Add(txt);
    }

    /// <summary>
    /// Explanatory text under a headline at size 26. WordWrapper prepares the text, and
    /// TextWrapping.Wrap lets it break at the panel width.
    /// </summary>
    void AddDescription(string text, StackPanel panel)
    {
        var txt = new TextBlock();
        txt.SetMargin(m_MainMargin);
        WordWrapper.SetWrappedText(txt, text);
        txt.SetTextWrapping(TextWrapping.Wrap);
        txt.SetFontSize(26);
        txt.SetForeground(MainWindow.GetResources().FindName<SolidColorBrush>("ZallanexTextForegroundBrush"));
        panel.GetChildren().Add(txt);
    }

    
    /// <summary>
    /// Callback shared by every field. Example: entering 3 in the 24 V logic inputs box calls this
    /// with ("logic_inputs_24Vdc", 3), which overwrites that entry and reruns CreateConfigurations
    /// over the whole dictionary; the result enables or disables Next. An unknown id is only
    /// logged, so values and buttons stay unchanged.
    /// </summary>
    void OnItemChanged(string id, int newValue)
    {
        if (m_DataValues.ContainsKey(id))
        {
            m_DataValues[id] = newValue;
            SetUIConfigValid(m_ConfigBuilder.CreateConfigurations(m_DataValues));
        }
        else
        {
            UnityEngine.Debug.Log("ID not found: " + id);
        }
    }
 
    /// <summary>
    /// Keeps the Next button and the info icon and text in step. Valid enables Next and hides both;
    /// invalid disables Next and shows the invalid-configuration message.
    /// </summary>
    void SetUIConfigValid(bool valid)
    {
        m_OkButton.SetIsEnabled(valid);

        if (valid)
        {
            m_InfoIcon.SetVisibility(Visibility.Hidden);
            infoText.SetVisibility(Visibility.Hidden);
        }
        else
        {
            m_InfoIcon.SetVisibility(Visibility.Visible);
            infoText.SetVisibility(Visibility.Visible);
            infoText.SetText(MainWindow.GetString("AddConfigurationInfoInvalidTxt"));
        }
    }

    /// <summary>
    /// Opens page two, then collapses this page instead of closing it; the window stays registered
    /// with MainWindow and keeps its controls, so SetUIVisibility can show it again.
    /// </summary>
    private void OnNext(BaseComponent b, RoutedEventArgs a)
    {
        AddConfigurationPg2Window.OpenDialog();
        m_UIListWindow.SetVisibility(Visibility.Collapsed);
    }

    /// <summary>
    /// Removes this page before opening controller family selection, from which a new instance of
    /// this page can be opened.
    /// </summary>
    private void OnButtonBack(BaseComponent b, RoutedEventArgs a)
    {
        CloseDialog();
        SelectControllerFamilyWindow.OpenDialog();
    }

    public static void SetUIVisibility(Visibility visible)
    {
        m_UIListWindow.SetVisibility(visible);
    }

    /// <summary>
    /// Returns early while no page has been opened yet and the static handle is still null.
    /// </summary>
    public static void EnableScroller(bool bEnabled)
    {
        if (oScrollViewerListObject == null)
            return;

        oScrollViewerListObject.SetEnabled(bEnabled);
    }

    /// <summary>
    /// Static so the static methods can reach the page; each Init replaces it.
    /// </summary>
    private static UIListWindow m_UIListWindow;

    private static ScrollViewerListObject oScrollViewerListObject;

    Button m_OkButton;

    TextBlock infoText;
    Image m_InfoIcon;

    private ConfigurationBuilder m_ConfigBuilder;

    /// <summary>
    /// Thickness values are left, top, right and bottom.
    /// </summary>
    Noesis.Thickness m_MainMargin = new Noesis.Thickness(80, 0, 60, 30);
    Noesis.Thickness m_MarginLastEntry = new Noesis.Thickness(80, 0, 60, 80);
    /// <summary>
    /// Maps each field id to its current value; the whole dictionary goes to the configuration
    /// builder on every check.
    /// </summary>
    Dictionary<string, int> m_DataValues = new Dictionary<string, int>();
}
