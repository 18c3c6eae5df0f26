/*
 * Starts the program. Awake publishes the single instance. Start loads the string, parts and
 * SoMachine databases from the streaming assets folder, reads saved settings, wires the toolbar of
 * the Noesis view, builds the project and configuration builder, and imports a project file named
 * on the command line. Static helpers route other classes to the databases, the dialog layer and
 * localized strings through that instance. Removing a dialog sets a flag that Update consumes on
 * the next frame to refresh the project's texts and statistics.
 */
using System;
using System.Linq;
using UnityEngine;
using Noesis;

/// <summary>
/// The program's start: loads the databases and settings, holds the project and the main view with its toolbar
/// </summary>
public class MainWindow : MonoBehaviour
{
    private const string c_sAppVersion = "1.0.0";

    /// <summary>
    /// Set in Awake; every static helper that calls GetInstance dereferences it, so they throw a
    /// null reference if called before Awake.
    /// </summary>
    private static MainWindow m_Instance = null;
    private static StringDatabase m_StringDB;
    private static PartsDatabase m_PartsDB;
    private static SoMachineDatabase m_SoMachineDB;
    /// <summary>
    /// Whatever PartsDatabase.Init returned, kept for GetPartsDBVersion.
    /// </summary>
    private static string m_sPartsDBVersion;

    public static GCScrollViewerList oScrollViewerList;
    public static bool m_ImportProjectRequested = false;

    private Project m_Project;
    private ConfigurationBuilder m_ConfigBuilder;

    private FrameworkElement m_RootFramework;
    /// <summary>
    /// The Grid named DialogLayer in the main view; dialogs and popups live as its children.
    /// </summary>
    private Grid m_DialogLayer;
    private ListBox m_PartsList;
    private ListBox m_StatisticList;
    private ToggleButton m_InfoToggleButton;
    private ToggleButton m_ExportToggleButton;
    private ToggleButton m_AnnotationsToggleButton;

    /// <summary>
    /// Read from PlayerPrefs in Start. The setters below change only these fields and write nothing
    /// back to PlayerPrefs; only SetLocale refreshes anything.
    /// </summary>
    private string m_sLocale;
    private string m_sOffer;
    private string m_sUnitSystem;
    private string m_sCSVSeparator;
    private string m_sImportPath;
    /// <summary>
    /// Consumed by Update at most once per frame, so several requests in one frame give one
    /// refresh.
    /// </summary>
    private bool m_bAnnotationUpdate = false;

    /// <summary>
    /// Unity runs every Awake in the scene before any Start, so other components can reach
    /// GetInstance from their Start.
    /// </summary>
    void Awake()
    {
        m_Instance = this;
        oScrollViewerList = new GCScrollViewerList();
    }

