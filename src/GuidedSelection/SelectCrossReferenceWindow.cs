/*
 * Builds a dialog that compares one source part with up to four substitute part combinations from
 * the database, and lets the user insert one of those combinations into the project. OpenDialog
 * stores the source identifier and kind in static fields and then runs Init. Init adds a name
 * block per entry, and a use button per real substitute, through AddPartEntry. It gathers row keys
 * with AddConnections and fills one list row per key with counts, supply voltage or length, each
 * colored against the source. The dialog is kept in a static field, so CloseDialog and the
 * handlers act on the latest one, and each use button finds its combination through its tab index.
 */
using System.Collections.Generic;
using UnityEngine;
using Noesis.Extended;

public class SelectCrossReferenceWindow {
    private Noesis.UIAssistantSelectionElement m_guidedElement;
    /// <summary>
    /// Set by OpenDialog before Init runs, because Init and AddPartEntry read them; SourceTypeStr
    /// is compared with "extension" and "controller".
    /// </summary>
    private static string SourcePartStr;
    private static string SourceTypeStr;
    /// <summary>
    /// Row keys in display order: connection names in first-seen order (source first, then
    /// substitutes), then the supply voltage key (controller sources only), then the length key.
    /// </summary>
    private List<string> AllConnectionsList;
    private List<string> AllPowersList;
    /// <summary>
    /// Valid combinations kept after filtering, at most four; position n belongs to the use button
    /// whose tab index is n.
    /// </summary>
    private List<List<string>> SubstitutionsList;
    /// <summary>
    /// Next tab index for a use button; it starts at zero per instance and advances only for real
    /// substitutes, so it follows SubstitutionsList positions.
    /// </summary>
    private int ButtonIndex;
    private string m_PartType;
    /// <summary>
    /// Free cartridge slots on the current controller; AddPartEntry resets it per entry and
    /// IsPartInsertable consumes one per accepted cartridge, so it is shared state across those
    /// calls.
    /// </summary>
    private static int m_FreeCartridgeSlots;
    private const int TEXTCONTAINERFIXEDWIDTH = 200;

    /// <summary>
    /// Only one dialog is tracked; opening another replaces this reference, and CloseDialog removes
    /// only the latest.
    /// </summary>
    private static Noesis.UICrossReference m_UICrossReference = null;

    public SelectCrossReferenceWindow() {
    }

    /// <summary>
    /// The static fields must be set before Init because Init reads them while building rows; the
    /// returned element has already been added to the main window.
    /// </summary>
    public static Noesis.UICrossReference OpenDialog(string PartStr, string TypeStr) {
        SelectCrossReferenceWindow sci = new SelectCrossReferenceWindow();
        SourcePartStr = PartStr;
        SourceTypeStr = TypeStr; // extension or controller
        return sci.Init();
    }

    /// <summary>
    /// Static so the handlers can close the dialog without holding the instance; it removes
    /// whichever element Init stored last.
    /// </summary>
    public static void CloseDialog() {
        MainWindow.RemoveUIElement(m_UICrossReference);
    }

