/*
 * Shows the options dialog for language, offer, unit system and CSV separator. Init copies the
 * current settings into both the current and saved static fields, then builds the inputs and calls
 * SetTexts to fill and localize them. Selection callbacks apply each choice to MainWindow at once,
 * so the UI updates while the dialog is open. OK writes the current values to PlayerPrefs and
 * refreshes the project's database parts, while Close restores the saved snapshot instead. Both
 * end in CloseDialog, which removes the window and its scroll viewer registration.
 */
using Noesis;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OptionsWindow
{
    /// <summary>
    /// Static, like the window and the settings, so CloseDialog can run without an instance; a
    /// second OpenDialog overwrites them.
    /// </summary>
    private static GCScrollViewerList.ScrollViewerListObject oScrollViewerListObject;

    private Button m_OkButton;
    private Button m_CloseButton;
    private UILanguageComboboxInput m_LanguageComboBox;
    private UIComboboxInput m_OfferComboBox;
    private UIComboboxInput m_UnitSystemComboBox;
    private CSVSeparatorInputBox m_CSVSeparatorInputBox;

    List<Language> LanguagesList;
    List<Offer> OffersList;
    List<UnitSystem> UnitSystemsList;
    /// <summary>
    /// Layout shared by the three comboboxes: 30 units of bottom margin, a 340-wide box and a
    /// 300-wide description.
    /// </summary>
    private Thickness m_ComboBoxMargin = new Thickness(0, 0, 0, 30);
    private int m_ComboBoxWidth = 340;
    private int m_DescriptionWidth = 300;

    private static UIOptionsWindow m_UIOptionsWindow = null;
    /// <summary>
    /// Each setting has a current and a saved field. Current tracks the live selection; saved is
    /// the snapshot taken in Init that OnClose restores.
    /// </summary>
    static string m_sCurrentLanguage;
    static string m_sSavedLanguage;
    static string m_sCurrentOffer;
    static string m_sSavedOffer;
    static string m_sCurrentUnitSystem;
    static string m_sSavedUnitSystem;
    static string m_sCurrentCSVSeparator;
    static string m_sSavedCSVSeparator;
    /// <summary>
    /// Last language index seen; it lets LanguageSelectionChanged ignore events that do not change
    /// the selection.
    /// </summary>
    static int LanguageComboBoxIndex;

    public OptionsWindow()
    {
    }

public static UIOptionsWindow OpenDialog()
{
    var c = new OptionsWindow();
    return c.Init();
}

    public static void CloseDialog()
    {
        MainWindow.RemoveUIElement(m_UIOptionsWindow);
        MainWindow.oScrollViewerList.Remove(oScrollViewerListObject);
    }

    /// <summary>
    /// Undoes every live change made while the dialog was open, including a CSV separator reset,
    /// then refreshes the project's texts in the restored language.
    /// </summary>
    void OnClose(BaseComponent b, RoutedEventArgs args)
    {
        // restore language, offer and unit system
        MainWindow.GetInstance().SetLocale(m_sSavedLanguage);
        MainWindow.GetInstance().SetOffer(m_sSavedOffer);
        MainWindow.GetInstance().SetUnitSystem(m_sSavedUnitSystem);
        MainWindow.GetInstance().SetCSVSeparator(m_sSavedCSVSeparator);
        MainWindow.GetInstance().GetProject().SetTexts();
        CloseDialog();
    }

    void OnOK(BaseComponent b, RoutedEventArgs a)
    {
        // store language, offer and unit system
        string language = MainWindow.GetInstance().GetLocale();
        // Language, offer and unit system are read back from MainWindow, which the selection
        // callbacks have already updated. The separator instead comes from the input box and is
        // applied to MainWindow here.
        PlayerPrefs.SetString("Language", language);
        string offer = MainWindow.GetInstance().GetOffer();
        PlayerPrefs.SetString("Offer", offer);
        string unit = MainWindow.GetInstance().GetUnitSystem();
        PlayerPrefs.SetString("UnitSystem", unit);
        string csvSeparator = m_CSVSeparatorInputBox.GetString();
        MainWindow.GetInstance().SetCSVSeparator(csvSeparator);
        PlayerPrefs.SetString("CSVSeparator", csvSeparator);

        // Writes the stored preferences out before the project refreshes its database parts.
        PlayerPrefs.Save();
        MainWindow.GetInstance().GetProject().UpdateDBParts();

        CloseDialog();
    }

    /// <summary>
    /// Re-localizes every label in the current language and rebuilds the offer and unit system
    /// lists. It runs both at start-up and after each language change.
    /// </summary>
    void SetTexts()
    {
        m_UIOptionsWindow.FindName<TextBlock>("WindowTitle").SetText(MainWindow.GetString("OptionsWindowTitleTxt"));
        m_UIOptionsWindow.FindName<TextBlock>("DescriptionLine1").SetText(MainWindow.GetString("OptionsWindowDescriptionLine1Txt"));
        m_UIOptionsWindow.FindName<TextBlock>("DescriptionLine2").SetText(MainWindow.GetString("OptionsWindowDescriptionLine2Txt"));
        m_LanguageComboBox.SetDescription(MainWindow.GetString("OptionsLanguage"));
        m_OfferComboBox.SetDescription(MainWindow.GetString("OptionsOffer"));
        m_UnitSystemComboBox.SetDescription(MainWindow.GetString("OptionsUnitSystem"));
        m_CSVSeparatorInputBox.SetResetButtonString(MainWindow.GetString("GlobalResetBtn"));
        m_CSVSeparatorInputBox.SetDescription(MainWindow.GetString("OptionsCSVSeparator"));

        m_OkButton.SetContent(MainWindow.GetString("GlobalOKBtn"));

        StringDatabase sdb = MainWindow.GetStringDB();
        List<string> offers = new List<string>();
        // filter offers if the disabled setting is present
        if (m_sCurrentLanguage == "zh-CN")
        {
            // Under zh-CN every enabled offer is listed; other languages also drop offer_china.
            OffersList = sdb.Offers.Select(offer => offer).Where(offer => offer.enabled == true).ToList();
		}
		else
		{
            OffersList = sdb.Offers.Select(offer => offer).Where(offer => offer.enabled && offer.id != "offer_china").ToList();
        }
        // OffersList keeps the same order as the displayed names, so OfferSelectionChanged can map
        // a combobox index straight back to an offer id.
        foreach (Offer o in OffersList)
        {
            offers.Add(MainWindow.GetString(o.id));
        }

        List<string> UnitSystems = new List<string>();
        // filter UnitSystems if the disabled setting is present
        UnitSystemsList = sdb.UnitSystems.Select(unit => unit).Where(unit => unit.enabled == true).ToList();
        foreach (UnitSystem u in UnitSystemsList)
        {
            UnitSystems.Add(MainWindow.GetString(u.id));
        }

        int iIndex = sdb.LanguageHasIndex(m_sCurrentLanguage);
        // Stored before selecting: if SetSelectedIndex raises LanguageSelectionChanged, the
        // handler sees the same index and returns instead of running SetTexts again.
        LanguageComboBoxIndex = iIndex;
        m_LanguageComboBox.SetSelectedIndex( iIndex);
        // Cleared first because SetTexts runs again on each language change, and the names must be
        // rebuilt in the new language.
        m_OfferComboBox.RemoveAllItems();
        m_OfferComboBox.AddItems(offers);
        // when switching from english to chinese -> switch offer to global, otherwise it will not be in the list of offers
        if (m_sCurrentOffer == "offer_china" && m_sCurrentLanguage != "zh-CN")
        {
            // offer_china is filtered out for languages other than zh-CN, so the selection falls
            // back to offer_global.
            m_sCurrentOffer = "offer_global";
        }
        iIndex = sdb.OfferHasIndex(m_sCurrentOffer);
        m_OfferComboBox.SetSelectedIndex(iIndex);
        
        m_UnitSystemComboBox.RemoveAllItems();
        m_UnitSystemComboBox.AddItems(UnitSystems);
        iIndex = sdb.UnitSystemHasIndex(m_sCurrentUnitSystem);
        m_UnitSystemComboBox.SetSelectedIndex(iIndex);
    }

    /// <summary>
    /// Snapshots the settings before building the UI. SetTexts is called last because it needs
    /// every input and the OK button to exist.
    /// </summary>
    private UIOptionsWindow Init()
    {
        m_sCurrentLanguage = MainWindow.GetInstance().GetLocale();
        m_sCurrentOffer = MainWindow.GetInstance().GetOffer();
        m_sCurrentUnitSystem = MainWindow.GetInstance().GetUnitSystem();
        m_sCurrentCSVSeparator = MainWindow.GetInstance().GetCSVSeparator();
        m_sSavedLanguage = m_sCurrentLanguage;
        m_sSavedOffer = m_sCurrentOffer;
        m_sSavedUnitSystem = m_sCurrentUnitSystem;
        m_sSavedCSVSeparator = m_sCurrentCSVSeparator;


        m_UIOptionsWindow = new UIOptionsWindow();
        MainWindow.AddUIElement(m_UIOptionsWindow);

        // remove the editor window area limitations
        var bottomPanel = m_UIOptionsWindow.FindName<StackPanel>("bottomPanel");
        bottomPanel.SetVisibility(Visibility.Collapsed);
        m_OkButton = m_UIOptionsWindow.FindName<Button>("btnOK");
        m_OkButton.Click += OnOK;
        m_CloseButton = m_UIOptionsWindow.FindName<Button>("btnClose");
        m_CloseButton.Click += OnClose;

        var clientArea = m_UIOptionsWindow.FindName<Grid>("ClientArea");
        clientArea.SetVerticalAlignment(VerticalAlignment.Center);
        clientArea.SetHorizontalAlignment(HorizontalAlignment.Center);

        var scrollviewer = new ScrollViewer();
        var panel = new StackPanel();
        scrollviewer.SetContent(panel);
        clientArea.GetChildren().Add(scrollviewer);
        // Registered so MainWindow tracks this scroll viewer; CloseDialog removes it.
        oScrollViewerListObject = MainWindow.oScrollViewerList.Add(new GCScrollViewerList.ScrollViewerListObject(scrollviewer));

        m_LanguageComboBox = new UILanguageComboboxInput();
        panel.GetChildren().Add(m_LanguageComboBox);

        List<string> Languages = new List<string>();


        // filter languages if the unlocalised setting is present
        StringDatabase sdb = MainWindow.GetStringDB();
        // Only enabled languages are offered. A language's position in LanguagesList is the
        // combobox index that LanguageSelectionChanged uses.
        LanguagesList = sdb.Languages.Select(lang => lang).Where(lang => lang.enabled == true).ToList();
        Collection collection = new Collection();
        int i = 0;
        foreach (Language lang in LanguagesList)
        {
            var lbi = new LanguageBoxItem();
            // Shows display name and id, so English with id en appears as English (en).
            lbi.LanguageText = lang.displayName + " (" + lang.id + ")";
            lbi.UseUnicodeFont = lang.isUnicode;
            // The item shows either its Unicode-font or its normal text element, chosen by the
            // language's isUnicode flag.
            if (lbi.UseUnicodeFont)
            {
                lbi.VisibilityUnicode = "Visible";
                lbi.VisibilityNormal = "Collapsed";
            }
            else
            {
                lbi.VisibilityUnicode = "Collapsed";
                lbi.VisibilityNormal = "Visible";
            }
            // Id is the item's position among the enabled languages, 0 for the first.
            lbi.Id = i.ToString();
            i++;
            collection.Add(lbi);
        }

        m_LanguageComboBox.SetItemsSource(collection);

        m_LanguageComboBox.SetCallback(LanguageSelectionChanged);
        // formatting: set margins and width
        m_LanguageComboBox.SetMargin(m_ComboBoxMargin);
        m_LanguageComboBox.SetComboboxWidth(m_ComboBoxWidth);
        m_LanguageComboBox.SetDescriptionWidth(m_DescriptionWidth);

        m_OfferComboBox = new UIComboboxInput();
        panel.GetChildren().Add(m_OfferComboBox);
        m_OfferComboBox.SetCallback( OfferSelectionChanged);
        // formatting: set margins and width
        m_OfferComboBox.SetMargin(m_ComboBoxMargin);
        m_OfferComboBox.SetComboboxWidth(m_ComboBoxWidth);
        m_OfferComboBox.SetDescriptionWidth(m_DescriptionWidth);
        m_OfferComboBox.SetVisibility(Visibility.Visible);

        m_UnitSystemComboBox = new UIComboboxInput();
        panel.GetChildren().Add(m_UnitSystemComboBox);
        m_UnitSystemComboBox.SetCallback(UnitSelectionChanged);
        // formatting: set margins and width
        m_UnitSystemComboBox.SetMargin(m_ComboBoxMargin);
        m_UnitSystemComboBox.SetComboboxWidth(m_ComboBoxWidth);
        m_UnitSystemComboBox.SetDescriptionWidth(m_DescriptionWidth);

        // Starts with the separator captured in Init; its reset button calls OnResetButton.
        m_CSVSeparatorInputBox = new CSVSeparatorInputBox(panel, null, MainWindow.GetString("OptionsCSVSeparator"));
        m_CSVSeparatorInputBox.SetString(m_sCurrentCSVSeparator);
        m_CSVSeparatorInputBox.SetResetButtonCallback(OnResetButton);

        SetTexts();

        return m_UIOptionsWindow;
    }

    void OnResetButton(BaseComponent b, RoutedEventArgs args)
    {
        // The default separator is itself a localized string, so it depends on the active
        // language. It is applied to MainWindow immediately, and OnClose undoes it.
        string new_value = MainWindow.GetString("format.csv.seperator");
        MainWindow.GetInstance().SetCSVSeparator(new_value);
        m_CSVSeparatorInputBox.SetString(new_value);
    }

    void LanguageSelectionChanged(BaseComponent arg0, SelectionChangedEventArgs arg1)
    {
        int index = m_LanguageComboBox.GetSelectedIndex();
        // An unchanged index, including a repeated -1, does nothing.
        if (index == LanguageComboBoxIndex)
        {
            return;
        }
        LanguageComboBoxIndex = index;

        // Index -1, meaning no selection, only updates the stored index. Otherwise the locale
        // switches live and labels and lists are rebuilt. The CSV separator is reset to the new
        // language's default and the project's texts are refreshed.
        if (index >= 0)
        {
            m_sCurrentLanguage = LanguagesList[index].id;
            MainWindow.GetInstance().SetLocale(m_sCurrentLanguage);
            SetTexts();
            OnResetButton(null, null);
            MainWindow.GetInstance().GetProject().SetTexts();
        }
    }

    void OfferSelectionChanged(BaseComponent arg0, SelectionChangedEventArgs arg1)
    {
        int index = m_OfferComboBox.GetSelectedIndex();
        if (index >= 0)
        {
            // OffersList is the filtered list built in SetTexts, so the index is mapped through it
            // rather than through the string database.
            m_sCurrentOffer = OffersList[index].id;
            MainWindow.GetInstance().SetOffer(m_sCurrentOffer);
        }
    }

    void UnitSelectionChanged(BaseComponent arg0, SelectionChangedEventArgs arg1)
    {
        int index = m_UnitSystemComboBox.GetSelectedIndex();
        if (index >= 0)
        {
            m_sCurrentUnitSystem = UnitSystemsList[index].id;
            // Besides switching the unit system, this refreshes the project's texts, which offer
            // changes do not do.
            MainWindow.GetInstance().SetUnitSystem(m_sCurrentUnitSystem);
            MainWindow.GetInstance().GetProject().SetTexts();
        }
    }

    void LanguageSelectionActiveCallback(BaseComponent arg0, RoutedEventArgs arg1)
    {

    }

    void LanguageSelectionInActiveCallback(BaseComponent arg0, RoutedEventArgs arg1)
    {

    }
}
