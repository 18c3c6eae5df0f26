/*
 * Holds the list of configurations in the project, which one is current, and the shared parts list
 * that is bound to the UI, and keeps a changed flag. Init must run first, because it creates the
 * list and the collection and binds the collection as the parts list's items source. Edits made
 * through this class set the changed flag; New and a successful Save clear it. Save writes every
 * configuration as XML, and Load reads that XML back after clearing everything with New.
 * SaveAsSoMachineScript walks each configuration's islands and writes a text script of device
 * setup lines followed by construction commands.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System;
using System.Text;
using Noesis;

public class Project
{
    private List<Configuration> m_aConfigurations;

    /// <summary>
    /// Index into m_aConfigurations; -1 means no configuration is selected, and GetConfiguration
    /// turns -1 into null.
    /// </summary>
    private int m_nCurrentConfigIndex = -1;

    /// <summary>
    /// Project-wide annotation setting, copied into every configuration when it is added, loaded or
    /// toggled.
    /// </summary>
    private bool m_bShowAnnotations = false;

    /// <summary>
    /// Both paths end with a slash, so a bare file name is appended directly to build a full path.
    /// </summary>
    private string m_sProjectPath = UnityEngine.Application.persistentDataPath + "/Projects/";
    private string m_sExportPath = UnityEngine.Application.persistentDataPath + "/Export/";

    private Noesis.Collection m_PartsListCollection;

    /// <summary>
    /// Unsaved-changes flag: set by adding or removing configurations and parts, cleared by Init,
    /// New and a successful Save.
    /// </summary>
    private bool m_bChanged = false;

    /// <summary>
    /// File name only, with no directory, of the project last saved or loaded; New empties it.
    /// </summary>
    private string m_sCurrentProject;


    public Project()
    {
    }

    /// <summary>
    /// Must be called once before any other method, since the configuration list and parts
    /// collection are null until it runs. Creating the directories here lets Save,
    /// GetAllProjectFiles and the screenshot export assume they exist.
    /// </summary>
    public void Init()
    {
        m_aConfigurations = new List<Configuration>();
        m_PartsListCollection = new Noesis.Collection();
        MainWindow.GetInstance().GetPartsListUIElement().SetItemsSource(m_PartsListCollection);
        MainWindow.GetInstance().GetPartsListUIElement().SetSelectionMode(SelectionMode.Single);
        m_bChanged = false;
        if (!Directory.Exists(m_sProjectPath))
        {
            Directory.CreateDirectory(m_sProjectPath);
        }
        if (!Directory.Exists(m_sExportPath))
        {
            Directory.CreateDirectory(m_sExportPath);
        }
    }

    public void New()
    {
        //alle configurationen löschen
        for (int i = 0; i < m_aConfigurations.Count; i++)
        {
            // Each configuration is told to remove itself before the list is cleared, so its own
            // content is torn down and not just dropped from the list.
            m_aConfigurations[i].Remove();
        }
        m_aConfigurations.Clear();

        // alle Teile der Teileliste löschen
        m_PartsListCollection.Clear();

        // links im design löschen:
        PlayerPrefs.SetString("url", string.Empty);
        // The stored "url" preference is emptied and saved at once, so the new project starts with
        // no link.
        PlayerPrefs.Save();

        m_sCurrentProject = string.Empty;

        m_bChanged = false;
    }

    /// <summary>
    /// Returns the index of the new configuration, which is always the last one because it is
    /// appended. The caller can pass that index to SetCurrentConfigIndex.
    /// </summary>
    public int AddConfiguration(string strControllerId = "TM221M16R")
    {
        Configuration oConfiguration = new Configuration();
        oConfiguration.Init();
        oConfiguration.AddPart(strControllerId, false);
        m_aConfigurations.Add(oConfiguration);
        // The new configuration takes the project's current annotation setting, so it matches the
        // ones that already exist.
        oConfiguration.SetShowAnnotations(m_bShowAnnotations);
        oConfiguration.UpdateAnnotationsVisibility();

        // change flag section
        m_bChanged = true;
        return m_aConfigurations.Count - 1;
    }

    /// <summary>
    /// Does nothing and leaves the changed flag alone when no valid configuration is current,
    /// because GetConfiguration returns null for -1 or an index past the end.
    /// </summary>
    public void AddPartToCurrentConfig(string strPartId)
    {
        int index = GetCurrentConfigIndex();
        Configuration config = GetConfiguration(index);
        if (config != null)
        {
            config.AddPart(strPartId, false);
            //change flag section
            m_bChanged = true;
        }
    }

    /// <summary>
    /// Returns null, and does not throw, for any index outside 0..Count-1, including the -1 "none
    /// selected" value.
    /// </summary>
    public Configuration GetConfiguration(int index)
    {
        if (index < 0 || index >= m_aConfigurations.Count)
        {
            return null;
        }
        return m_aConfigurations[index];
    }

    /// <summary>
    /// No range check; callers may store -1 or any other value, and GetConfiguration later filters
    /// out invalid ones.
    /// </summary>
    public void SetCurrentConfigIndex(int index)
    {
        m_nCurrentConfigIndex = index;
    }

    public int GetCurrentConfigIndex()
    {
        return m_nCurrentConfigIndex;
    }

    /// <summary>
    /// Builds one row per connection type per configuration. The first row of each configuration
    /// carries its controller name and the rows after it leave Type empty. For example, with
    /// configurations A (types x, y) and B (type x) the rows are "A x", " y", "B x". When there is
    /// more than one configuration, bold total rows are added that sum each type across all of
    /// them, for example x = A's count + B's count.
    /// </summary>
    public Noesis.Collection GetStatisticList()
    {
        Noesis.Collection oStatisticListCollection = new Noesis.Collection();

        Dictionary<string, int> loAllConnections = new Dictionary<string, int>();
        StatisticListItem coStatisticListItem;
        // Index of the configuration that last produced a row; comparing it with c tells whether
        // the current row is the first one for that configuration.
        int index = -1;
        for (int c = 0; c < m_aConfigurations.Count; c++)
        {
            foreach (KeyValuePair<string, int> entry in m_aConfigurations[c].getIslandConnectionDictionary())
            {
                coStatisticListItem = new StatisticListItem();
                if (index == c)
                {
                    coStatisticListItem.Type = string.Empty;
                }
                else
                {
                    coStatisticListItem.Type = m_aConfigurations[c].getControllerName();
                    index = c;
                }
                coStatisticListItem.Function = MainWindow.GetString("enum.connectiontype." + entry.Key);
                coStatisticListItem.Amount = entry.Value;
                coStatisticListItem.Bold = FontWeight.Normal;
                oStatisticListCollection.Add(coStatisticListItem);

                // for summary section
                if (loAllConnections.ContainsKey(entry.Key))
                {
                    loAllConnections[entry.Key] += entry.Value;
                }
                else
                {
                    loAllConnections.Add(entry.Key, entry.Value);
                }
            }
        }
        // Totals are skipped for a single configuration because they would only repeat its own
        // rows.
        if (m_aConfigurations.Count > 1) // summary
        {
            bool bFirstEntry = true;
            foreach (KeyValuePair<string, int> entry in loAllConnections)
            {
                coStatisticListItem = new StatisticListItem();
                coStatisticListItem.Type = string.Empty;
                // Only the first total row shows the total label, so the totals read as one
                // labelled block.
                if (bFirstEntry)
                {
                    coStatisticListItem.Type = MainWindow.GetString("StatisticTotalTxt");
                    bFirstEntry = false;
                }
                coStatisticListItem.Function = MainWindow.GetString("enum.connectiontype." + entry.Key);
                coStatisticListItem.Amount = entry.Value;
                coStatisticListItem.Bold = FontWeight.ExtraBold;
                oStatisticListCollection.Add(coStatisticListItem);
            }
        }
        return oStatisticListCollection;
    }

    public bool GetShowAnnotations()
    {
        return m_bShowAnnotations;
    }

    /// <summary>
    /// Stores the setting and pushes it to every existing configuration, refreshing each one's
    /// visibility straight away.
    /// </summary>
    public void ShowAnnotations(bool bShow)
    {
        m_bShowAnnotations = bShow;
        for (int c = 0; c < m_aConfigurations.Count; c++)
        {
            m_aConfigurations[c].SetShowAnnotations(bShow);
            m_aConfigurations[c].UpdateAnnotationsVisibility();
        }
    }

    /// <summary>
    /// Keeps the list sorted by a case-insensitive name comparison and merges duplicates by raising
    /// Quantity. The insert point is the first item whose name compares greater than the
    /// identifier. For example, with items "A" and "C", adding "B" gives index 1 and an insert
    /// between them. Adding "C" finds the exact match and returns after Quantity becomes 2. The
    /// duplicate check is case-sensitive, unlike the ordering.
    /// </summary>
    public void AddToPartsList(string strIdentifier)
    {
        PartListItem oNewItem;

        //add to existing parts, if part exists already, just increment quantity
        uint index = 0;
        bool bInsertHere = false;
        for (uint i = 0; i < m_PartsListCollection.Count(); i++)
        {
            oNewItem = m_PartsListCollection.Get(i).As<PartListItem>();
            
            // bInsertHere locks in the first greater item, so later items cannot move the insert
            // point.
            if (bInsertHere == false && string.Compare(oNewItem.Reference.GetName(), strIdentifier, true) > 0)
            {
                index = i;
                bInsertHere = true;
            }
            if (oNewItem.Reference.GetName() == strIdentifier)
            {
                oNewItem.Quantity++;
                return;
            }
        }

        //create a new list item, if part does not exist yet
        oNewItem = new PartListItem();
        oNewItem.Identifier = strIdentifier;

        //create the btn control:
        DBPart dbPart = MainWindow.GetDB().GetPartByIdentifier(strIdentifier);
        // A part missing from the database still gets a row, but its link button is disabled and
        // shows the unknown-part text with the "UnknownLink" style.
        if (dbPart == null)
        {
            oNewItem.Reference = MainWindow.CreateButton(strIdentifier, MainWindow.GetString("DBPartUnknownDisplayNameTxt"), OnPartsLinkPressed, "UnknownLink");
            oNewItem.Reference.SetIsEnabled(false);
        }
        else
        {
            oNewItem.Reference = MainWindow.CreateButton(strIdentifier, strIdentifier, OnPartsLinkPressed, "Link");

        }
        
        oNewItem.Quantity = 1;

        // When no existing item sorts after the identifier, the new item is appended at the end.
        if (bInsertHere)
        {
            m_PartsListCollection.Insert(index, oNewItem);
        }
        else
        {
            m_PartsListCollection.Add(oNewItem);
        }
        
        // refresh the part list (Noesis-Problem)
        MainWindow.GetInstance().GetPartsListUIElement().SetItemsSource(null);
        // Resetting the source to null and then back makes the bound list view pick up the insert
        // or the quantity change.
        MainWindow.GetInstance().GetPartsListUIElement().SetItemsSource(m_PartsListCollection);
    }

    /// <summary>
    /// Output is assembled in three blocks: the database header with its line feeds turned into
    /// CRLF, one setup line for each distinct device description gathered, and then the
    /// construction commands. The description list is filled during the walk over configurations,
    /// so the setup lines can only be written after that walk. With export set, the file goes to
    /// the export folder rather than the project folder.
    /// </summary>
    public void SaveAsSoMachineScript(string filename, bool export = false)
    {
        //create file content
        SoMachineDatabase oSoMachineDatabase = MainWindow.GetSoMachineDB();
        string strFileContent = string.Empty;

        //add header part of script(first module)
        strFileContent += oSoMachineDatabase.GetHeader().Replace("\n", "\r\n"); // for standalone executable
        strFileContent += "\r\n";

        //define places for device descriptions and constructor parts
        List<string> loConstructorDeclarationCommands = new List<string>();
        // Collects the parts that need a device setup line; the Contains checks below keep each
        // entry out of the list a second time.
        List<DBPart> loDeviceDescriptionsCommands = new List<DBPart>();

        //iterate over configurations
        foreach (Configuration loConfiguration in m_aConfigurations)
        {
            //initialize the new configuration
            loConstructorDeclarationCommands.Add(oSoMachineDatabase.GetCommandInitConfiguration());

            //add the controller
            string strIdentifier;
            string strType;
            string strFormattedCommand;
            List<List<ConfigurationPart>> loIslands = loConfiguration.GetIslands();
            ConfigurationPart oMainPart = loConfiguration.GetController();
            // A configuration without a recognised controller uses its first unknown device as the
            // main module, so the add-controller command still gets an identifier.
            if (oMainPart == null)
            {
                oMainPart = loConfiguration.GetFirstUnknownDeviceInConfig();
                strIdentifier = oMainPart.GetIdentifier();
            }
            else
            {
                strIdentifier = oMainPart.GetIdentifier();
            }
            // The identifier fills both placeholders of the command template.
            strFormattedCommand = string.Format(oSoMachineDatabase.GetCommandAddController(), strIdentifier, strIdentifier);

            loConstructorDeclarationCommands.Add(strFormattedCommand);

            //iterate over the islands and add all the parts
            for (int j = 0; j < loIslands.Count; j++)
            {
                List<ConfigurationPart> loIsland = loIslands[j];
                {
                    DBPart loDBPart;

                    //generate commands for parts within the island
                    for (int k = 0; k < loIsland.Count; k++)
                    {
                        ConfigurationPart oIslandPart = loIsland[k];

                        strIdentifier = oIslandPart.GetIdentifier();

                        loDBPart = oIslandPart.GetPart();

                        // A part with no database entry gets a placeholder DBPart that carries
                        // only its identifier, so its setup line later falls back to "None"
                        // values.
                        if (loDBPart == null)
                        {
                            loDBPart = new DBPart();
                            loDBPart.Identifier = strIdentifier;
                        }
                        if (!loDeviceDescriptionsCommands.Contains(loDBPart))
                        {
                            loDeviceDescriptionsCommands.Add(loDBPart);
                        }

                        strType = oIslandPart.GetType();
                        switch (strType)
                        {
                            // Controllers keep the command formatted earlier; the main part is
                            // skipped below anyway.
                            case "controller":
                                break;
                            case "extension":
                                string strBustype = oIslandPart.GetBusType();
                                switch (strBustype)
                                {
                                    case "TM2":
                                        strFormattedCommand = string.Format(oSoMachineDatabase.GetCommandAddExtensionTM2(), strIdentifier, strIdentifier);
                                        break;
                                    case "TM3":
                                        strFormattedCommand = string.Format(oSoMachineDatabase.GetCommandAddExtensionTM3(), strIdentifier, strIdentifier);
                                        break;
                                    case "TM4":
                                        strFormattedCommand = string.Format(oSoMachineDatabase.GetCommandAddExtensionTM4(), strIdentifier, strIdentifier);
                                        break;
                                    default:
                                        // Unrecognised bus types or part types are written into
                                        // the script as a plain message line, so the output shows
                                        // which part could not be mapped.
                                        strFormattedCommand = string.Format("unknown bustype: {0}", strBustype);
                                        break;
                                }
                                break;
                            default:
                                strFormattedCommand = string.Format("no command for type: {0}", strType);
                                break;
                        }
                        // Skips the main part, because its add-controller command was already
                        // queued above.
                        if (oIslandPart != oMainPart) //das hauptmodul wurde bereits hinzugefügt
                        {
                            loConstructorDeclarationCommands.Add(strFormattedCommand);
                        }

                        // Handle cartridges
                        if (oIslandPart.HasCartridges())
                        {
                            List<string> loCartridges = oIslandPart.GetCartridges();
                            // Each cartridge's command goes straight after its host part's
                            // command, and its device description is collected like any other
                            // part.
                            foreach (string strLoopCartridge in loCartridges)
                            {
                                DBPart loCartridgePart = MainWindow.GetDB().GetPartByIdentifier(strLoopCartridge);
                                if (loCartridgePart == null)
                                {
                                    loCartridgePart = new DBPart();
                                    loCartridgePart.Identifier = strLoopCartridge;
                                }
                                if (!loDeviceDescriptionsCommands.Contains(loCartridgePart))
                                {
                                    loDeviceDescriptionsCommands.Add(loCartridgePart);
                                }
                                strFormattedCommand = string.Format(oSoMachineDatabase.GetCommandAddCartridge(), strLoopCartridge, strLoopCartridge);
                                loConstructorDeclarationCommands.Add(strFormattedCommand);
                            }
                        }
                    }
                }
            }
            // Bare CRLF entry that separates configurations; the writing loop below does not add a
            // second line break after it.
            loConstructorDeclarationCommands.Add("\r\n");
        }
        //generate and insert commans for adding devices of device descriptions list -- this HAS to be done after circling over the configuration tree because of unknown parts!!
        foreach (DBPart dbPart in loDeviceDescriptionsCommands)
        {
            string identifier = dbPart.Identifier;
            string devDescType = dbPart.DevDescType;
            string devDescId = dbPart.DevDescID;
            // Missing description type or ID is written as None; a present ID is wrapped in double
            // quotes, for example abc becomes "abc".
            if (devDescType == null)
            {
                devDescType = "None";
            }
            string devDescIdFormatted;
            if (devDescId == null)
            {
                devDescIdFormatted = "None";
            }
            else
            {
                devDescIdFormatted = '"' + devDescId + '"';
            }
            strFileContent += string.Format(oSoMachineDatabase.GetCommandSetupDevice(), identifier, devDescType, devDescIdFormatted);
            strFileContent += "\r\n";
        }

        //struktur zu dateicontent beitragen
        strFileContent += "\r\n"; // block them so SoMachine does not throw syntax errors
        foreach (string strLoop in loConstructorDeclarationCommands)
        {
            strFileContent += strLoop;
            if (strLoop != "\r\n")
            {
                strFileContent += "\r\n";
            }
        }

        //file schreiben
        string sFile = m_sProjectPath + filename;
        if (export)
        {
            sFile = m_sExportPath + filename;
        }
        try
        {
            File.WriteAllText(sFile, strFileContent);
        }
        catch (Exception e)
        {
            // Any write failure is rethrown as a plain Exception whose message includes the full
            // target path.
            throw new Exception("Could not write script file: " + sFile + ": " + e.Message);
        }

    }
    /// <summary>
    /// Writes a root "configurations" element with one "configuration" child per configuration, in
    /// list order, each filled by that configuration's Save. The current project name is set before
    /// the write, and the changed flag is cleared only if the write does not throw.
    /// </summary>
    public void Save(string filename, bool export = false)
    {
        m_sCurrentProject = filename;
        XDocument oXDocument = new XDocument(
            new XElement("configurations",
                from config in m_aConfigurations
                select new XElement("configuration", config.Save())
            )
        );
        string sFile = m_sProjectPath + filename;
        if (export)
        {
            sFile = m_sExportPath + filename;
        }
        try
        {
            oXDocument.Save(sFile);
        }
        catch (Exception e)
        {
            throw new Exception("Could not write project file: " + sFile + ": " + e.Message);
        }
        m_bChanged = false;
    }

    /// <summary>
    /// Starts from an empty project through New and then rebuilds one configuration per
    /// "configuration" element found anywhere in the document. With fullpath, strName is used as
    /// the path as given, and only its part after the last slash or backslash is kept as the
    /// current project name. For example, "C:\p\a.msx" becomes "a.msx".
    /// </summary>
    public void Load(string strName, bool fullpath = false)
    {
        New();
        m_sCurrentProject = strName;
        string sFile = m_sProjectPath + strName;
        if (fullpath)
        {
            sFile = strName;
            if (strName.Contains("/"))
            {  // for osx paths
                m_sCurrentProject = strName.Substring(strName.LastIndexOf("/") + 1);
            }
            else // for windows based paths.
            {
                m_sCurrentProject = strName.Substring(strName.LastIndexOf("\\") + 1);
            }
        }
        try
        {
            XDocument oXDocument;
            XmlReaderSettings oReaderSettings = new XmlReaderSettings();
            // DTDs are ignored and no resolver is set, so the reader does not fetch external
            // resources while parsing.
            oReaderSettings.DtdProcessing = DtdProcessing.Ignore;
            oReaderSettings.XmlResolver = null;
            using (FileStream oStream = File.OpenRead(sFile))
            using (XmlReader oReader = XmlReader.Create(oStream, oReaderSettings))
            {
                oXDocument = XDocument.Load(oReader);
            }
            var oQueryResult = from b in oXDocument.Descendants("configuration")
                               select b;
            foreach (var oQLoop in oQueryResult)
            {
                Configuration configuration = new Configuration();
                configuration.Init();
                // The configuration joins the list before its own Load runs. If a later element
                // fails, the configurations read so far stay in the list when the wrapped
                // exception is thrown.
                m_aConfigurations.Add(configuration);
                configuration.Load(oQLoop);
                configuration.SetShowAnnotations(m_bShowAnnotations);
                configuration.UpdateAnnotationsVisibility();
            }
        }
        catch (Exception e)
        {
            throw new Exception("Could not read project file: " + sFile + ": " + e.Message);
        }
    }

    public FileInfo[] GetAllProjectFiles()
    {
        DirectoryInfo dinfo = new DirectoryInfo(m_sProjectPath);
        // Only files with the .msx extension count as projects; SaveFileWindow adds that extension
        // when saving.
        return dinfo.GetFiles("*.msx");
    }

    public bool IsProjectExisting(string filename)
    {
        return File.Exists(m_sProjectPath + filename);
    }

    public void RemoveProject(string sProjectName)
    {
        File.Delete(m_sProjectPath + sProjectName);
    }

    /// <summary>
    /// The button's name is the part identifier given to CreateButton in AddToPartsList, and it is
    /// appended to the product page query that gets opened.
    /// </summary>
    private void OnPartsLinkPressed(BaseComponent b, RoutedEventArgs args)
    {
        Button btn = b.As<Button>();
        UnityEngine.Application.OpenURL("http://eshop.example/product.aspx?org=21&dist=276&prod_id=" + btn.GetName());
    }

    public void SetChanged(bool bChanged)
    {
        m_bChanged = bChanged;
    }
    public bool IsChanged()
    {
        return m_bChanged;
    }

    public string GetCurrentProject()
    {
        return m_sCurrentProject;
    }

    public Noesis.Collection GetPartsListCollection()
    {
        return m_PartsListCollection;
    }

    public string GetPartsListForEmail()
    {
        return GetPartsListAsString("\t", "\r\n", string.Empty);
    }

    public string GetPartsListForCSV()
    {
        return GetPartsListAsString(MainWindow.GetInstance().GetCSVSeparator(), "\n", "\"");
    }

    /// <summary>
    /// Produces a header row of localised column titles, then one row per parts list item with
    /// reference, name, description and quantity. With a non-empty enclosing character, every field
    /// is wrapped in it and any copy inside a name or description is doubled. For example, with a
    /// double quote, a name of 5" relay is written as "5"" relay". The email form passes tab, CRLF
    /// and no enclosing character, so no escaping is done.
    /// </summary>
    private string GetPartsListAsString(string seperator, string newLine, string enclosingChar)
    {
        string temp = MainWindow.GetString("PartsDetailsReferenceTxt") + seperator + MainWindow.GetString("PartsDetailsNameTxt") + seperator + MainWindow.GetString("PartsDetailsDescriptionTxt") + seperator + MainWindow.GetString("PartsDetailsQuantityTxt") + newLine;
        PartListItem item;
        for (uint i = 0; i < m_PartsListCollection.Count(); i++)
        {
            item = m_PartsListCollection.Get(i).As<PartListItem>();
            // an enclosing character within a field is doubled
            string name = enclosingChar.Length > 0 ? item.Name.Replace(enclosingChar, enclosingChar + enclosingChar) : item.Name;
            string description = enclosingChar.Length > 0 ? item.Description.Replace(enclosingChar, enclosingChar + enclosingChar) : item.Description;
            temp += enclosingChar + item.Reference.GetName() + enclosingChar + seperator + enclosingChar + name + enclosingChar + seperator + enclosingChar + description + enclosingChar + seperator + enclosingChar + item.Quantity + enclosingChar + newLine;
        }
        return temp;
    }

    /// <summary>
    /// Unlike GetConfiguration there is no range check, so the current index must be valid here or
    /// the list indexer throws.
    /// </summary>
    public Configuration GetCurrentConfiguration()
    {
        return m_aConfigurations[GetCurrentConfigIndex()];
    }

    public string GetExportPath()
    {
        return m_sExportPath;
    }

    public string GetProjectPath()
    {
        return m_sProjectPath;
    }

    public void MoveConfigurationsToPanel(Noesis.Panel oPanel)
    {
        for (int c = 0; c < m_aConfigurations.Count; c++)
        {
            m_aConfigurations[c].MoveToPanel(oPanel);
        }
    }

    /// <summary>
    /// While capturing, annotations are forced off in every configuration; when capture ends, each
    /// configuration goes back to the project-wide setting and not to its own earlier state.
    /// </summary>
    public void SetCaptureMode(bool bShow)
    {
        for (int i = 0; i < m_aConfigurations.Count; i++)
        {
            Configuration tempConfig = m_aConfigurations[i];
            tempConfig.SetCaptureMode(bShow);
            if (bShow)
            {
                tempConfig.SetShowAnnotations(false);
            }
            else
            {
                tempConfig.SetShowAnnotations(GetShowAnnotations());
            }
            tempConfig.UpdateAnnotationsVisibility();
        }
    }

    /// <summary>
    /// Needs a valid current index, since the configuration is used without a null check.
    /// Afterwards the selection is reset to -1 because later indices have shifted.
    /// </summary>
    public void RemoveCurrentConfiguration()
    {
        Configuration oConfiguration = GetConfiguration(GetCurrentConfigIndex());
        oConfiguration.Remove();
        m_aConfigurations.RemoveAt(GetCurrentConfigIndex());
        SetCurrentConfigIndex(-1);
        SetChanged(true);
    }

    /// <summary>
    /// Selects the first configuration that contains the part, or -1 when none does.
    /// </summary>
    public void SetCurrentConfigIndexByPart(ConfigurationPart oPart)
    {
        int temp = -1;
        for (int i = 0; i < m_aConfigurations.Count; i++)
        {
            if (m_aConfigurations[i].Contains(oPart))
            {
                temp = i;
                break;
            }
        }
        SetCurrentConfigIndex(temp);
    }

    /// <summary>
    /// Matches by reference, so only a configuration instance that is actually in the list can be
    /// found.
    /// </summary>
    public void SetCurrentConfigIndexByConfiguration(Configuration oConfiguration)
    {
        int temp = -1;
        for (int i = 0; i < m_aConfigurations.Count; i++)
        {
            if (m_aConfigurations[i] == oConfiguration)
            {
                temp = i;
                break;
            }
        }
        SetCurrentConfigIndex(temp);

    }

    /// <summary>
    /// Reverses one AddToPartsList call: it lowers the quantity of the first item whose name
    /// matches exactly (case-sensitive) and drops the row once the quantity reaches zero. An
    /// identifier that is not listed is ignored.
    /// </summary>
    public void RemoveFromPartsList(string strIdentifier)
    {
        PartListItem oOldItem;
        for (uint i = 0; i < m_PartsListCollection.Count(); i++)
        {
            oOldItem = m_PartsListCollection.Get(i).As<PartListItem>();
            if (oOldItem.Reference.GetName() == strIdentifier)
            {
                oOldItem.Quantity--;
                if (oOldItem.Quantity <= 0)
                {
                    m_PartsListCollection.RemoveAt(i);
                }
                return;
            }
        }
    }

    public void RemoveExtensionFromCurrentConfiguration(ConfigurationPart oPart)
    {
        Configuration oConfiguration = GetConfiguration(GetCurrentConfigIndex());
        oConfiguration.RemoveExtension(oPart);
        SetChanged(true);
    }

    /// <summary>
    /// Asks only the first configuration that contains the part; returns false when no
    /// configuration holds it.
    /// </summary>
    public bool IsUnknownPartController(ConfigurationPart oPart)
    {
        for (int i = 0; i < m_aConfigurations.Count; i++)
        {
            if (m_aConfigurations[i].Contains(oPart))
            {
                return m_aConfigurations[i].IsUnknownPartController(oPart);
            }
        }
        return false;
    }
    /// <summary>
    /// The parts list is rebuilt from scratch after the configurations refresh, so the quantities
    /// come from the updated parts.
    /// </summary>
    public void UpdateDBParts()
    {
        // update each configuration
        for (int i = 0; i < m_aConfigurations.Count; i++)
        {
            m_aConfigurations[i].UpdateDBParts();
        }
        // rebuild the parts list:
        RebuildPartsList();
        // on the first update run the annotations need to be updated too:
        MainWindow.GetInstance().SetAnnotationUpdateFlag(true);
    }

    /// <summary>
    /// Clears the shared collection and lets each configuration add its parts again, which rebuilds
    /// the quantities through AddToPartsList.
    /// </summary>
    public void RebuildPartsList()
    {
        m_PartsListCollection.Clear();
        for (int i = 0; i < m_aConfigurations.Count; i++)
        {
            m_aConfigurations[i].AddToPartsList();
        }
    }

    public void SetTexts()
    {
        for (int i = 0; i < m_aConfigurations.Count; i++)
        {
            m_aConfigurations[i].SetTexts();
        }
    }
}