    /// <summary>
    /// Builds the whole dialog in one pass. Order matters: AddPartEntry appends to the panels in
    /// call order and AddConnections appends row keys in call order, so the source goes first, then
    /// the empty placeholders, then the real substitutes.
    /// </summary>
    private Noesis.UICrossReference Init() {
        m_UICrossReference = new Noesis.UICrossReference();
        MainWindow.AddUIElement(m_UICrossReference);

        Noesis.StackPanel pnlBottom = m_UICrossReference.FindName<Noesis.StackPanel>("bottomPanel");
        // The bottom panel and its back button start collapsed; the next button below is Hidden,
        // which keeps its layout space, unlike Collapsed.
        pnlBottom.SetVisibility(Noesis.Visibility.Collapsed);

        Noesis.Button btnBack = pnlBottom.FindName<Noesis.Button>("btnBack");
        btnBack.SetVisibility(Noesis.Visibility.Collapsed);
        btnBack.SetContent(MainWindow.GetString("GlobalnBackBtn"));
        btnBack.Click += OnButtonBack;

        Noesis.Button btnOK = m_UICrossReference.FindName<Noesis.Button>("btnOK");
        btnOK.Click += OnButtonNext;
        btnOK.SetContent(MainWindow.GetString("GlobalnNxtBtn"));
        btnOK.SetVisibility(Noesis.Visibility.Hidden);

        Noesis.Button btnClose = m_UICrossReference.FindName<Noesis.Button>("btnClose");
        // The built-in close button event is unregistered and OnCloseButton is attached instead,
        // which routes closing through CloseDialog.
        m_UICrossReference.UnregisterCloseButtonEvent();
        btnClose.Click += OnCloseButton;

        Noesis.TextBlock lblTitle = m_UICrossReference.FindName<Noesis.TextBlock>("WindowTitle");
        lblTitle.SetText(MainWindow.GetString("SelectCrossReferenceWindowTitleTxt"));

        Noesis.TextBlock lblDescriptionLine1 = m_UICrossReference.FindName<Noesis.TextBlock>("DescriptionLine1");
        lblDescriptionLine1.SetText(MainWindow.GetString("SelectCrossReferenceDescriptionLine1Txt"));

        Noesis.TextBlock lblDescriptionLine2 = m_UICrossReference.FindName<Noesis.TextBlock>("DescriptionLine2");
        lblDescriptionLine2.SetText(MainWindow.GetString("SelectCrossReferenceDescriptionLine2Txt"));

        // Created fresh per Init; AddConnections appends to AllConnectionsList, so the list must
        // exist before the first call.
        AllConnectionsList = new List<string>();
        AllPowersList = new List<string>();

        List<string> SourceList = new List<string>();

        SourceList.Add(SourcePartStr);
        // The source is wrapped in a one-element list so the same list helpers serve the source
        // and the combinations; with IsSubstitute false it gets a wider name block and no use
        // button.
        AddPartEntry(SourceList, false);

        bool AllComponentsHaveSameConnections = false;
        bool InsertableSupplyvoltageExists = false;
        bool InsertableLengthExists = false;

        // Running this first puts the source's connection names at the head of the row order.
        bool SourceHasConnections = AddConnections(SourceList);

        if (GetSupplyVoltage(SourceList) != string.Empty) {
            InsertableSupplyvoltageExists = true;
        }
        if (GetLength(SourceList) > 0) {
            InsertableLengthExists = true;
        }

        // True when the source has a supply voltage, a length above zero or at least one
        // connection entry. When false, the source cell of every row stays empty and every
        // substitute cell keeps the default black.
        AllComponentsHaveSameConnections = InsertableSupplyvoltageExists || InsertableLengthExists || SourceHasConnections;

        List<List<string>> InsertTables =
            MainWindow.GetDB().GetSubstitutionsForCrossref(SourcePartStr);

        SubstitutionsList = new List<List<string>>();

        // A combination is kept only if every identifier in it resolves to a database part; one
        // unknown identifier drops the whole combination.
        foreach (List<string> SubstitutionLoop in InsertTables) {
            bool bAllElementsValid = true;
            for (int i = 0; i < SubstitutionLoop.Count; i++) {
                Debug.Log(i + SubstitutionLoop[i]);
                DBPart Temp = MainWindow.GetDB().GetPartByIdentifier(SubstitutionLoop[i]);
                if (Temp == null) {
                    bAllElementsValid = false;
                }
            }

            if (bAllElementsValid) {
                SubstitutionsList.Add(SubstitutionLoop);
            }
            else {
                Debug.Log("Substitution contains invalid element: " + SubstitutionLoop);
            }
        }

        // Keeps the first four valid combinations. With fewer, 4 - count empty placeholder blocks
        // are added before the real ones so the substitutes sit at the right; for example, 2 valid
        // combinations give 2 placeholders, and the two entries then land in columns 3 and 4
        // below.
        int amountSubstitutes = SubstitutionsList.Count;
        if (amountSubstitutes > 4) {
            amountSubstitutes = 4;
            SubstitutionsList.RemoveRange(4, SubstitutionsList.Count - 4);
        } else if (amountSubstitutes < 4) {
            for (int i = 0; i < 4 - amountSubstitutes; i++) {
                AddPartEntry(null, true);
            }
        }

        // AddConnections here appends connection names the source lacks, so a substitute's extra
        // connection types still get their own rows.
        foreach (List<string> SubstitutionLoop in SubstitutionsList) {
            AddPartEntry(SubstitutionLoop, true);
            AddConnections(SubstitutionLoop); // for all substitutes that exist, determine connection counts
        }

        // GetType().ToString() yields the namespace-qualified type name, so the string comparisons
        // in this class match only types declared outside any namespace; an unknown source gives
        // "unknown".
        DBPart MyPart = MainWindow.GetDB().GetPartByIdentifier(SourcePartStr);
        if (MyPart != null) {
            m_PartType = MyPart.GetType().ToString();
        }
        else {
            m_PartType = "unknown";
        }

        // The supply voltage row exists only for a controller source; the length row is added for
        // every source and is always the last row.
        if (m_PartType == "DBPartController") {
            AllConnectionsList.Add("CrossRefTableSupplyVoltage");
        }
        AllConnectionsList.Add("CrossRefTableLength");

        Noesis.ListView list = m_UICrossReference.FindName<Noesis.ListView>("CrossRefList");

        // The collection is bound to the list before rows are added; each CrossRefElement added
        // below becomes one row.
        Noesis.Collection SummaryCollection = new Noesis.Collection();
        m_UICrossReference.SetListCollection("CrossRefList", SummaryCollection);

        string Col1Color;
        string Col2Color;
        string Col3Color;
        string Col4Color;
        // Black is the default for every cell and stays when values are equal or no comparison
        // runs; the row rules below switch a cell to green or red.
        string colorMatching = "green";
        string colorNotMatching = "black";
        string colorIncomparable = "red";

        // for all possible cross reference table entries, display descriptions and count values
        foreach (string ConnectionStrIt in AllConnectionsList) {
            string SourceVal = string.Empty;
            string Col1Val = string.Empty;
            string Col2Val = string.Empty;
            string Col3Val = string.Empty;
            string Col4Val = string.Empty;

            int SourceIntVal = 0;
            int Col1IntVal = 0;
            int Col2IntVal = 0;
            int Col3IntVal = 0;
            int Col4IntVal = 0;

            string SourcePowerVal = string.Empty;
            string Col1PowerVal = string.Empty;
            string Col2PowerVal = string.Empty;
            string Col3PowerVal = string.Empty;
            string Col4PowerVal = string.Empty;

            float SourceFloatVal = 0;
            float Col1FloatVal = 0;
            float Col2FloatVal = 0;
            float Col3FloatVal = 0;
            float Col4FloatVal = 0;

            Col1Color = colorNotMatching;
            Col2Color = colorNotMatching;
            Col3Color = colorNotMatching;
            Col4Color = colorNotMatching;

            Debug.Log(ConnectionStrIt);

            CrossRefElement crenew = new CrossRefElement();

            // Values are gathered per combination in list order into the Col1 to Col4 locals;
            // unused slots keep 0 or empty and are never written to the row.
            if (SubstitutionsList.Count == 1) {
                Col1IntVal = GetConnectionCount(SubstitutionsList[0], ConnectionStrIt);
                Col1PowerVal = GetSupplyVoltage(SubstitutionsList[0]);
                Col1FloatVal = GetLength(SubstitutionsList[0]);
            }
            if (SubstitutionsList.Count == 2) {
                Col1IntVal = GetConnectionCount(SubstitutionsList[0], ConnectionStrIt);
                Col2IntVal = GetConnectionCount(SubstitutionsList[1], ConnectionStrIt);
                Col1PowerVal = GetSupplyVoltage(SubstitutionsList[0]);
                Col2PowerVal = GetSupplyVoltage(SubstitutionsList[1]);
                Col1FloatVal = GetLength(SubstitutionsList[0]);
                Col2FloatVal = GetLength(SubstitutionsList[1]);
            }
            if (SubstitutionsList.Count == 3) {
                Col1IntVal = GetConnectionCount(SubstitutionsList[0], ConnectionStrIt);
                Col2IntVal = GetConnectionCount(SubstitutionsList[1], ConnectionStrIt);
                Col3IntVal = GetConnectionCount(SubstitutionsList[2], ConnectionStrIt);
                Col1PowerVal = GetSupplyVoltage(SubstitutionsList[0]);
                Col2PowerVal = GetSupplyVoltage(SubstitutionsList[1]);
                Col3PowerVal = GetSupplyVoltage(SubstitutionsList[2]);
                Col1FloatVal = GetLength(SubstitutionsList[0]);
                Col2FloatVal = GetLength(SubstitutionsList[1]);
                Col3FloatVal = GetLength(SubstitutionsList[2]);
            }
            if (SubstitutionsList.Count == 4) {
                Col1IntVal = GetConnectionCount(SubstitutionsList[0], ConnectionStrIt);
                Col2IntVal = GetConnectionCount(SubstitutionsList[1], ConnectionStrIt);
                Col3IntVal = GetConnectionCount(SubstitutionsList[2], ConnectionStrIt);
                Col4IntVal = GetConnectionCount(SubstitutionsList[3], ConnectionStrIt);
                Col1PowerVal = GetSupplyVoltage(SubstitutionsList[0]);
                Col2PowerVal = GetSupplyVoltage(SubstitutionsList[1]);
                Col3PowerVal = GetSupplyVoltage(SubstitutionsList[2]);
                Col4PowerVal = GetSupplyVoltage(SubstitutionsList[3]);
                Col1FloatVal = GetLength(SubstitutionsList[0]);
                Col2FloatVal = GetLength(SubstitutionsList[1]);
                Col3FloatVal = GetLength(SubstitutionsList[2]);
                Col4FloatVal = GetLength(SubstitutionsList[3]);
            }

            // The source value shows only when the flag is set, and a substitute cell shows only
            // when its combination has a controller with a voltage. Under the flag, any
            // combination whose voltage string differs from the source, including an empty one, is
            // colored red.
            if (ConnectionStrIt == "CrossRefTableSupplyVoltage") {
                crenew.AttributeColumn = MainWindow.GetString(ConnectionStrIt);
                SourcePowerVal = GetSupplyVoltage(SourceList);

                if (AllComponentsHaveSameConnections) {
                    SourceVal = SourcePowerVal;
                }

                if (Col1PowerVal != string.Empty) {
                    Col1Val = Col1PowerVal;
                }
                if (Col2PowerVal != string.Empty) {
                    Col2Val = Col2PowerVal;
                }
                if (Col3PowerVal != string.Empty) {
                    Col3Val = Col3PowerVal;
                }
                if (Col4PowerVal != string.Empty) {
                    Col4Val = Col4PowerVal;
                }

                if (AllComponentsHaveSameConnections) {
                    if (SourcePowerVal != Col1PowerVal) {
                        Col1Color = colorIncomparable;
                    }
                    if (SourcePowerVal != Col2PowerVal) {
                        Col2Color = colorIncomparable;
                    }
                    if (SourcePowerVal != Col3PowerVal) {
                        Col3Color = colorIncomparable;
                    }
                    if (SourcePowerVal != Col4PowerVal) {
                        Col4Color = colorIncomparable;
                    }
                }
            }
            else if (ConnectionStrIt == "CrossRefTableLength") {
                // The unit string is inserted into the header text, and every value goes through
                // GetMetricalWidthValue before display.
                crenew.AttributeColumn = string.Format(MainWindow.GetString(ConnectionStrIt), MainWindow.GetLengthUnitString());
                SourceFloatVal = GetLength(SourceList);
                if (!AllComponentsHaveSameConnections) {
                    SourceVal = string.Empty;
                }
                else {
                    SourceVal = MainWindow.GetMetricalWidthValue(SourceFloatVal).ToString();
                }
                Col1Val = MainWindow.GetMetricalWidthValue(Col1FloatVal).ToString();
                Col2Val = MainWindow.GetMetricalWidthValue(Col2FloatVal).ToString();
                Col3Val = MainWindow.GetMetricalWidthValue(Col3FloatVal).ToString();
                Col4Val = MainWindow.GetMetricalWidthValue(Col4FloatVal).ToString();

                // A substitute narrower than the source is green and a wider one is red: a source
                // of 90 against 60 gives green, against 120 gives red, and equal stays black.
                if (AllComponentsHaveSameConnections) {
                    if (SourceFloatVal < Col1FloatVal) {
                        Col1Color = colorIncomparable;
                    }
                    else if (SourceFloatVal > Col1FloatVal) {
                        Col1Color = colorMatching;
                    }
                    if (SourceFloatVal < Col2FloatVal) {
                        Col2Color = colorIncomparable;
                    }
                    else if (SourceFloatVal > Col2FloatVal) {
                        Col2Color = colorMatching;
                    }
                    if (SourceFloatVal < Col3FloatVal) {
                        Col3Color = colorIncomparable;
                    }
                    else if (SourceFloatVal > Col3FloatVal) {
                        Col3Color = colorMatching;
                    }
                    if (SourceFloatVal < Col4FloatVal) {
                        Col4Color = colorIncomparable;
                    }
                    else if (SourceFloatVal > Col4FloatVal) {
                        Col4Color = colorMatching;
                    }
                }

            }
            else {
                // Any other key is a connection name, shown as it is, with counts summed over all
                // parts of each list.
                crenew.AttributeColumn = ConnectionStrIt;
                SourceIntVal = GetConnectionCount(SourceList, ConnectionStrIt);
                Debug.Log("!!! Sourcecount: " + SourceIntVal);
                Col1Val = Col1IntVal.ToString();
                Col2Val = Col2IntVal.ToString();
                Col3Val = Col3IntVal.ToString();
                Col4Val = Col4IntVal.ToString();

                // A substitute with more connections of this type than the source is green and one
                // with fewer is red: a source count of 8 against 12 gives green, against 4 gives
                // red.
                if (AllComponentsHaveSameConnections) {
                    if (SourceIntVal < Col1IntVal) {
                        Col1Color = colorMatching;
                    }
                    else if (SourceIntVal > Col1IntVal) {
                        Col1Color = colorIncomparable;
                    }

                    if (SourceIntVal < Col2IntVal) {
                        Col2Color = colorMatching;
                    }
                    else if (SourceIntVal > Col2IntVal) {
                        Col2Color = colorIncomparable;
                    }

                    if (SourceIntVal < Col3IntVal) {
                        Col3Color = colorMatching;
                    }
                    else if (SourceIntVal > Col3IntVal) {
                        Col3Color = colorIncomparable;
                    }

                    if (SourceIntVal < Col4IntVal) {
                        Col4Color = colorMatching;
                    }
                    else if (SourceIntVal > Col4IntVal) {
                        Col4Color = colorIncomparable;
                    }
                    // The source count text is set only under the flag, so without it the source
                    // cell stays empty.
                    SourceVal = SourceIntVal.ToString();
                }
            }

            crenew.SourcePartColumn = SourceVal;
            // Substitutes fill the columns from the right: one combination goes in column 4, two
            // go in columns 3 and 4, and so on. This matches the placeholder blocks added before
            // them in the name panel.
            if (SubstitutionsList.Count == 1) {
                crenew.SubstituteColumn4 = Col1Val;
                crenew.SubstituteColumn4Color = Col1Color;
            }
            if (SubstitutionsList.Count == 2) {
                crenew.SubstituteColumn3 = Col1Val;
                crenew.SubstituteColumn4 = Col2Val;
                crenew.SubstituteColumn3Color = Col1Color;
                crenew.SubstituteColumn4Color = Col2Color;
            }
            if (SubstitutionsList.Count == 3) {
                crenew.SubstituteColumn2 = Col1Val;
                crenew.SubstituteColumn3 = Col2Val;
                crenew.SubstituteColumn4 = Col3Val;
                crenew.SubstituteColumn2Color = Col1Color;
                crenew.SubstituteColumn3Color = Col2Color;
                crenew.SubstituteColumn4Color = Col3Color;
            }
            if (SubstitutionsList.Count == 4) {
                crenew.SubstituteColumn1 = Col1Val;
                crenew.SubstituteColumn2 = Col2Val;
                crenew.SubstituteColumn3 = Col3Val;
                crenew.SubstituteColumn4 = Col4Val;
                crenew.SubstituteColumn1Color = Col1Color;
                crenew.SubstituteColumn2Color = Col2Color;
                crenew.SubstituteColumn3Color = Col3Color;
                crenew.SubstituteColumn4Color = Col4Color;
            }

            SummaryCollection.Add(crenew);
        }

        return m_UICrossReference;
    }