    void Start()
    {
        string sDataPath = Application.streamingAssetsPath + "/ExternalData/";
        m_StringDB = new StringDatabase();
        // A bad strings file throws here, and Start stops before anything else is set up.
        m_StringDB.Init(sDataPath + "strings.xml");

        // the parts read their texts in the current language
        m_sLocale = PlayerPrefs.GetString("Language", m_StringDB.Languages.First(lang => lang.enabled).id);
        // A saved value wins over the default, and saved ids are not checked against the database
        // lists.
        m_sOffer = PlayerPrefs.GetString("Offer", "offer_global");
        // Defaults to the first unit system even if it is disabled; an empty list throws.
        m_sUnitSystem = PlayerPrefs.GetString("UnitSystem", m_StringDB.UnitSystems[0].id);
        // GetString needs m_sLocale, so the locale must be read before this default is looked up.
        m_sCSVSeparator = PlayerPrefs.GetString("CSVSeparator", GetString("format.csv.seperator"));

        m_PartsDB = new PartsDatabase();
        m_sPartsDBVersion = m_PartsDB.Init(sDataPath + "partsdb.xml");
        m_SoMachineDB = new SoMachineDatabase();
        m_SoMachineDB.Init(sDataPath + "somachine.xml");

        // Each FindName result below is used at once, so a name missing from the view's XAML stops
        // Start with a null reference.
        m_RootFramework = GetComponent<NoesisGUIPanel>().GetContent();
        m_DialogLayer = m_RootFramework.FindName<Grid>("DialogLayer");
        m_PartsList = m_RootFramework.FindName<ListBox>("PartsList");
        m_StatisticList = m_RootFramework.FindName<ListBox>("StatisticList");
        m_RootFramework.FindName<Button>("btnNew").Click += OnNew;
        m_RootFramework.FindName<Button>("btnOpen").Click += OnOpen;
        m_RootFramework.FindName<Button>("btnSave").Click += OnSave;
        m_RootFramework.FindName<Button>("btnAddConfig").Click += OnAddConfig;
        m_RootFramework.FindName<Button>("btnOptions").Click += OnOptions;
        m_RootFramework.FindName<Button>("btnPartsList").Click += OnPartsList;
        m_InfoToggleButton = m_RootFramework.FindName<ToggleButton>("btnInfo");
        m_InfoToggleButton.Click += OnInfo;
        m_ExportToggleButton = m_RootFramework.FindName<ToggleButton>("btnExport");
        m_ExportToggleButton.Click += OnExport;
        m_AnnotationsToggleButton = m_RootFramework.FindName<ToggleButton>("btnAnnotations");
        m_AnnotationsToggleButton.Click += OnAnnotations;

        m_Project = new Project();
        m_Project.Init();
        m_ConfigBuilder = new ConfigurationBuilder();
        m_ConfigBuilder.Init();
        // SetTexts writes to the three toggle button fields, so it must run after they are found.
        SetTexts();

        // a project file on the command line is imported
        m_sImportPath = Environment.GetCommandLineArgs().FirstOrDefault(arg => arg.EndsWith(".msx"));
        // FirstOrDefault gives null when no argument ends in .msx; with several, only the first is
        // imported. The suffix check is case-sensitive, so ".MSX" is ignored.
        if (m_sImportPath != null)
        {
            ImportProject();
        }
    }

    /// <summary>
    /// The flag is cleared before the refresh, so one refresh serves every request made since the
    /// previous frame.
    /// </summary>
    void Update()
    {
        if (m_bAnnotationUpdate)
        {
            m_bAnnotationUpdate = false;
            m_Project.SetTexts();
            m_StatisticList.SetItemsSource(m_Project.GetStatisticList());
        }
    }

    public static MainWindow GetInstance()
    {
        return m_Instance;
    }

    /// <summary>
    /// Throws as StringDatabase.GetString does for an unknown key or a key with no text in the
    /// current locale.
    /// </summary>
    public static string GetString(string key)
    {
        return GetStringDB().GetString(GetInstance().GetLocale(), key);
    }

    public static StringDatabase GetStringDB()
    {
        return m_StringDB;
    }

    public static PartsDatabase GetDB()
    {
        return m_PartsDB;
    }

    public static SoMachineDatabase GetSoMachineDB()
    {
        return m_SoMachineDB;
    }

    public static ResourceDictionary GetResources()
    {
        return GetInstance().m_RootFramework.GetResources();
    }

    public static void AddUIElement(UIElement oElement)
    {
        GetInstance().m_DialogLayer.GetChildren().Add(oElement);
    }

    /// <summary>
    /// The flag is set even when the element was not among the layer's children.
    /// </summary>
    public static void RemoveUIElement(UIElement oElement)
    {
        GetInstance().m_DialogLayer.GetChildren().Remove(oElement);
        // a closed dialog leaves the main view changed below it: refresh annotations and statistics
        GetInstance().SetAnnotationUpdateFlag(true);
    }