    /// <summary>
    /// Keeps the identifiers whose database part has the runtime type name Type, in input order;
    /// unknown identifiers are dropped.
    /// </summary>
    private List<string> GetListOfType(List<string> PartStrList, string Type) {
        List<string> ReturnList = new List<string>();
        foreach (string PartStrLoop in PartStrList) {
            DBPart Part = MainWindow.GetDB().GetPartByIdentifier(PartStrLoop);
            if ((Part != null) && (Part.GetType().ToString() == Type)) {
                ReturnList.Add(PartStrLoop);
            }
        }
        return ReturnList;
    }

    /// <summary>
    /// Returns the voltage of the first controller in the list. It returns empty when the list has
    /// no controller or when that controller's Supplyvoltage field is empty, and later controllers
    /// are not looked at.
    /// </summary>
    private string GetSupplyVoltage(List<string> PartStrList) {
        string SupplyVoltage = string.Empty;

        foreach (string PartStrLoop in PartStrList) {
            DBPart Part = MainWindow.GetDB().GetPartByIdentifier(PartStrLoop);
            if ((Part != null) && (Part.GetType().ToString() == "DBPartController")) {
                DBPartController Controller = (DBPartController)Part;
                SupplyVoltage = Controller.GetSupplyvoltage();
                if (Controller.Supplyvoltage == string.Empty) {
                    SupplyVoltage = string.Empty;
                }
                break;
            }
        }
        Debug.Log("supplyvoltage:" + SupplyVoltage);
        return SupplyVoltage;
    }

    /// <summary>
    /// Sums Size.Width over the controllers and extensions; other part types and unknown
    /// identifiers add nothing. For example, a controller of width 100 plus an extension of width
    /// 20 gives 120.
    /// </summary>
    private float GetLength(List<string> PartStrList) {
        float WidthSum = 0;

        foreach (string PartStrLoop in PartStrList) {
            DBPart Part = MainWindow.GetDB().GetPartByIdentifier(PartStrLoop);
            if (Part != null) {
                if (Part.GetType().ToString() == "DBPartController") {
                    DBPartController Controller = (DBPartController)Part;
                    WidthSum = WidthSum + Controller.Size.Width;
                }
                else if (Part.GetType().ToString() == "DBPartExtension") {
                    DBPartExtension Extension = (DBPartExtension)Part;
                    WidthSum = WidthSum + Extension.Size.Width;
                }
                else if (Part.GetType().ToString() == "DBPartCartridge") {
                    // A cartridge's width counts only when it is the sole element of the list, so
                    // a cartridge inside a larger combination adds nothing.
                    if (PartStrList.Count == 1) {
                        DBPartCartridge Cartridge = (DBPartCartridge)Part;
                        WidthSum = WidthSum + Cartridge.Size.Width;
                    }
                }
            }
        }
        return WidthSum;
    }