    /// <summary>
    /// A null style key keeps the button's default style; otherwise the style is looked up in the
    /// main view's resources.
    /// </summary>
    public static Button CreateButton(string strName, string strContent, BaseButton.ClickDelegate oClickHandler, string strStyleKey)
    {
        Button oButton = new Button();
        oButton.SetName(strName);
        oButton.SetContent(strContent);
        oButton.Click += oClickHandler;
        if (strStyleKey != null)
        {
            oButton.SetStyle(GetResources().FindName<Style>(strStyleKey));
        }
        return oButton;
    }

    /// <summary>
    /// Imperial divides by 25.4 and keeps up to two decimals, so 50 mm gives "1.97". Metric keeps
    /// one, so 12.34 gives "12.3" and 50 gives "50". The decimal separator follows the current
    /// culture.
    /// </summary>
    public static string GetMetricalWidthValue(float fMillimeters)
    {
        if (GetInstance().GetUnitSystem() == "unit_imperial")
        {
            return (fMillimeters / 25.4f).ToString("0.##");
        }
        return fMillimeters.ToString("0.#");
    }

    public static string GetLengthUnitString()
    {
        if (GetInstance().GetUnitSystem() == "unit_imperial")
        {
            return "in";
        }
        return "mm";
    }

    public static string GetAppVersion()
    {
        return c_sAppVersion;
    }

    public static string GetPartsDBVersion()
    {
        return m_sPartsDBVersion;
    }

    public Project GetProject()
    {
        return m_Project;
    }

    public ConfigurationBuilder GetConfigBuilder()
    {
        return m_ConfigBuilder;
    }

    public FrameworkElement GetRootFramework()
    {
        return m_RootFramework;
    }

    public ListBox GetPartsListUIElement()
    {
        return m_PartsList;
    }

    public string GetLocale()
    {
        return m_sLocale;
    }

    /// <summary>
    /// Toolbar texts change at once; the project's texts and statistics follow on the next frame
    /// through the flag.
    /// </summary>
    public void SetLocale(string sLocale)
    {
        m_sLocale = sLocale;
        SetTexts();
        m_bAnnotationUpdate = true;
    }

    public string GetOffer()
    {
        return m_sOffer;
    }

    /// <summary>
    /// Only the field changes; nothing is refreshed.
    /// </summary>
    public void SetOffer(string sOffer)
    {
        m_sOffer = sOffer;
    }

    public string GetUnitSystem()
    {
        return m_sUnitSystem;
    }

    public void SetUnitSystem(string sUnitSystem)
    {
        m_sUnitSystem = sUnitSystem;
    }

    public string GetCSVSeparator()
    {
        return m_sCSVSeparator;
    }

    public void SetCSVSeparator(string sCSVSeparator)
    {
        m_sCSVSeparator = sCSVSeparator;
    }

    public void SetAnnotationUpdateFlag(bool bUpdate)
    {
        m_bAnnotationUpdate = bUpdate;
    }

    public void SetCaptureMode(bool bCaptureMode)
    {
        m_Project.SetCaptureMode(bCaptureMode);
    }

    public void UncheckInfoToggleButton()
    {
        m_InfoToggleButton.SetIsChecked(false);
    }

    public void UncheckExportToggleButton()
    {
        m_ExportToggleButton.SetIsChecked(false);
    }

    public void LoseFocus()
    {
        m_RootFramework.Focus();
    }

    /// <summary>
    /// Loads the path found on the command line in Start.
    /// </summary>
    public void ImportProject()
    {
        m_ImportProjectRequested = false;
        m_Project.Load(m_sImportPath, true);
    }