    /// <summary>
    /// For every part in the list, adds the count of its first connection entry whose name equals
    /// ConnectionStr; other part types and unknown identifiers add 0. A controller with 8 such
    /// connections plus an extension with 4 gives 12.
    /// </summary>
    private int GetConnectionCount(List<string> PartStrList, string ConnectionStr) {
        int Count = 0;

        Debug.Log("PartStrList.Count = " + PartStrList.Count);

        foreach (string PartStrLoop in PartStrList) {
            DBPart Part = MainWindow.GetDB().GetPartByIdentifier(PartStrLoop);
            if (Part != null) {
                if (Part.GetType().ToString() == "DBPartController") {
                    DBPartController Controller = (DBPartController)Part;
                    for (int i = 0; i < Controller.Connections.Count; i++) {
                        if (Part.GetConnectionName(Controller.Connections[i].Type) == ConnectionStr) {
                            Count += Controller.Connections[i].Count;
                            Debug.Log("Controller " + Controller.Identifier + " #" + i + " + " + ConnectionStr + ": " + Controller.Connections[i].Count);
                            // Only the first matching entry per part is counted; later entries
                            // with the same name are skipped.
                            break;
                        }
                    }
                }
                else if (Part.GetType().ToString() == "DBPartExtension") {
                    DBPartExtension Extension = (DBPartExtension)Part;
                    for (int i = 0; i < Extension.Connections.Count; i++) {
                        if (Part.GetConnectionName(Extension.Connections[i].Type) == ConnectionStr) {
                            Count += Extension.Connections[i].Count;
                            Debug.Log("Extension " + Extension.Identifier + " #" + i + " + " + ConnectionStr + ": " + Extension.Connections[i].Count);
                            break;
                        }
                    }
                }
                else if (Part.GetType().ToString() == "DBPartCartridge") {
                    DBPartCartridge Cartridge = (DBPartCartridge)Part;
                    for (int i = 0; i < Cartridge.Connections.Count; i++) {
                        if (Part.GetConnectionName(Cartridge.Connections[i].Type) == ConnectionStr) {
                            Count += Cartridge.Connections[i].Count;
                            Debug.Log("Extension " + Cartridge.Identifier + " #" + i + " + " + ConnectionStr + ": " + Cartridge.Connections[i].Count);
                            break;
                        }
                    }
                }
                else {
                    Debug.Log("unknown part type: " + Part.GetType().ToString());
                }
            }
            else {
                Debug.Log("unknown part: " + PartStrLoop);
            }
        }

        return Count;
    }

    /// <summary>
    /// Appends each distinct connection name of the listed parts to AllConnectionsList, keeping
    /// first-seen order. It returns whether any controller, extension or cartridge had at least one
    /// connection entry; unknown parts and other types are logged and skipped.
    /// </summary>
    private bool AddConnections(List<string> PartStrList) {
        bool ContainsSomeConnection = false;
        foreach (string PartStrLoop in PartStrList) {
            DBPart Part = MainWindow.GetDB().GetPartByIdentifier(PartStrLoop);
            if (Part != null) {
                if (Part.GetType().ToString() == "DBPartController") {
                    DBPartController Controller = (DBPartController)Part;
                    if (Controller.Connections.Count > 0) {
                        ContainsSomeConnection = true;
                    }
                    for (int i = 0; i < Controller.Connections.Count; i++) {
                        string ConnectionStr = Part.GetConnectionName(Controller.Connections[i].Type);
                        if (!AllConnectionsList.Contains(ConnectionStr)) {
                            AllConnectionsList.Add(ConnectionStr);
                        }
                    }
                }
                else if (Part.GetType().ToString() == "DBPartExtension") {
                    DBPartExtension Extension = (DBPartExtension)Part;
                    if (Extension.Connections.Count > 0) {
                        ContainsSomeConnection = true;
                    }
                    for (int i = 0; i < Extension.Connections.Count; i++) {
                        string ConnectionStr = Part.GetConnectionName(Extension.Connections[i].Type);
                        if (!AllConnectionsList.Contains(ConnectionStr)) {
                            AllConnectionsList.Add(ConnectionStr);
                        }
                    }
                }
                else if (Part.GetType().ToString() == "DBPartCartridge") {
                    DBPartCartridge Cartridge = (DBPartCartridge)Part;
                    if (Cartridge.Connections.Count > 0) {
                        ContainsSomeConnection = true;
                    }
                    for (int i = 0; i < Cartridge.Connections.Count; i++) {
                        string ConnectionStr = Part.GetConnectionName(Cartridge.Connections[i].Type);
                        if (!AllConnectionsList.Contains(ConnectionStr)) {
                            AllConnectionsList.Add(ConnectionStr);
                        }
                    }
                }
                else {
                    Debug.Log("unknown part type: " + Part.GetType().ToString());
                }
            }
            else {
                Debug.Log("unknown part: " + PartStrLoop);
            }
        }
        return ContainsSomeConnection;
    }
    