    /// <summary>
    /// Every key must have text in the current locale, or GetString throws partway and leaves
    /// earlier buttons already relabelled.
    /// </summary>
    private void SetTexts()
    {
        m_RootFramework.FindName<Button>("btnNew").SetContent(GetString("MainWindowNewBtn"));
        m_RootFramework.FindName<Button>("btnOpen").SetContent(GetString("MainWindowOpenBtn"));
        m_RootFramework.FindName<Button>("btnSave").SetContent(GetString("MainWindowSaveBtn"));
        m_RootFramework.FindName<Button>("btnAddConfig").SetContent(GetString("MainWindowAddConfigBtn"));
        m_RootFramework.FindName<Button>("btnOptions").SetContent(GetString("MainWindowOptionsBtn"));
        m_RootFramework.FindName<Button>("btnPartsList").SetContent(GetString("MainWindowPartsListBtn"));
        m_InfoToggleButton.SetContent(GetString("MainWindowInfoBtn"));
        m_ExportToggleButton.SetContent(GetString("MainWindowExportBtn"));
        m_AnnotationsToggleButton.SetContent(GetString("MainWindowAnnotationsBtn"));
        m_RootFramework.FindName<TextBlock>("ConfigurationsTitle").SetText(GetString("MainWindowConfigurationsTitle"));
        m_RootFramework.FindName<TextBlock>("PartsListTitle").SetText(GetString("MainWindowPartsListTitle"));
        m_RootFramework.FindName<TextBlock>("StatisticsTitle").SetText(GetString("MainWindowStatisticsTitle"));
    }

    /// <summary>
    /// Asks for confirmation only when the project has changes; an unchanged project is replaced at
    /// once.
    /// </summary>
    private void OnNew(BaseComponent b, RoutedEventArgs args)
    {
        if (m_Project.IsChanged())
        {
            GenericInfoPopup.OpenDialog(GetString("MainWindowNewProjectTitleTxt"), GetString("MainWindowNewProjectContentTxt"), GetString("GlobalNoBtn"), GetString("GlobalYesBtn"), OnNewProjectCallback);
        }
        else
        {
            NewProject();
        }
    }

    /// <summary>
    /// The popup passes the clicked button's text, so the choice is recognized by comparing it with
    /// the localized Yes. Returning true closes the popup for either button.
    /// </summary>
    private bool OnNewProjectCallback(string buttonName)
    {
        if (buttonName == GetString("GlobalYesBtn"))
        {
            NewProject();
        }
        return true;
    }

    private void NewProject()
    {
        m_Project.New();
        // The new project's texts and statistics are refreshed on the next frame.
        m_bAnnotationUpdate = true;
    }

    private void OnOpen(BaseComponent b, RoutedEventArgs args)
    {
        OpenFileWindow.OpenWindow();
    }

    private void OnSave(BaseComponent b, RoutedEventArgs args)
    {
        SaveFileWindow.OpenWindow();
    }

    private void OnAddConfig(BaseComponent b, RoutedEventArgs args)
    {
        SelectControllerFamilyWindow.OpenDialog();
    }

    private void OnOptions(BaseComponent b, RoutedEventArgs args)
    {
        OptionsWindow.OpenDialog();
    }

    private void OnPartsList(BaseComponent b, RoutedEventArgs args)
    {
        PartsDetailsWindow.OpenDialog();
    }

    private void OnInfo(BaseComponent b, RoutedEventArgs args)
    {
        // Only a checked state opens the popup; any other state closes it.
        if (m_InfoToggleButton.GetIsChecked() == true)
        {
            PopUpButtonListInfo.OpenPopUp();
        }
        else
        {
            PopUpButtonListInfo.CloseDialog();
        }
    }

    private void OnExport(BaseComponent b, RoutedEventArgs args)
    {
        if (m_ExportToggleButton.GetIsChecked() == true)
        {
            PopUpButtonListExport.OpenPopUp();
        }
        else
        {
            PopUpButtonListExport.CloseDialog();
        }
    }

    private void OnAnnotations(BaseComponent b, RoutedEventArgs args)
    {
        // Only a checked state shows annotations; any other state hides them.
        m_Project.ShowAnnotations(m_AnnotationsToggleButton.GetIsChecked() == true);
    }
}