    /// <summary>
    /// Adds one name block to PartPanel and, for real substitutes, a use button to ButtonPanel. A
    /// null list adds only an empty block of the fixed width so the columns line up. The block
    /// lists up to three identifiers joined by the localized separator, and the button is disabled
    /// if any listed part fails IsPartInsertable.
    /// </summary>
    private void AddPartEntry(List<string> EntryList, bool IsSubstitute) {
        int maxParts = 3;
        int textBlockWidthFixed = TEXTCONTAINERFIXEDWIDTH;
        int buttonMargin = 24;
        bool AddUseThisButton = true;

        Noesis.StackPanel PartPanel = m_UICrossReference.FindName<Noesis.StackPanel>("PartPanel");
        Noesis.StackPanel ButtonPanel = m_UICrossReference.FindName<Noesis.StackPanel>("ButtonPanel");
        Noesis.TextBlock SubstituteTextBlock;
        ConfigurationPart oController = null;
        if (EntryList == null) // added empty substitute
        {
            SubstituteTextBlock = new Noesis.TextBlock();

            SubstituteTextBlock.SetWidth(textBlockWidthFixed);
            SubstituteTextBlock.SetTextAlignment(Noesis.TextAlignment.Justify);
            SubstituteTextBlock.SetFontSize(26.0f);
            PartPanel.GetChildren().Add(SubstituteTextBlock);
            return;
        }
        else {
            // For an extension source, free cartridge slots are recomputed from the current
            // configuration's controller on every call, so each combination starts from the same
            // count. Otherwise oController stays null and IsPartInsertable accepts every part.
            if (SourceTypeStr == "extension") {
                Project Project = MainWindow.GetInstance().GetProject();
                int ConfigIndex = Project.GetCurrentConfigIndex();
                Configuration CurrentConfig = Project.GetConfiguration(ConfigIndex);
                oController = CurrentConfig.GetController();
                DBPartController DBController = (DBPartController)oController.GetPart();
                // When the converted slot count is zero or less, the free count stays 0 and no
                // cartridge can be accepted.
                int DBControllerCartridges = System.Convert.ToInt32(DBController.Cartridgeslots);
                m_FreeCartridgeSlots = 0;
                if (DBControllerCartridges > 0) {
                    int ExistingCartridges = oController.GetCartridges().Count;
                    m_FreeCartridgeSlots = DBControllerCartridges - ExistingCartridges;
                }
            }

            string StaticStr = string.Empty;

            for (int i = 0; i < EntryList.Count; i++) {
                Debug.Log(i + EntryList[i]);
                DBPart Part = MainWindow.GetDB().GetPartByIdentifier(EntryList[i]);

                // The separator line is added before every element after the first, even when that
                // element is missing from the database or is the one replaced by "...".
                if (i != 0) {
                    StaticStr = StaticStr + "\n";
                    StaticStr = StaticStr + MainWindow.GetString("format.crossref.separator");
                    StaticStr = StaticStr + " ";
                }

                if (Part == null) {
                    Debug.Log("part does not exist: " + EntryList[i]);
                }
                else {
                    // On the fourth existing part the text gets "..." and the loop stops, so at
                    // most three identifiers are shown and checked. Parts A, B, C, D give A, then
                    // B and C each on a new line after a separator, then a separator and "...".
                    if (i == maxParts) {
                        StaticStr = StaticStr + "...";
                        break;
                    }
                    else {
                        StaticStr = StaticStr + Part.Identifier;
                        // Each cartridge accepted here uses one free slot, so with one free slot a
                        // combination holding two compatible cartridges gets its button disabled.
                        if (!IsPartInsertable(Part, oController)) {
                            AddUseThisButton = false; // this combination contains a not insertable element --> don't offer use this button
                        }
                    }
                }
            }

            SubstituteTextBlock = new Noesis.TextBlock(StaticStr);

            SubstituteTextBlock.SetWidth(textBlockWidthFixed);
            SubstituteTextBlock.SetTextAlignment(Noesis.TextAlignment.Justify);
            SubstituteTextBlock.SetTextWrapping(Noesis.TextWrapping.NoWrap);
            SubstituteTextBlock.SetFontSize(26.0f);

            PartPanel.GetChildren().Add(SubstituteTextBlock);
        }

        if (IsSubstitute) {
            // The button is 24 narrower than the name block and offset by a 24 left margin, so it
            // ends at the same 200 width as the block above.
            Noesis.Button PartButton = MainWindow.CreateButton("1", string.Empty, OnButtonUseThis, null);

            PartButton.SetWidth(textBlockWidthFixed - buttonMargin);

            Noesis.TextBlock btntxt = new Noesis.TextBlock(MainWindow.GetString("CrossRefTableUseThisBtn"));
            btntxt.SetTextWrapping(Noesis.TextWrapping.Wrap);
            btntxt.SetFontSize(26.0f);

            PartButton.SetContent(btntxt);

            PartButton.SetMargin(new Noesis.Thickness(buttonMargin, 20.0f, 0.0f, 0.0f));

            // OnButtonUseThis reads this tab index as the SubstitutionsList position. Placeholders
            // return early and the source takes the other branch, so only real combinations use
            // indexes, in the same order as SubstitutionsList.
            PartButton.SetTabIndex(ButtonIndex++);
            ButtonPanel.GetChildren().Add(PartButton);

            if (AddUseThisButton == false) {
                PartButton.SetIsEnabled(false);
            }
        }
        else {
            // The source block is widened to 255 instead of getting a button.
            SubstituteTextBlock.SetWidth(textBlockWidthFixed + 55);
        }
    }


    /// <summary>
    /// Decides whether a part can join the configuration of oController. Extensions and accessories
    /// must appear in the database's compatible list for the controller's identifier, controllers
    /// always pass and other types fail; with no controller every part passes.
    /// </summary>
    public static bool IsPartInsertable(DBPart PartToInsert, ConfigurationPart oController) {
        if (oController == null) {
            // this is the selection dialog start. no controller defined yet. combination contains at least one existing controller.
            return true;
        }

        bool bIsInsertable = false;
        string oControllerFamily = oController.GetFamily();
        string oControllerIdentifier = oController.GetIdentifier();

        switch (PartToInsert.GetType().ToString()) {
            case "DBPartExtension":
                List<DBPart> CompatibleExtensions = MainWindow.GetDB().GetAllCompatibleObjectsOfType(oControllerIdentifier, "extension");
                bIsInsertable = CompatibleExtensions.Contains(PartToInsert);
                break;
            case "DBPartCartridge":
                List<DBPart> CompatibleCartridges = MainWindow.GetDB().GetAllCompatibleObjectsOfType(oControllerIdentifier, "cartridge");
                // A compatible cartridge is accepted only while a free slot remains, and each
                // acceptance decrements the shared static count, so the result depends on earlier
                // calls.
                if (m_FreeCartridgeSlots > 0 && CompatibleCartridges.Contains(PartToInsert)) {
                    m_FreeCartridgeSlots--;
                    bIsInsertable = true;
                } else {
                    bIsInsertable = false;
                }
                break;
            case "DBPartAccessory":
                List<DBPart> CompatibleAccessories = MainWindow.GetDB().GetAllCompatibleObjectsOfType(oControllerIdentifier, "accessory");
                bIsInsertable = CompatibleAccessories.Contains(PartToInsert);
                break;
            case "DBPartController":
                bIsInsertable = true;
                break;
            default:
                break;
        }
        return bIsInsertable;
    }

    /// <summary>
    /// The sender's tab index selects the combination in SubstitutionsList, matching how
    /// AddPartEntry numbered the buttons.
    /// </summary>
    private void OnButtonUseThis(Noesis.BaseComponent b, Noesis.RoutedEventArgs a) {
        Noesis.Button btn = b.As<Noesis.Button>();
        int id = btn.GetTabIndex();

        Debug.Log(btn.GetTabIndex());
        List<string> MyList = SubstitutionsList[id];

        List<string> ControllerList = GetListOfType(MyList, "DBPartController");
        List<string> CartridgesList = GetListOfType(MyList, "DBPartCartridge");
        List<string> ExtensionsList = GetListOfType(MyList, "DBPartExtension");
        List<string> TerminalsList = new List<string>();

        // The combination is split by part type, and terminals are passed as an empty list; parts
        // of other types are not passed at all.
        ConfigurationBuilder.InsertConfig(ControllerList, CartridgesList, ExtensionsList, TerminalsList, true);

        CloseDialog();
    }

    private void OnButtonNext(Noesis.BaseComponent b, Noesis.RoutedEventArgs a) {

    }

    /// <summary>
    /// Reopens the guided window for the same source kind; any value other than "controller"
    /// returns to the extension view.
    /// </summary>
    private void OnButtonBack(Noesis.BaseComponent b, Noesis.RoutedEventArgs a) {
        CloseDialog();
        if (SourceTypeStr == "controller") {
            SelectCrossRefGuidedWindow.OpenDialog("controller", false);
        }
        else {
            SelectCrossRefGuidedWindow.OpenDialog("extension", false);
        }
    }


    private void OnCloseButton(Noesis.BaseComponent b, Noesis.RoutedEventArgs a) {
        CloseDialog();
    }

}
