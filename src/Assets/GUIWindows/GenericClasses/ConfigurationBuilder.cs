/*
 * Filters a database list of controllers down to those that meet a set of requested features and
 * I/O counts, attaches cartridges and extension modules to each survivor, and can then insert one
 * survivor into the current project. Init builds one SControllerData per controller part by
 * tallying its connections. CreateConfigurations then resets those entries and runs a fixed series
 * of filters over the settings dictionary, each clearing m_bValid on controllers that cannot meet
 * a requirement and appending cartridge, TM4 and TM3 identifiers to those that can. After it, at
 * most one controller each of the M221, M221 book and M241 families stays valid, and
 * IsConfigurationsAvailable and InsertConfiguration read that result. The static insertion methods
 * share three static fields, so a popup callback can finish a TM3 insertion that
 * AddExtensionsToConfig started.
 */
using System.Collections.Generic;
using System.Linq;
using System;

public class ConfigurationBuilder{


    #region enums

    /// <summary>
    /// oSettings holds these as ints, so the declared order fixes the values: none is 0, one 1,
    /// two_internal_switch 2, four_internal_switch 3. Reordering members would change what a given
    /// setting number selects, and the same holds for every enum below.
    /// </summary>
    public enum Enum_ethernet_network_ports
    {
        none,
        one,
        two_internal_switch,
        four_internal_switch
    }

    public enum Enum_serial_lines
    {
        none,
        one,
        two
    }

    /// <summary>
    /// Only the ethernet choice is tied to a single identifier; canopen accepts any controller with
    /// a CANopen connection.
    /// </summary>
    public enum Enum_fieldbus
    {
        none,
        canopen,
        ethernet
    }

    public enum Enum_profibus
    {
        no,
        yes
    }

    public enum Enum_high_speed_counters_fast_inputs
    {
        none,
        num2_100KHz,
        num8_200KHz
    }

    public enum Enum_pulse_train_outputs_fast_outputs
    {
        none,
        num2
    }

    /// <summary>
    /// any is 0 here and in the two enums below, and it skips the filter entirely.
    /// </summary>
    public enum Enum_controller_supply_voltage
    {
        any,
        vdc_24,
        vac_100_to_240
    }

    public enum Enum_programming_environment
    {
        any,
        somachine_basic,
        somachine
    }

    /// <summary>
    /// The preference filters M221 book controllers by connector and picks TM3 module variants, and
    /// each use falls back or splits differently.
    /// </summary>
    public enum Enum_preferred_connector_style
    {
        any,
        screw,
        spring,
        HE10
    }

    #endregion

    #region controller data

    /// <summary>
    /// Per-controller working record: the counts are fixed by Init from the part's connections,
    /// while m_bValid and the three identifier lists are rewritten by every CreateConfigurations
    /// run.
    /// </summary>
    public class SControllerData
    {
        /// <summary>
        /// Cleared by any filter the controller fails; within one run it is never set back to true,
        /// and only the reset at the start of the next run restores it.
        /// </summary>
        public bool m_bValid;
        public DBPartController m_oPart;
        public int m_nEthernetCount;
        public int m_nCANopenCount;
        /// <summary>
        /// One of "relay", "source transistor", "sink transistor" or "none", taken in Init from the
        /// identifier's last letter and compared against the type GetDominantOutputType picks.
        /// </summary>
        public string m_strDominantDigitalOutputType;
        public int m_nLogicInputs24Vdc;
        public int m_nLogicInputs120Vac;
        public int m_nLogicOutputsRelay;
        public int m_nLogicOutputsTransistorSink;
        public int m_nLogicOutputsTransistorSource;
        public int m_nAnalogVoltageInput;
        /// <summary>
        /// Sum of IncludeHighspeed over 24Vdc digital input connections only; 120Vac inputs add
        /// nothing.
        /// </summary>
        public int m_nFastInputs;
        /// <summary>
        /// Sum of IncludeHighspeed over sink and source transistor output connections; relay
        /// outputs add nothing.
        /// </summary>
        public int m_nFastOutputs;
        /// <summary>
        /// Identifiers in the order added; the same identifier appears once per module of that
        /// kind.
        /// </summary>
        public List<string> m_aTm4Extensions;
        /// <summary>
        /// Capped at 14 entries by AddTm3, which invalidates the controller instead of adding a
        /// fifteenth.
        /// </summary>
        public List<string> m_aTm3Extensions;
        /// <summary>
        /// Holds the serial cartridge from the serial-line step and analog cartridges; its count
        /// reduces the free slots in the cartridge step.
        /// </summary>
        public List<string> m_aCartridges;

        public SControllerData()
        {
        }
    }

    #endregion

    #region member variables


    /// <summary>
    /// Target configuration for InsertTm3Extensions, set by AddExtensionsToConfig; the popup
    /// callback relies on it still pointing at the configuration from the call that opened the
    /// dialog.
    /// </summary>
    private static Configuration m_oConfigToInsertInto = null;
    /// <summary>
    /// Kept so OnInsertTransmitterCallback, which receives only the button name, can find the list
    /// to insert.
    /// </summary>
    private static List<string> lTm3ExtensionsToInsert = null; 
    private static List<string> lTm4ExtensionsToInsert = null;

    private static Dictionary<string, int> m_oHE10Mapping = null;
    private static Dictionary<string, int> m_oPlugInMapping = null;
    private static Dictionary<string, int> m_oSpringPlugInMapping = null;
    private static Dictionary<string, int> m_oScrewPlugInMapping = null;
    private static Dictionary<string, int> m_oTmc2CartridgeMapping = null;
    private static Dictionary<string, int> m_oTmc4CartridgeMapping = null;

    /// <summary>
    /// Keyed by controller identifier. Init must run before CreateConfigurations, which must run
    /// before IsConfigurationsAvailable or InsertConfiguration give a meaningful answer.
    /// </summary>
    private Dictionary<string, SControllerData> m_Controllers = new Dictionary<string, SControllerData>();


    #endregion

    #region Constructor 

    public ConfigurationBuilder()
    {

    }

    #endregion

    /// <summary>
    /// Creates a fresh entry for each controller part in the database and tallies its connections
    /// by type string. The comparisons are exact and case-sensitive, so a connection type spelled
    /// any other way counts nowhere. A second call replaces every entry with a new one.
    /// </summary>
    public void Init()
    {


        List<DBPart> l = MainWindow.GetDB().GetAllPartsOfType("controller");


        for (int i = 0; i < l.Count; i++)
        {
            SControllerData oEntry = new SControllerData();
            oEntry.m_bValid = true;
            // The cast throws InvalidCastException if a part returned for the controller type is
            // not a DBPartController.
            oEntry.m_oPart = (DBPartController)l[i];

            // The lists start empty here and are cleared again at the start of each
            // CreateConfigurations run.
            oEntry.m_aTm3Extensions = new List<string>();
            oEntry.m_aTm4Extensions = new List<string>();
            oEntry.m_aCartridges = new List<string>();

            oEntry.m_nEthernetCount = 0;
            oEntry.m_nCANopenCount = 0;
            oEntry.m_nLogicInputs24Vdc = 0;
            oEntry.m_nLogicInputs120Vac = 0;
            oEntry.m_nLogicOutputsRelay = 0;
            oEntry.m_nLogicOutputsTransistorSink = 0;
            oEntry.m_nLogicOutputsTransistorSource = 0;
            oEntry.m_nAnalogVoltageInput = 0;
            oEntry.m_nFastInputs = 0;
            oEntry.m_nFastOutputs = 0;

            // Each connection adds its Count to the tally for its type, so entries of the same
            // type add up; two ethernet connections with Count 1 each give m_nEthernetCount 2.
            for (int con = 0; con < oEntry.m_oPart.Connections.Count; con++)
            {
                if (oEntry.m_oPart.Connections[con].Type == "ethernet")
                {
                    oEntry.m_nEthernetCount += oEntry.m_oPart.Connections[con].Count;
                }
                else if (oEntry.m_oPart.Connections[con].Type == "CANopen")
                {
                    oEntry.m_nCANopenCount += oEntry.m_oPart.Connections[con].Count;
                }
                else if (oEntry.m_oPart.Connections[con].Type == "digital input 24Vdc")
                {
                    oEntry.m_nLogicInputs24Vdc += oEntry.m_oPart.Connections[con].Count;
                    // Only 24Vdc input connections contribute fast inputs; the high-speed counter
                    // step needs at least 2 or 8 of them.
                    oEntry.m_nFastInputs += oEntry.m_oPart.Connections[con].IncludeHighspeed;
                }
                else if (oEntry.m_oPart.Connections[con].Type == "digital input 120Vac")
                {
                    oEntry.m_nLogicInputs120Vac += oEntry.m_oPart.Connections[con].Count;
                }
                else if (oEntry.m_oPart.Connections[con].Type == "relay output")
                {
                    oEntry.m_nLogicOutputsRelay += oEntry.m_oPart.Connections[con].Count;
                }
                else if (oEntry.m_oPart.Connections[con].Type == "sink transistor output")
                {
                    oEntry.m_nLogicOutputsTransistorSink += oEntry.m_oPart.Connections[con].Count;
                    oEntry.m_nFastOutputs += oEntry.m_oPart.Connections[con].IncludeHighspeed;
                }
                else if (oEntry.m_oPart.Connections[con].Type == "source transistor output")
                {
                    oEntry.m_nLogicOutputsTransistorSource += oEntry.m_oPart.Connections[con].Count;
                    oEntry.m_nFastOutputs += oEntry.m_oPart.Connections[con].IncludeHighspeed;
                }
                else if (oEntry.m_oPart.Connections[con].Type == "analog input 0-10V 12bit")
                {
                    oEntry.m_nAnalogVoltageInput += oEntry.m_oPart.Connections[con].Count;
                }
            }

            // extract dominant digital output
            string strIdentifier = l[i].Identifier;

            // Starts as "none" so that a last letter matching no case below leaves it that way.
            oEntry.m_strDominantDigitalOutputType = "none";
            // The identifier must be non-empty, and at least two characters long when it ends in G
            // or K, or the index is out of range and Init throws.
            char lastLetter = strIdentifier[strIdentifier.Length - 1];
            // A trailing G or K is skipped so the letter before it decides; an identifier ending
            // in "TK" yields 'T' and source transistor, one ending in "UG" yields 'U' and sink
            // transistor.
            if (lastLetter == 'G' || lastLetter == 'K')
            {
                // strip off last character
                lastLetter = strIdentifier[strIdentifier.Length - 2];
            }

            // A "none" type later fails the output-type check whenever the family's chosen type is
            // relay or source transistor, or sink transistor for M241.
            switch (lastLetter)
            {
                case 'T':
                    {
                        oEntry.m_strDominantDigitalOutputType = "source transistor";
                        break;
                    }
                case 'R':
                    {
                        oEntry.m_strDominantDigitalOutputType = "relay";
                        break;
                    }
                case 'U':
                    {
                        oEntry.m_strDominantDigitalOutputType = "sink transistor";
                        break;
                    }
            }

            // then insert to dictionary
            m_Controllers[l[i].Identifier] = oEntry;
        }

    }


    /// <summary>
    /// Runs the filters in a fixed order and returns true when at least one controller stays valid.
    /// Every oSettings key read below must be present or the indexer throws KeyNotFoundException.
    /// Enum values are plain casts, so a number outside an enum's range matches no case and that
    /// filter does nothing. Later steps depend on earlier ones: backward porting and output type
    /// look only at controllers still valid, and the cartridge step counts cartridges added in the
    /// serial step.
    /// </summary>
    public bool CreateConfigurations(Dictionary<string, int> oSettings)
    {
        #region // 1. Flag all controllers as alive! Also it is important to clear all extensions added from.
        // The reset is needed because entries keep flags and lists from the previous run; without
        // it, old invalidations and repeated modules would carry over.
        foreach (KeyValuePair<string, SControllerData> Pair in m_Controllers)
        {
            // flag it as false if something didn't match :)
            Pair.Value.m_bValid = true;
            Pair.Value.m_aTm4Extensions.Clear();
            Pair.Value.m_aTm3Extensions.Clear();
            Pair.Value.m_aCartridges.Clear();
        }
        #endregion
            // Scratch list for the analog cartridge step, reused for each controller and cleared
            // before each fill.
            List<string> lCartridgesToAdd = new List<string>();
        #region // 2. Check Ethernet network

        // none does nothing, one requires a built-in Ethernet port, and two or four ports rule out
        // both M221 families and add TM4ES4 where needed.
        Enum_ethernet_network_ports eEthernetNetworkPorts = (Enum_ethernet_network_ports)oSettings["ethernet_network_ports"];
        switch (eEthernetNetworkPorts)
        {
            case Enum_ethernet_network_ports.none:
                // No validation needed
                break;
            case Enum_ethernet_network_ports.one:
                // Any controller with zero Ethernet connections in Init's tally is dropped,
                // whatever its family.
                foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
                {
                    if (Pair.Value.m_nEthernetCount == 0)
                    {
                        Pair.Value.m_bValid = false;
                        
                    }

                 }
                break;
            case Enum_ethernet_network_ports.two_internal_switch:
            case Enum_ethernet_network_ports.four_internal_switch:
                foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
                {
                    // Both M221 families are ruled out for two or more ports.
                    if (Pair.Value.m_oPart.Family == "M221" || Pair.Value.m_oPart.Family == "M221 book")
                    {
                        Pair.Value.m_bValid = false;
                    }

                    // An M241 that already has Ethernet is dropped; one without gets the TM4ES4
                    // extension instead.
                    if (Pair.Value.m_oPart.Family == "M241")
                    {
                        if (Pair.Value.m_nEthernetCount > 0)
                        {
                            Pair.Value.m_bValid = false;
                        }
                        else
                        {
                            //Add plugIn
                            Pair.Value.m_aTm4Extensions.Add("TM4ES4");
                                
                        }
                    }

                    // Only with four ports does an M251 receive TM4ES4; with two it is left valid
                    // and unchanged.
                    if (eEthernetNetworkPorts
                        == Enum_ethernet_network_ports.four_internal_switch)
                    {
                        if (Pair.Value.m_oPart.Family == "M251")
                        {
                            Pair.Value.m_aTm4Extensions.Add("TM4ES4");
                        }
                    }

    
                }
                break;
        }
        #endregion

        #region //3. Check Serial Buses

        // none and one do nothing; two serial lines rule out M251 and any M221 book with built-in
        // Ethernet, and give each M221 the TMC2SL1 cartridge, which later takes one of its slots.
        Enum_serial_lines eSerialLines = (Enum_serial_lines)oSettings["serial_lines"];
        switch (eSerialLines)
        {
            case Enum_serial_lines.none:
            case Enum_serial_lines.one:
                // No validation needed for M241 and M251.
                break;
            case Enum_serial_lines.two:
                foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
                {
                    if (Pair.Value.m_oPart.Family == "M251")
                    {
                        Pair.Value.m_bValid = false;
                    }

                    if (Pair.Value.m_oPart.Family == "M221 book")
                    {
                        if (Pair.Value.m_nEthernetCount > 0)
                        {
                            Pair.Value.m_bValid = false;
                        }
                    }

                    if (Pair.Value.m_oPart.Family == "M221")
                    {
                        Pair.Value.m_aCartridges.Add("TMC2SL1");
                    }
                }
                break;
        }
        #endregion

        #region // 4. Field Bus  (CANopen / Ethernet) 
        // canopen needs a CANopen connection; ethernet keeps only the controller with identifier
        // TM251MESE.
        Enum_fieldbus eFieldbus = (Enum_fieldbus)oSettings["fieldbus"];
        switch (eFieldbus)
        {
            case Enum_fieldbus.none:
                break;
            case Enum_fieldbus.canopen:
                foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
                {
                    if (Pair.Value.m_nCANopenCount == 0)
                    {
                        Pair.Value.m_bValid = false;
                    }
                }
                break;
            case Enum_fieldbus.ethernet:
                foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
                {
                    // Every other identifier, of any family, is dropped, so at most one controller
                    // passes this choice.
                    if (Pair.Value.m_oPart.Identifier != "TM251MESE")
                    {
                        Pair.Value.m_bValid = false; 
                    }
                }
                break;
        }
        #endregion

        #region // 5. Profibus
        // TM4PDPS1 is appended to every controller before the family check, so M221 entries get it
        // and are then invalidated; it only matters on entries that stay valid.
        Enum_profibus eProfibus = (Enum_profibus)oSettings["profibus"];
        switch (eProfibus)
        {
            case Enum_profibus.no:
                break;
            case Enum_profibus.yes:
                foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
                {
                    Pair.Value.m_aTm4Extensions.Add("TM4PDPS1");

                    if (Pair.Value.m_oPart.Family == "M221" || Pair.Value.m_oPart.Family == "M221 book")
                    {
                        Pair.Value.m_bValid = false;
                    }
                }
                break;
        }
        #endregion

        #region // 6. High Speed Counters inputs
        // The fast inputs counted in Init must reach 2 or 8; the frequency in the enum name is not
        // checked against any part data.
        Enum_high_speed_counters_fast_inputs eHSCount = (Enum_high_speed_counters_fast_inputs)oSettings["high_speed_counters_fast_inputs"];
        switch (eHSCount)
        {
            case Enum_high_speed_counters_fast_inputs.none:
                break;
            case Enum_high_speed_counters_fast_inputs.num2_100KHz:
                foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
                {
                    if (Pair.Value.m_nFastInputs < 2)
                    {
                        Pair.Value.m_bValid = false;
                    }
                }
                break;
            case Enum_high_speed_counters_fast_inputs.num8_200KHz:
                foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
                {
                    if (Pair.Value.m_nFastInputs < 8)
                    {
                        Pair.Value.m_bValid = false;
                    }
                }
                break;
        }
        #endregion

        #region // 7. Fast Pulse outputs
        // The fast outputs counted in Init must reach 2; relay outputs never count toward this.
        Enum_pulse_train_outputs_fast_outputs ePulseTrainFast = (Enum_pulse_train_outputs_fast_outputs)oSettings["pulse_train_outputs_fast_outputs"];
        switch (ePulseTrainFast)
        {
            case Enum_pulse_train_outputs_fast_outputs.none:
                break;
            case Enum_pulse_train_outputs_fast_outputs.num2:
                foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
                {
                    if (Pair.Value.m_nFastOutputs < 2)
                    {
                        Pair.Value.m_bValid = false;
                    }
                }
                break;
        }
        #endregion

        #region // 8. Supply Voltage
        // Exact string comparison with the part's Supplyvoltage, so any other spelling fails both
        // choices.
        Enum_controller_supply_voltage eControllerSupplyVoltage = (Enum_controller_supply_voltage)oSettings["controller_supply_voltage"];
        switch (eControllerSupplyVoltage)
        {
            case Enum_controller_supply_voltage.any:
                break;
            case Enum_controller_supply_voltage.vdc_24:
                foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
                {
                    if (Pair.Value.m_oPart.Supplyvoltage != "24Vdc")
                    {
                        Pair.Value.m_bValid = false;
                    }
                }
                break;
            case Enum_controller_supply_voltage.vac_100_to_240:
                foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
                {
                    if (Pair.Value.m_oPart.Supplyvoltage != "100-240Vac")
                    {
                        Pair.Value.m_bValid = false;
                    }
                }
                break;
        }
        #endregion

        #region // 9. Programming Environments
        // somachine_basic keeps only the M221 families, somachine only M241 and M251.
        Enum_programming_environment eProgrammingEnvironment = (Enum_programming_environment)oSettings["programming_environment"];
        switch (eProgrammingEnvironment)
        {
            case Enum_programming_environment.any:
                break;
            case Enum_programming_environment.somachine_basic:
                foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
                {
                    if (!(
                            Pair.Value.m_oPart.Family == "M221"
                            ||
                            Pair.Value.m_oPart.Family == "M221 book"
                            ))
                    {
                        Pair.Value.m_bValid = false;
                    }
                }
                break;
            case Enum_programming_environment.somachine:
                foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
                {
                    if (!(
                            Pair.Value.m_oPart.Family == "M241"
                            ||
                            Pair.Value.m_oPart.Family == "M251"
                            ))
                    {
                        Pair.Value.m_bValid = false;
                    }
                }
                break;
        }
        #endregion

        #region // 13. BACKWARD PORTING PREVENTION.

        // Each flag records whether a still-valid controller of that family lacks a port. The
        // second pass then drops the same family's controllers that have it: with a valid M221
        // without Ethernet, every M221 with Ethernet is invalidated. Gathering all flags in a full
        // first pass keeps the result independent of dictionary order.
        bool bNo241WithoutEthernet = false;
        bool bNo221WithoutEthernet = false;
        bool bNo221BookWithoutEthernet = false;
        bool bNo241WithoutCANopen = false;

        // bCheckEMA stays true only if TM251MESE is in the dictionary and still valid, and then
        // TM251MESC is dropped in the second pass; if TM251MESE is invalid or absent, TM251MESC is
        // kept.
        bool bCheckEMA = true;

        // iterate the list, and set a flag if we have a controller with less functions.

        foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
        {
            if (Pair.Value.m_bValid == true)
            {

                if (Pair.Value.m_oPart.Family == "M221")
                {
                    if (Pair.Value.m_nEthernetCount == 0) bNo221WithoutEthernet = true;
                }

                if (Pair.Value.m_oPart.Family == "M221 book")
                {
                    if (Pair.Value.m_nEthernetCount == 0) bNo221BookWithoutEthernet = true;
                }

                if (Pair.Value.m_oPart.Family == "M241")
                {
                    if (Pair.Value.m_nEthernetCount == 0) bNo241WithoutEthernet = true;
                    // For M241 Ethernet and CANopen are tracked separately, so a valid M241
                    // without CANopen drops every M241 with CANopen even when Ethernet matches.
                    if (Pair.Value.m_nCANopenCount == 0) bNo241WithoutCANopen = true;
                }
            }
            else
            {
                if (Pair.Value.m_oPart.Identifier == "TM251MESE") // we need this to determine, if the TM251MESC should be knocked out as well.
                {
                    bCheckEMA = false;
                }
            }

            // This check runs for valid and invalid entries alike, since only the presence of the
            // TM251MESE key matters.
            if (Pair.Value.m_oPart.Identifier == "TM251MESC" && !m_Controllers.ContainsKey("TM251MESE"))
            {
                bCheckEMA = false;
            }
        }

        // The second pass runs over all entries; it can only clear flags, never set them.
        foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
        {
            if (Pair.Value.m_oPart.Family == "M221")
            {
                if (bNo221WithoutEthernet)
                {
                    if (Pair.Value.m_nEthernetCount > 0) Pair.Value.m_bValid = false;
                }
            }
            else
                if (Pair.Value.m_oPart.Family == "M221 book")
                {
                    if (bNo221BookWithoutEthernet)
                    {
                        if (Pair.Value.m_nEthernetCount > 0) Pair.Value.m_bValid = false;
                    }
                }
            else
                if (Pair.Value.m_oPart.Family == "M241")
                {
                    if (bNo241WithoutEthernet)
                    {
                        if (Pair.Value.m_nEthernetCount > 0) Pair.Value.m_bValid = false;
                    }
                    if (bNo241WithoutCANopen)
                    {
                        if (Pair.Value.m_nCANopenCount > 0) Pair.Value.m_bValid = false;
                    }
                }
                else
                if (Pair.Value.m_oPart.Family == "M251")
                {
                    // Reached only for M251 entries, and only TM251MESC is affected.
                    if ( bCheckEMA)
                    {
                        if (Pair.Value.m_oPart.Identifier == "TM251MESC") Pair.Value.m_bValid = false;
                    }
                }
        }

        #endregion

        #region // 10. Check Outputs: Relay, Source, Sink
        // The desired output counts decide, per family, which dominant output type to keep. The
        // flags below record which types at least one valid controller of each family still
        // offers, so that GetDominantOutputType can rank missing types below offered ones.
        int nDesiredRelay = oSettings["logic_outputs_relay"];
        int nDesiredSinkTransistor = oSettings["logic_outputs_transistor_sink"];
        int nDesiredSourceTransistor = oSettings["logic_outputs_transistor_source"];
        
        bool bGotRelayM221 = false;
        bool bGotRelayBook = false;
        bool bGotRelayM241 = false;
        bool bGotRelayM251 = false;
        
        bool bGotSinkTransistorM221 = false;
        bool bGotSinkTransistorBook = false;
        bool bGotSinkTransistorM241 = false;
        bool bGotSinkTransistorM251 = false;

        bool bGotSourceTransistorM221 = false;
        bool bGotSourceTransistorBook = false;
        bool bGotSourceTransistorM241 = false;
        bool bGotSourceTransistorM251 = false;

        // iterate the list, and set a flag if we have a controller with relay

        foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
        {
            // Only controllers still valid after backward porting set the flags.
            if (Pair.Value.m_bValid == true)
            {
                switch(Pair.Value.m_strDominantDigitalOutputType)
                {
                    case "relay":
                    {
                        switch (Pair.Value.m_oPart.Family)
                        {
                                case "M221":
                            {
                                bGotRelayM221 = true;
                                break;
                            }
                                case "M221 book":
                            {
                                bGotRelayBook = true;
                                break;
                            }
                                case "M241":
                                {
                                    bGotRelayM241 = true;
                                    break;
                                }
                                case "M251":
                            {
                                bGotRelayM251 = true;
                                break;
                            }
                        }
                        break;
                    }
                    case "source transistor":
                    {
                            switch (Pair.Value.m_oPart.Family)
                            {
                                case "M221":
                                {
                                    bGotSourceTransistorM221 = true;
                                    break;
                                }
                                case "M221 book":
                                {
                                    bGotSourceTransistorBook = true;
                                    break;
                                }
                                case "M241":
                                {
                                    bGotSourceTransistorM241 = true;
                                    break;
                                }
                                case "M251":
                                {
                                    bGotSourceTransistorM251 = true;
                                    break;
                                }
                            }
                            break;
                    }
                    case "sink transistor":
                    {
                            switch (Pair.Value.m_oPart.Family)
                            {
                                case "M221":
                                {
                                    bGotSinkTransistorM221 = true;
                                    break;
                                }
                                case "M221 book":
                                {
                                    bGotSinkTransistorBook = true;
                                    break;
                                }
                                case "M241":
                                {
                                    bGotSinkTransistorM241 = true;
                                    break;
                                }
                                case "M251":
                                {
                                    bGotSinkTransistorM251 = true;
                                    break;
                                }
                            }
                            break;
                    }
                }
            }
        }

        string strDominantDigitalOutputType;

        // M251 controllers set flags above but are not filtered by output type here.
        foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
        {
            if (Pair.Value.m_bValid == true)
            {
                //M221
                if (Pair.Value.m_oPart.Family == "M221")
                {
                    //'DOT' stands for dominant digital output type.
                    strDominantDigitalOutputType = GetDominantOutputType (nDesiredSourceTransistor,nDesiredSinkTransistor,nDesiredRelay,
                                                                            bGotSourceTransistorM221, bGotSinkTransistorM221, bGotRelayM221);

                    // For M221 and M221 book only a relay or source transistor result filters; a
                    // sink transistor result leaves them as they are, whereas M241 also filters on
                    // sink.
                    if (strDominantDigitalOutputType == "relay")
                    {
                        // All valid M221 controllers whose own type differs from the chosen one
                        // are dropped; with the chosen type offered, at least one of them remains.
                        if (Pair.Value.m_strDominantDigitalOutputType != "relay")
                        {
                            Pair.Value.m_bValid = false;
                        }
                    }
                    else if (strDominantDigitalOutputType == "source transistor")
                    {
                        if (Pair.Value.m_strDominantDigitalOutputType != "source transistor")
                        {
                            Pair.Value.m_bValid = false;
                        }
                    }
                }


                //M221 Book
                if (Pair.Value.m_oPart.Family == "M221 book")
                {
                    //'DOT' stands for dominant digital output type.
                    strDominantDigitalOutputType = GetDominantOutputType(nDesiredSourceTransistor, nDesiredSinkTransistor, nDesiredRelay,
                                                                            bGotSourceTransistorBook, bGotSinkTransistorBook, bGotRelayBook);

                    if (strDominantDigitalOutputType == "relay")
                    {
                        if (Pair.Value.m_strDominantDigitalOutputType != "relay")
                        {
                            Pair.Value.m_bValid = false;
                        }
                    }
                    else if (strDominantDigitalOutputType == "source transistor")
                    {
                        if (Pair.Value.m_strDominantDigitalOutputType != "source transistor")
                        {
                            Pair.Value.m_bValid = false;
                        }
                    }
                }  

                //M241
                if (Pair.Value.m_oPart.Family == "M241")
                       {
                           //'DOT' stands for dominant digital output type.
                           strDominantDigitalOutputType = GetDominantOutputType(nDesiredSourceTransistor, nDesiredSinkTransistor, nDesiredRelay,
                                                                                   bGotSourceTransistorM241, bGotSinkTransistorM241, bGotRelayM241);

                           // The same check as above, with the sink case added for this family.
                           if (strDominantDigitalOutputType == "relay")
                           {
                               if (Pair.Value.m_strDominantDigitalOutputType != "relay")
                               {
                                   Pair.Value.m_bValid = false;
                               }
                           }
                           else if (strDominantDigitalOutputType == "source transistor")
                           {
                              if (Pair.Value.m_strDominantDigitalOutputType != "source transistor")
                               {
                                   Pair.Value.m_bValid = false;
                               }
                           }
                           else if (strDominantDigitalOutputType == "sink transistor")
                           {
                               if (Pair.Value.m_strDominantDigitalOutputType != "sink transistor")
                               {
                                   Pair.Value.m_bValid = false;
                               }
                           }
                       }

            }
        }

        #endregion

        #region Connectortype

        // Counts connector styles among valid M221 book controllers only; the preferred style
        // falls back to any when none of them offers it, so the preference alone never empties the
        // book choice.
        Enum_preferred_connector_style ePreferredConnectorStyle = (Enum_preferred_connector_style)oSettings["preferred_connector_style"];
        int nCountConnectorsScrew = 0;
        int nCountConnectorsSpring = 0;
        int nCountConnectorsHE10 = 0;

        foreach (KeyValuePair<string, SControllerData> Pair in m_Controllers)
        {
            if (Pair.Value.m_bValid && Pair.Value.m_oPart.Family == "M221 book")
            {
                if (Pair.Value.m_oPart.Connector == "screw")
                {
                    nCountConnectorsScrew += 1;
                }
                else if (Pair.Value.m_oPart.Connector == "spring")
                {
                    nCountConnectorsSpring += 1;
                }
                else if (Pair.Value.m_oPart.Connector == "HE10")
                {
                    nCountConnectorsHE10 += 1;
                }
            }
        }

        // if no book controller offers the preferred connector, accept any of them.
        if (ePreferredConnectorStyle != Enum_preferred_connector_style.any)
        {
            if (ePreferredConnectorStyle == Enum_preferred_connector_style.screw && nCountConnectorsScrew == 0)
            {
                ePreferredConnectorStyle = Enum_preferred_connector_style.any;
            }
            if (ePreferredConnectorStyle == Enum_preferred_connector_style.spring && nCountConnectorsSpring == 0)
            {
                ePreferredConnectorStyle = Enum_preferred_connector_style.any;
            }
            if (ePreferredConnectorStyle == Enum_preferred_connector_style.HE10 && nCountConnectorsHE10 == 0)
            {
                ePreferredConnectorStyle = Enum_preferred_connector_style.any;
            }
        }

        // Read here but used only in the best-match step below.
        int nIODesiredRelay = oSettings["logic_outputs_relay"];
        int nIODesiredSource = oSettings["logic_outputs_transistor_source"];

        foreach (KeyValuePair<string, SControllerData> Pair in m_Controllers)
        {
            // reject any M221 book controller which doesn't suit the desired connector.
            if (Pair.Value.m_bValid && Pair.Value.m_oPart.Family == "M221 book")
            {
                switch (ePreferredConnectorStyle)
                {
                    case Enum_preferred_connector_style.any:
                        // Under any, including a fallback, book controllers are kept only with
                        // screw or HE10 connectors, so spring ones are dropped; a spring
                        // preference with no valid spring book falls back here and keeps screw and
                        // HE10.
                        if (Pair.Value.m_oPart.Connector != "screw")
                        {
                            if (Pair.Value.m_oPart.Connector != "HE10")
                            {
                                Pair.Value.m_bValid = false;
                            }
                        }
                        break;
                    case Enum_preferred_connector_style.screw:
                        if (Pair.Value.m_oPart.Connector != "screw")
                        {
                            Pair.Value.m_bValid = false;
                        }
                        break;
                    case Enum_preferred_connector_style.spring:
                        if (Pair.Value.m_oPart.Connector != "spring")
                        {
                            Pair.Value.m_bValid = false;
                        }
                        break;
                    case Enum_preferred_connector_style.HE10:
                        if (Pair.Value.m_oPart.Connector != "HE10")
                        {
                            Pair.Value.m_bValid = false;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion Connectortype

        #region Best match by IO values

        // For each of the M221, M221 book and M241 families this picks one valid controller.
        // nMatchingIO adds, per I/O kind, the smaller of desired and built-in count, and
        // nSumLogicIO is its total built-in logic I/O. With 20 inputs and 8 relay desired, 14
        // inputs and 10 relay score 22 with total 24, while 24 inputs and 16 relay score 28 with
        // total 40, so the second wins.
        int nIODesiredInputs24Vdc = oSettings["logic_inputs_24Vdc"];
        int nIODesiredSink = oSettings["logic_outputs_transistor_sink"];

        string strBestMatchM221 = string.Empty;
        int nHighestMatchM221 = 0;
        // With 0 and 9999 as start values, the first valid controller of a family is taken
        // whenever it matches any I/O or has fewer than 9999 points.
        int nLowestIOM221 = 9999;
        string strBestMatchDOTM221 = string.Empty;

        string strBestMatchBook = string.Empty;
        int nHighestMatchBook = 0;
        int nLowestIOBook = 9999;
        string strBestMatchDOTBook = string.Empty;

        string strBestMatchM241 = string.Empty;
        int nHighestMatchM241 = 0;
        int nLowestIOM241 = 9999;
        string strBestMatchDOTM241 = string.Empty;

        foreach (KeyValuePair<string, SControllerData> Pair in m_Controllers)
        {
            if (Pair.Value.m_bValid)
            {
                // 120Vac inputs and analog inputs are left out of both the total and the match.
                int nSumLogicIO = 0;
                nSumLogicIO += Pair.Value.m_nLogicInputs24Vdc;
                nSumLogicIO += Pair.Value.m_nLogicOutputsRelay;
                nSumLogicIO += Pair.Value.m_nLogicOutputsTransistorSink;
                nSumLogicIO += Pair.Value.m_nLogicOutputsTransistorSource;

                int nMatchingIO = 0;
                nMatchingIO += Math.Min(nIODesiredInputs24Vdc, Pair.Value.m_nLogicInputs24Vdc);
                nMatchingIO += Math.Min(nIODesiredRelay, Pair.Value.m_nLogicOutputsRelay);
                nMatchingIO += Math.Min(nIODesiredSink, Pair.Value.m_nLogicOutputsTransistorSink);
                nMatchingIO += Math.Min(nIODesiredSource, Pair.Value.m_nLogicOutputsTransistorSource);

                // M251 controllers are not ranked, and all valid ones stay valid.
                if (Pair.Value.m_oPart.Family != "M251")
                {
                    switch (Pair.Value.m_oPart.Family)
                    {
                        case "M221":
                            if (IsBetterMatchByIOValues(nMatchingIO, nHighestMatchM221, nSumLogicIO, nLowestIOM221, Pair.Value.m_strDominantDigitalOutputType, strBestMatchDOTM221))
                            {
                                nHighestMatchM221 = nMatchingIO;
                                nLowestIOM221 = nSumLogicIO;
                                strBestMatchM221 = Pair.Value.m_oPart.Identifier;
                                strBestMatchDOTM221 = Pair.Value.m_strDominantDigitalOutputType;
                            }
                            break;
                        case "M221 book":
                            if (IsBetterMatchByIOValues(nMatchingIO, nHighestMatchBook, nSumLogicIO, nLowestIOBook, Pair.Value.m_strDominantDigitalOutputType, strBestMatchDOTBook))
                            {
                                nHighestMatchBook = nMatchingIO;
                                nLowestIOBook = nSumLogicIO;
                                strBestMatchBook = Pair.Value.m_oPart.Identifier;
                                strBestMatchDOTBook = Pair.Value.m_strDominantDigitalOutputType;
                            }
                            break;
                        case "M241":
                            if (IsBetterMatchByIOValues(nMatchingIO, nHighestMatchM241, nSumLogicIO, nLowestIOM241, Pair.Value.m_strDominantDigitalOutputType, strBestMatchDOTM241))
                            {
                                nHighestMatchM241 = nMatchingIO;
                                nLowestIOM241 = nSumLogicIO;
                                strBestMatchM241 = Pair.Value.m_oPart.Identifier;
                                strBestMatchDOTM241 = Pair.Value.m_strDominantDigitalOutputType;
                            }
                            break;
                    }
                }
            }
        }

        // keep only the best matching controller of each family.
        foreach (KeyValuePair<string, SControllerData> Pair in m_Controllers)
        {
            if (Pair.Value.m_bValid && Pair.Value.m_oPart.Family != "M251")
            {
                switch (Pair.Value.m_oPart.Family)
                {
                    case "M221":
                        // An empty best match means no valid controller of the family, so nothing
                        // is cleared; otherwise every other identifier of the family is dropped.
                        if (strBestMatchM221.Length > 0 && strBestMatchM221 != Pair.Value.m_oPart.Identifier)
                        {
                            Pair.Value.m_bValid = false;
                        }
                        break;
                    case "M221 book":
                        if (strBestMatchBook.Length > 0 && strBestMatchBook != Pair.Value.m_oPart.Identifier)
                        {
                            Pair.Value.m_bValid = false;
                        }
                        break;
                    case "M241":
                        if (strBestMatchM241.Length > 0 && strBestMatchM241 != Pair.Value.m_oPart.Identifier)
                        {
                            Pair.Value.m_bValid = false;
                        }
                        break;
                }
            }
        }

        #endregion

        #region // 11. Check extensions

        // Now you need to fill every controller with default listing of IO Extensions.
        // and go until maximum is reached :/


        // 11.5 Preferred connector style.
        string str8Input24Vdc = string.Empty;
        // An empty identifier means no module of that size exists for the chosen style, and each
        // fill loop skips that size; screw leaves the 32-point modules empty, HE10 leaves the
        // 8-point input and transistor modules empty.
        string str16Input24Vdc = string.Empty;
        string str32HE10 = string.Empty;
        // The 120Vac input module is the same for every style.
        string str8Input120Vac = "TM3DI8A";
        string str8RelayOut = string.Empty;
        string str16RelayOut = string.Empty;
        string str8TransistorOut = string.Empty;
        string str16TransistorOut = string.Empty;
        string str32TransistorOut = string.Empty;
        string str8TransistorSinkOut = string.Empty;
        string str16TransistorSinkOut = string.Empty;
        string str32TransistorSinkOut = string.Empty;

        // The style is read from oSettings again, so the fallback to any applied to book
        // controllers above does not affect module selection.
        ePreferredConnectorStyle = (Enum_preferred_connector_style)oSettings["preferred_connector_style"];

        //INPUTS
        switch (ePreferredConnectorStyle)
        {
            case Enum_preferred_connector_style.any:
                str8Input24Vdc = "TM3DI8";
                str16Input24Vdc = "TM3DI16";
                str32HE10 = "TM3DI32K";
                str8RelayOut = "TM3DQ8R";
                str16RelayOut = "TM3DQ16R";
                str8TransistorOut = "TM3DQ8T";
                str16TransistorOut = "TM3DQ16T";
                str32TransistorOut = "TM3DQ32TK";
                str8TransistorSinkOut = "TM3DQ8U";
                str16TransistorSinkOut = "TM3DQ16U";
                str32TransistorSinkOut = "TM3DQ32UK";
                break;
            case Enum_preferred_connector_style.screw:
                str8Input24Vdc = "TM3DI8";
                str16Input24Vdc = "TM3DI16";
                str8RelayOut = "TM3DQ8R";
                str16RelayOut = "TM3DQ16R";
                str8TransistorOut = "TM3DQ8T";
                str16TransistorOut = "TM3DQ16T";
                str8TransistorSinkOut = "TM3DQ8U";
                str16TransistorSinkOut = "TM3DQ16U";
                break;
            case Enum_preferred_connector_style.spring:
                str8Input24Vdc = "TM3DI8G";
                str16Input24Vdc = "TM3DI16G";
                str8RelayOut = "TM3DQ8RG";
                str16RelayOut = "TM3DQ16RG";
                str8TransistorOut = "TM3DQ8TG";
                str16TransistorOut = "TM3DQ16TG";
                str8TransistorSinkOut = "TM3DQ8UG";
                str16TransistorSinkOut = "TM3DQ16UG";
                break;
            case Enum_preferred_connector_style.HE10:
                str16Input24Vdc = "TM3DI16K";
                str32HE10 = "TM3DI32K";
                str8RelayOut = "TM3DQ8R";
                str16RelayOut = "TM3DQ16R";
                str16TransistorOut = "TM3DQ16TK";
                str32TransistorOut = "TM3DQ32TK";
                str16TransistorSinkOut = "TM3DQ16UK";
                str32TransistorSinkOut = "TM3DQ32UK";
                break;
        }

        string str4Temp = string.Empty;
        string str8UniversalI = string.Empty;
        string str4Voltage = string.Empty;
        string str8MixedAnalog = string.Empty;
        string str2AnalogOut = string.Empty;
        string str4AnalogOut = string.Empty;
        // The spring style gets its own variants; any, screw and HE10 share one set of analog
        // modules.
        switch (ePreferredConnectorStyle)
        {
            case Enum_preferred_connector_style.any:
            case Enum_preferred_connector_style.screw:
            case Enum_preferred_connector_style.HE10:
                str4Temp = "TM3TI4";
                str8UniversalI = "TM3TI8T";
                str4Voltage = "TM3AI4";
                str8MixedAnalog = "TM3AI8";
                str2AnalogOut = "TM3AQ2";
                str4AnalogOut = "TM3AQ4";
                break;
            case Enum_preferred_connector_style.spring:
                str4Temp = "TM3TI4G";
                str8UniversalI = "TM3TI8TG";
                str4Voltage = "TM3AI4G";
                str8MixedAnalog = "TM3AI8G";
                str2AnalogOut = "TM3AQ2G";
                str4AnalogOut = "TM3AQ4G";
                break;
        }

        //Starter motor modules. The boundaries are for the sum, though.
        string str5StarterMotorRev = string.Empty;
        string str5StarterMotor_FAF_Rev = string.Empty;
        string str5StarterMotor_FAFL_Rev = string.Empty;
        string str3StarterMotor2Star = string.Empty;
        // Starter modules follow the same split as the analog modules: spring gets its own
        // variants, the other styles share one set.
        switch (ePreferredConnectorStyle)
        {
            case Enum_preferred_connector_style.any:
            case Enum_preferred_connector_style.screw:
            case Enum_preferred_connector_style.HE10:
                    str5StarterMotorRev = "TM3SAC5R";
                str5StarterMotor_FAF_Rev = "TM3SAF5R";
                    str5StarterMotor_FAFL_Rev = "TM3SAFL5R";
                    str3StarterMotor2Star = "TM3SAK6R";
                break;
            case Enum_preferred_connector_style.spring:
                str5StarterMotorRev = "TM3SAC5RG";
                str5StarterMotor_FAF_Rev = "TM3SAF5RG";
                str5StarterMotor_FAFL_Rev = "TM3SAFL5RG";
                    str3StarterMotor2Star = "TM3SAK6RG";
                break;
        }

        foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
        {

            SControllerData oValue = Pair.Value;
            // Only valid controllers get modules; invalid ones keep whatever lists earlier steps
            // gave them.
            if (oValue.m_bValid)
            {
                // Desired counts are read again for each controller because every loop consumes
                // them; subtracting built-in I/O can make them zero or negative, and then no
                // module is added.
                int nDesiredLogicInputs24Vdc = oSettings["logic_inputs_24Vdc"];
                int nDesiredLogicInputs120Vac = oSettings["logic_inputs_120Vac"];
                int nDesiredLogicOutputsRelay = oSettings["logic_outputs_relay"];
                int nDesiredLogicOutputsTransistorSink = oSettings["logic_outputs_transistor_sink"];
                int nDesiredLogicOutputsTransistorSource = oSettings["logic_outputs_transistor_source"];

                // Subtract from desired for built in.
                // Inputs
                nDesiredLogicInputs24Vdc -= oValue.m_nLogicInputs24Vdc;
                nDesiredLogicInputs120Vac -= oValue.m_nLogicInputs120Vac;

                // Outputs
                nDesiredLogicOutputsRelay -= oValue.m_nLogicOutputsRelay;
                nDesiredLogicOutputsTransistorSink -= oValue.m_nLogicOutputsTransistorSink;
                nDesiredLogicOutputsTransistorSource -= oValue.m_nLogicOutputsTransistorSource;

                // Inputs
                while (nDesiredLogicInputs24Vdc > 0 && oValue.m_bValid)
                {
                    // try to fill with smallest necessary or at least something matching
                    if (nDesiredLogicInputs24Vdc <= 8 && str8Input24Vdc.Length > 0)
                    {
                        nDesiredLogicInputs24Vdc -= 8;
                        AddTm3(oValue, str8Input24Vdc);
                    }
                    else if (nDesiredLogicInputs24Vdc <= 16 && str16Input24Vdc.Length > 0)
                    {
                        nDesiredLogicInputs24Vdc -= 16;
                        AddTm3(oValue, str16Input24Vdc);
                    }
                    else if (nDesiredLogicInputs24Vdc <= 32 && str32HE10.Length > 0)
                    {
                        nDesiredLogicInputs24Vdc -= 32;
                        AddTm3(oValue, str32HE10);
                    }
                    else if (nDesiredLogicInputs24Vdc >= 32 && str32HE10.Length > 0) // MAX32
                    {
                        nDesiredLogicInputs24Vdc -= 32;
                        AddTm3(oValue, str32HE10);
                    }
                    else if (nDesiredLogicInputs24Vdc >= 16 && str16Input24Vdc.Length > 0) //MAX16
                    {
                        nDesiredLogicInputs24Vdc -= 16;
                        AddTm3(oValue, str16Input24Vdc);
                    }
                    else if (nDesiredLogicInputs24Vdc >= 8 && str8Input24Vdc.Length > 0) //MAX8
                    {
                        nDesiredLogicInputs24Vdc -= 8;
                        AddTm3(oValue, str8Input24Vdc);
                    }
                }

                // Only one 120Vac module size exists, so each pass adds it; 12 remaining give two
                // modules.
                while (nDesiredLogicInputs120Vac > 0 && oValue.m_bValid)
                {
                    // try to fill with smallest necessary or at least something matching
                    if (nDesiredLogicInputs120Vac <= 8 && str8Input120Vac.Length > 0)
                    {
                        nDesiredLogicInputs120Vac -= 8;
                        AddTm3(oValue, str8Input120Vac);
                    }
                    else if (nDesiredLogicInputs120Vac >= 8 && str8Input120Vac.Length > 0) //MAX8
                    {
                        nDesiredLogicInputs120Vac -= 8;
                        AddTm3(oValue, str8Input120Vac);
                    }
                }

                // Outputs
                while (nDesiredLogicOutputsRelay > 0 && oValue.m_bValid)
                {
                    // try to fill with smallest necessary or at least something matching
                    if (nDesiredLogicOutputsRelay <= 8 && str8RelayOut.Length > 0)
                    {
                        nDesiredLogicOutputsRelay -= 8;
                        AddTm3(oValue, str8RelayOut);
                    }
                    else if (nDesiredLogicOutputsRelay <= 16 && str16RelayOut.Length > 0)
                    {
                        nDesiredLogicOutputsRelay -= 16;
                        AddTm3(oValue, str16RelayOut);
                    }
                    else if (nDesiredLogicOutputsRelay >= 16 && str16RelayOut.Length > 0) // MAX16
                    {
                        nDesiredLogicOutputsRelay -= 16;
                        AddTm3(oValue, str16RelayOut);
                    }
                    else if (nDesiredLogicOutputsRelay >= 8 && str8RelayOut.Length > 0) //MAX8
                    {
                        nDesiredLogicOutputsRelay -= 8;
                        AddTm3(oValue, str8RelayOut);
                    }
                }

                // Same pattern as the 24Vdc inputs; with HE10 the missing 8-point module makes 5
                // remaining sink outputs take a 16-point module.
                while (nDesiredLogicOutputsTransistorSink > 0 && oValue.m_bValid)
                {
                    // try to fill with smallest necessary or at least something matching
                    if (nDesiredLogicOutputsTransistorSink <= 8 && str8TransistorSinkOut.Length > 0)
                    {
                        nDesiredLogicOutputsTransistorSink -= 8;
                        AddTm3(oValue, str8TransistorSinkOut);
                    }
                    else if (nDesiredLogicOutputsTransistorSink <= 16 && str16TransistorSinkOut.Length > 0)
                    {
                        nDesiredLogicOutputsTransistorSink -= 16;
                        AddTm3(oValue, str16TransistorSinkOut);
                    }
                    else if (nDesiredLogicOutputsTransistorSink <= 32 && str32TransistorSinkOut.Length > 0)
                    {
                        nDesiredLogicOutputsTransistorSink -= 32;
                        AddTm3(oValue, str32TransistorSinkOut);
                    }
                    else if (nDesiredLogicOutputsTransistorSink >= 32 && str32TransistorSinkOut.Length > 0)
                    {
                        nDesiredLogicOutputsTransistorSink -= 32;
                        AddTm3(oValue, str32TransistorSinkOut);
                    }
                    else if (nDesiredLogicOutputsTransistorSink >= 16 && str16TransistorSinkOut.Length > 0)
                    {
                        nDesiredLogicOutputsTransistorSink -= 16;
                        AddTm3(oValue, str16TransistorSinkOut);
                    }
                    else if (nDesiredLogicOutputsTransistorSink >= 8 && str8TransistorSinkOut.Length > 0)
                    {
                        nDesiredLogicOutputsTransistorSink -= 8;
                        AddTm3(oValue, str8TransistorSinkOut);
                    }
                }

                // Source outputs use the str…TransistorOut identifiers, which the style switch
                // sets alongside the sink ones.
                while (nDesiredLogicOutputsTransistorSource > 0 && oValue.m_bValid)
                {
                    // try to fill with smallest necessary or at least something matching
                    if (nDesiredLogicOutputsTransistorSource <= 8 && str8TransistorOut.Length > 0)
                    {
                        nDesiredLogicOutputsTransistorSource -= 8;
                        AddTm3(oValue, str8TransistorOut);
                    }
                    else if (nDesiredLogicOutputsTransistorSource <= 16 && str16TransistorOut.Length > 0)
                    {
                        nDesiredLogicOutputsTransistorSource -= 16;
                        AddTm3(oValue, str16TransistorOut);
                    }
                    else if (nDesiredLogicOutputsTransistorSource <= 32 && str32TransistorOut.Length > 0)
                    {
                        nDesiredLogicOutputsTransistorSource -= 32;
                        AddTm3(oValue, str32TransistorOut);
                    }
                    else if (nDesiredLogicOutputsTransistorSource >= 32 && str32TransistorOut.Length > 0)
                    {
                        nDesiredLogicOutputsTransistorSource -= 32;
                        AddTm3(oValue, str32TransistorOut);
                    }
                    else if (nDesiredLogicOutputsTransistorSource >= 16 && str16TransistorOut.Length > 0)
                    {
                        nDesiredLogicOutputsTransistorSource -= 16;
                        AddTm3(oValue, str16TransistorOut);
                    }
                    else if (nDesiredLogicOutputsTransistorSource >= 8 && str8TransistorOut.Length > 0)
                    {
                        nDesiredLogicOutputsTransistorSource -= 8;
                        AddTm3(oValue, str8TransistorOut);
                    }
                }

                // Handle Cartridges 
                string strAI2CStandard = string.Empty;
                string strAI2CGold = string.Empty;
                string strTI2C = string.Empty;
                string strAQ2C = string.Empty;
                string strAQ2CV = string.Empty;

                // Cartridge identifiers are set only for M221 and M241; the other families keep
                // empty strings, and the fill loop below is entered only for these two.
                if (oValue.m_oPart.Family == "M221")
                {
                    strAI2CStandard = "TMC2AI2";
                    strAI2CGold = "TMC2AI2";
                    strTI2C = "TMC2TI2";
                    strAQ2C = "TMC2AQ2C";
                    strAQ2CV = "TMC2AQ2V";
                }
                else if (oValue.m_oPart.Family == "M241")
                {
                    strAI2CStandard = "TMC4AI2";
                    strAI2CGold = "TMC4AI2"; // tmc4 not gold, so we choose the cheaper one.
                    strTI2C = "TMC4TI2";
                    strAQ2C = "TMC4AQ2";
                    strAQ2CV = "TMC4AQ2";
                }

                // first find out what analog extensions are required.
                
                int nDesiredAnalogNTC, nDesiredAnalogCurrent, nDesiredAnalogVoltage, nDesiredAnalogOutputCurrent, nDesiredAnalogOutputVoltage;
                nDesiredAnalogNTC = oSettings["analog_inputs_temperature"];
                nDesiredAnalogCurrent = oSettings["analog_inputs_current"];
                nDesiredAnalogVoltage = oSettings["analog_inputs_voltage"];
                nDesiredAnalogOutputCurrent = oSettings["analog_outputs_current"];
                nDesiredAnalogOutputVoltage = oSettings["analog_outputs_voltage"];

                // onboard analog needs to be subtracted
                nDesiredAnalogVoltage -= oValue.m_nAnalogVoltageInput;

                // Free slots are the part's slot count minus cartridges already listed, such as
                // the serial cartridge; Convert.ToInt32 throws if the value cannot be converted.
                int nCartridgesFree = System.Convert.ToInt32(oValue.m_oPart.Cartridgeslots);
                nCartridgesFree -= oValue.m_aCartridges.Count; // we need this if you add things and then switch controllers (e. g. to a M221 book) to get the corret cartridges again.

                bool bCartridgesFillDone = true;

                // With no free slot, every analog demand goes to TM3 modules below.
                if (nCartridgesFree > 0)
                {
                    // first clear potential previous redundant cartridges.
                    lCartridgesToAdd.Clear();
                    int surplusInput = 0, surplusOutput = 0;

                    if (oValue.m_oPart.Family == "M221" || oValue.m_oPart.Family == "M241")
                    {
                        // One cartridge per pass covers 2 channels, in the order current inputs,
                        // voltage inputs, temperature, current outputs, voltage outputs. Where the
                        // current and voltage identifiers are the same cartridge, channels left
                        // over from the last current cartridge count toward voltage, so 1 current
                        // and 1 voltage input need one cartridge. Outputs share surplus only where
                        // both output identifiers match, which is M241 here.
                        while ((nDesiredAnalogCurrent > 0 || nDesiredAnalogVoltage > 0 || nDesiredAnalogNTC > 0 || nDesiredAnalogOutputCurrent > 0 || nDesiredAnalogOutputVoltage > 0) && bCartridgesFillDone)
                        {        
                            if (nDesiredAnalogCurrent > 0)
                            {
                                lCartridgesToAdd.Add(strAI2CStandard);
                                nDesiredAnalogCurrent -= 2;
                                if (strAI2CStandard == strAI2CGold && nDesiredAnalogCurrent < 0)
                                {
                                    surplusInput = -nDesiredAnalogCurrent;
                                }
                                nCartridgesFree--;
                            }
                            else if (nDesiredAnalogVoltage > 0)
                            {
                                // Using the surplus adds no cartridge and takes no slot, so the
                                // next pass handles any voltage demand that remains.
                                if (surplusInput > 0)
                                {
                                    nDesiredAnalogVoltage -= surplusInput;
                                    surplusInput = 0;
                                }
                                else
                                {
                                    lCartridgesToAdd.Add(strAI2CGold);
                                    nDesiredAnalogVoltage -= 2;
                                    nCartridgesFree--;
                                }
                            }
                            else if (nDesiredAnalogNTC > 0)
                            {
                                lCartridgesToAdd.Add(strTI2C);
                                nDesiredAnalogNTC -= 2;
                                nCartridgesFree--;
                            }
                            else if (nDesiredAnalogOutputCurrent > 0)
                            {
                                lCartridgesToAdd.Add(strAQ2C);
                                nDesiredAnalogOutputCurrent -= 2;
                                if (strAQ2C == strAQ2CV && nDesiredAnalogOutputCurrent < 0)
                                {
                                    surplusOutput = -nDesiredAnalogOutputCurrent;
                                }
                                nCartridgesFree--;
                            }
                            else if (nDesiredAnalogOutputVoltage > 0)
                            {
                                if (surplusOutput > 0)
                                {
                                    nDesiredAnalogOutputVoltage -= surplusOutput;
                                    surplusOutput = 0;
                                }
                                else
                                {
                                    lCartridgesToAdd.Add(strAQ2CV);
                                    nDesiredAnalogOutputVoltage -= 2;
                                    nCartridgesFree--;
                                }
                            }
                            // The fill fails only once a cartridge is listed past zero free slots;
                            // exactly filling them succeeds, so 2 slots and 4 current inputs give
                            // two cartridges and 0 free.
                            if (nCartridgesFree < 0)
                            {
                                bCartridgesFillDone = false;
                            }
                        }
                    }

                    // in case the insufficient revert desired values to the original.
                    if (bCartridgesFillDone == false)
                    {
                        // On failure no cartridge is added and the demands from oSettings go to
                        // TM3 modules below, so analog I/O ends up either all on cartridges or all
                        // on modules.
                        nDesiredAnalogNTC = oSettings["analog_inputs_temperature"];
                        nDesiredAnalogCurrent = oSettings["analog_inputs_current"];
                        nDesiredAnalogVoltage = oSettings["analog_inputs_voltage"];
                        nDesiredAnalogOutputCurrent = oSettings["analog_outputs_current"];
                        nDesiredAnalogOutputVoltage = oSettings["analog_outputs_voltage"];
                    }
                    else
                    {
                        // On success every demand is zero or below, so the TM3 analog loops below
                        // add nothing.
                        for (int i = 0; i < lCartridgesToAdd.Count; i++)
                        {
                            oValue.m_aCartridges.Add(lCartridgesToAdd[i]);
                        }
                    }
                }

                // Then handle analog modules.
                // build comparable matching numbers.
                int nDesiredAnalogInput = nDesiredAnalogCurrent + nDesiredAnalogVoltage;
                int nDesiredAnalogOutput = nDesiredAnalogOutputCurrent + nDesiredAnalogOutputVoltage;

                int nSurplusTemp = 0; //so that TM3AI8/G must not be used where a combination of TM3TI4/G and TM3AI4/G could be

                // Temperature inputs are placed first so spare channels of a 4-point temperature
                // module can reduce the analog input demand; on a family without cartridges, 2
                // temperature and 2 current inputs give one temperature module, surplus 2, and no
                // analog input module.
                while (nDesiredAnalogNTC > 0 && oValue.m_bValid)
                {
                    // try to fill with smallest necessary or at least something matching
                    if (nDesiredAnalogNTC <= 4 && str4Temp.Length > 0)
                    {
                        nDesiredAnalogNTC -= 4;
                        if (nDesiredAnalogNTC < 0)
                        {
                            // Only the 4-point branch records surplus, and it overwrites rather
                            // than adds, so just the last such module counts.
                            nSurplusTemp = -nDesiredAnalogNTC; 
                        }
                        AddTm3(oValue, str4Temp);
                    }
                    else if (nDesiredAnalogNTC <= 8 && str8UniversalI.Length > 0)
                    {
                        nDesiredAnalogNTC -= 8;
                        AddTm3(oValue, str8UniversalI);
                    }
                    else if (nDesiredAnalogNTC >= 8 && str8UniversalI.Length > 0) //MAX8
                    {
                        nDesiredAnalogNTC -= 8;
                        AddTm3(oValue, str8UniversalI);
                    }
                    else if (nDesiredAnalogNTC >= 4 && str4Temp.Length > 0) //MAX4
                    {
                        nDesiredAnalogNTC -= 4;
                        AddTm3(oValue, str4Temp);
                    }
                }

                while (nDesiredAnalogInput > 0 && oValue.m_bValid)
                {
                    //First TM3TI4/G from temperature will be used as surplus exists
                    if (nSurplusTemp > 0)
                    {
                        // Using the surplus adds no module, and it is spent on the first pass
                        // only.
                        nDesiredAnalogInput -= nSurplusTemp;
                        nSurplusTemp = 0;
                    }

                    else if (nDesiredAnalogInput <= 4 && str4Voltage.Length > 0) //smallest necessary or at least something matching
                    {
                        nDesiredAnalogInput -= 4;
                        AddTm3(oValue, str4Voltage);
                    }
                    else if (nDesiredAnalogInput <= 8 && str8MixedAnalog.Length > 0)
                    {
                        nDesiredAnalogInput -= 8;
                        AddTm3(oValue, str8MixedAnalog);
                    }
                    else if (nDesiredAnalogInput >= 8 && str8MixedAnalog.Length > 0) //MAX8
                    {
                        nDesiredAnalogInput -= 8;
                        AddTm3(oValue, str8MixedAnalog);
                    }
                    else if (nDesiredAnalogInput >= 4 && str4Voltage.Length > 0) //MAX4
                    {
                        nDesiredAnalogInput -= 4;
                        AddTm3(oValue, str4Voltage);
                    }
                }

                // Current and voltage outputs share one pool of 2- and 4-point modules; 3
                // remaining give one 4-point module.
                while (nDesiredAnalogOutput > 0 && oValue.m_bValid)
                {
                    // try to fill with smallest necessary or at least something matching
                    if (nDesiredAnalogOutput <= 2 && str2AnalogOut.Length > 0)
                    {
                        nDesiredAnalogOutput -= 2;
                        AddTm3(oValue, str2AnalogOut);
                    }
                    else if (nDesiredAnalogOutput <= 4 && str4AnalogOut.Length > 0)
                    {
                        nDesiredAnalogOutput -= 4;
                        AddTm3(oValue, str4AnalogOut);
                    }
                    else if (nDesiredAnalogOutput >= 4 && str4AnalogOut.Length > 0) //MAX4
                    {
                        nDesiredAnalogOutput -= 4;
                        AddTm3(oValue, str4AnalogOut);
                    }
                    else if (nDesiredAnalogOutput >= 2 && str2AnalogOut.Length > 0) //MAX2
                    {
                        nDesiredAnalogOutput -= 2;
                        AddTm3(oValue, str2AnalogOut);
                    }

                }

                // add starter motor modules like all simple TM3 modules
                int nDesiredTesysMotorStarterRevSingleStar = oSettings["TM3SAC5R_G"];
                int nDesiredTesysMotorStarterRevFAF = oSettings["TM3SAF5R_G"];
                int nDesiredTesysMotorStarterRevFAFL = oSettings["TM3SAFL5R_G"];
                int nDesiredTesysMotorStarterFwdRevDoubleStar = oSettings["TM3SAK6R_G"];

                while(nDesiredTesysMotorStarterRevSingleStar > 0 && oValue.m_bValid && str5StarterMotorRev.Length > 0)
                {
                    nDesiredTesysMotorStarterRevSingleStar -= 1;
                    AddTm3(oValue, str5StarterMotorRev);
                }
                while (nDesiredTesysMotorStarterRevFAF > 0 && oValue.m_bValid && str5StarterMotor_FAF_Rev.Length > 0)
                {
                    nDesiredTesysMotorStarterRevFAF -= 1;
                    AddTm3(oValue, str5StarterMotor_FAF_Rev);
                }
                while (nDesiredTesysMotorStarterRevFAFL > 0 && oValue.m_bValid && str5StarterMotor_FAFL_Rev.Length > 0)
                {
                    nDesiredTesysMotorStarterRevFAFL -= 1;
                    AddTm3(oValue, str5StarterMotor_FAFL_Rev);
                }
                while (nDesiredTesysMotorStarterFwdRevDoubleStar > 0 && oValue.m_bValid && str3StarterMotor2Star.Length > 0)
                {
                    nDesiredTesysMotorStarterFwdRevDoubleStar -= 1;
                    AddTm3(oValue, str3StarterMotor2Star);
                }

                //Total of 4 of the above 4 StarterMotor modules
                int nDesiredTesysMotorStarters = oSettings["tesys_motor_starters"];
                string str4StarterMotor = "TM3XTYS4";
                // One TM3XTYS4 is added per 4 requested, rounding up, so 5 give two; it counts
                // toward the 14-module cap like any other.
                while (nDesiredTesysMotorStarters > 0 && oValue.m_bValid)
                {
                    nDesiredTesysMotorStarters -= 4;
                    AddTm3(oValue, str4StarterMotor);
                }

            }
        }
        #endregion

        #region // 12. Output stats
        // Returns true when any controller is still valid; the lists of valid ones are what
        // InsertConfiguration later passes on.
        int nStatCount = 0;

        foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
        {
            SControllerData oValue = Pair.Value;

            if (oValue.m_bValid) nStatCount++;
        }

        if (nStatCount > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
        #endregion

    }
    #region Non-Relevant

    /// <summary>
    /// Logs the given text, then the family and identifier of each valid controller, then their
    /// count.
    /// </summary>
    private void DebugOutputValid(string strDesc)
    {
        UnityEngine.Debug.Log(strDesc);
        int nCount = 0;
        foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
        {
            if (Pair.Value.m_bValid)
            {
                UnityEngine.Debug.Log(Pair.Value.m_oPart.Family + " (" + Pair.Value.m_oPart.Identifier + ")");
                nCount++;
            }   
        }

        UnityEngine.Debug.Log("Result Count: " + (nCount));

    }
    #endregion

    /// <summary>
    /// Caps each controller at 14 TM3 extensions: a request for a fifteenth adds nothing and
    /// invalidates the controller instead, which ends every fill loop since they all test m_bValid.
    /// </summary>
    private void AddTm3(SControllerData oEntry, string strExtension)
    {
        if (oEntry.m_aTm3Extensions.Count == 14)
        {
            oEntry.m_bValid = false;
        }
        else
        {
            oEntry.m_aTm3Extensions.Add(strExtension);
        }
        
    }

    #region // GUI methods (Don't belong here)

    /// <summary>
    /// Answers whether the last CreateConfigurations run left any valid controller of the given
    /// family; the family name must match exactly.
    /// </summary>
    public bool IsConfigurationsAvailable(string strFamily)
    {
        foreach (KeyValuePair<string,SControllerData> Pair in m_Controllers)
        {
            if (Pair.Value.m_bValid && Pair.Value.m_oPart.Family == strFamily)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Inserts the first valid controller of the family met in enumeration, with its cartridges and
    /// extensions, and does nothing when there is none. triggerWarning is false, so a TM3 overflow
    /// in the first island without TM2 modules gets a transmitter with no dialog.
    /// </summary>
    public void InsertConfiguration(string strFamily)
    {
        foreach (KeyValuePair<string, SControllerData> Pair in m_Controllers)
        {
            if (Pair.Value.m_bValid && Pair.Value.m_oPart.Family == strFamily)
            {
                List<string> lController = new List<string>();
                lController.Add(Pair.Value.m_oPart.Identifier);
                InsertConfig(lController,Pair.Value.m_aCartridges, Pair.Value.m_aTm3Extensions, Pair.Value.m_aTm4Extensions, false);

                return;
            }
        }
    }

    #endregion

    #region // insert controller with module configuration

    /// <summary>
    /// With at least one controller, a new configuration is added for the first one only; with
    /// none, the extensions go into the current configuration. Cartridges go onto the
    /// configuration's controller part before any extension is placed.
    /// </summary>
    public static void InsertConfig(List<string> lControllers, List<string> lCartridges, List<string> lTm3Extensions, List<string> lTm4Extensions, bool triggerWarning = true)
    {
        // 1. Create a configuration.
        // may have 2 different cases. if there is a controller present, add config with controller.
        // otherwise insert into the existing config
        int config_id;
        Project project = MainWindow.GetInstance().GetProject();
        if (lControllers.Count > 0)
        {
            config_id = project.AddConfiguration(lControllers.First());
            UnityEngine.Debug.Log("insert config with controller");
        }
        else
        {
            config_id = project.GetCurrentConfigIndex();
            UnityEngine.Debug.Log("insert config with extensions into current config");
        }

        // add cartridges so we cann check if TM3 bus is present as more extensions might follow.
        Configuration oConfig = project.GetConfiguration(config_id);
        ConfigurationPart cpContr = oConfig.GetController();
        cpContr.AddCartridges(lCartridges);

        // 2. Go through TM3 and TM4 Extensions and add as much as possible.
        AddExtensionsToConfig(oConfig,lTm3Extensions, lTm4Extensions, triggerWarning);

    }

    #endregion

    #region // insert of extensions into config 

    /// <summary>
    /// Popup handler for the transmitter question: only a button name equal to the localized yes
    /// string inserts the stored TM3 list, with transmitters allowed, and it returns true for every
    /// button. It reads the static fields set by the call that opened the dialog, so a later call
    /// before the answer changes what gets inserted.
    /// </summary>
    public static bool OnInsertTransmitterCallback(string ButtonName)
    {
        bool bInsertTransmitter = false;

        if (ButtonName == MainWindow.GetString("GlobalYesBtn"))
        {
            bInsertTransmitter = true;
             InsertTm3Extensions(lTm3ExtensionsToInsert, bInsertTransmitter);
             return true;
        }

        return true;
    }

    /// <summary>
    /// Places TM3 extensions according to free room, then TM4 extensions. If the TM3 list fits into
    /// m_nMaxTm3Count minus m_nCurrentTm3Count it goes in without transmitters; max 7, current 3
    /// and 5 new modules overflow. An overflow in island 0 with no TM2-bus extension either asks
    /// through a yes/no dialog or, with triggerWarning false, inserts with transmitters; any other
    /// overflow only shows a message and adds nothing.
    /// </summary>
    public static void AddExtensionsToConfig(Configuration oConfig, List<string> lTm3Extensions, List<string> lTm4Extensions, bool triggerWarning=true)
    {
        bool bInsertTransmitter = false;

        // Stored before any branch so the dialog callback and InsertTm3Extensions can reach them
        // after this method returns.
        m_oConfigToInsertInto = oConfig;
        lTm3ExtensionsToInsert = lTm3Extensions;
        lTm4ExtensionsToInsert = lTm4Extensions;
        int nTm3ExtensionsCount = lTm3Extensions.Count;

        bool bIslandWithTM2 = oConfig.ContainsExtensionWithBusType("TM2");
      
        // check for overflow
        if (nTm3ExtensionsCount > (oConfig.m_nMaxTm3Count - oConfig.m_nCurrentTm3Count))
        {
            if (oConfig.GetCurrentIslandIndex() == 0)
            {
                if (!bIslandWithTM2)
                {
                    // if we are in the basic island and want to add more TM3 extensions than fit...
                    // then first add Transmitter and then everything else.
                    if (triggerWarning)
                    {
                        GenericInfoPopup.OpenDialog(MainWindow.GetString("ExtensionGroupPopUpTitleTxt"), MainWindow.GetString("ExtensionGroupMaxTm3NumberTxt"),
                            MainWindow.GetString("GlobalNoBtn"), MainWindow.GetString("GlobalYesBtn"), OnInsertTransmitterCallback);
                        // Returning here leaves the TM4 extensions and the SetChanged call below
                        // unapplied; the callback inserts only the TM3 list.
                        return;
                    }
                    else
                    {
                        InsertTm3Extensions(lTm3ExtensionsToInsert,true);
                    }
                }
                else
                {
                    GenericInfoPopup.OpenDialog(MainWindow.GetString("ExtensionGroupPopUpTitleTxt"), MainWindow.GetString("ExtensionGroupNoMoreTM3Txt"),
                        MainWindow.GetString("GlobalnCloseTextBtn"));
                    return;
                }
            }
            else
            {
                GenericInfoPopup.OpenDialog(MainWindow.GetString("ExtensionGroupPopUpTitleTxt"), MainWindow.GetString("ExtensionGroupNoMoreTM3Txt"),
                    MainWindow.GetString("GlobalnCloseTextBtn"));
                return;
            }
        }
        else
        {
            InsertTm3Extensions(lTm3Extensions, bInsertTransmitter);
        }

        // Reached only when the TM3 part did not return early; TM4 extensions are added with no
        // capacity check here.
        foreach (string strPart in lTm4Extensions)
        {
            oConfig.AddPart(strPart);
        }

        MainWindow.GetInstance().GetProject().SetChanged(true);
    }

    /// <summary>
    /// Requires m_oConfigToInsertInto to have been set by AddExtensionsToConfig. Before each part,
    /// if the island's TM3 count equals its maximum and transmitters are allowed, a transmitter is
    /// added first; without permission parts are added as they come.
    /// </summary>
    public static void InsertTm3Extensions(List<string> lTm3Extensions, bool bInsertTransmitter)
    {
        foreach (string strPart in lTm3Extensions)
        {
            if(m_oConfigToInsertInto.m_nCurrentTm3Count == m_oConfigToInsertInto.m_nMaxTm3Count && bInsertTransmitter)
            {
                // the island is full, so we add a transmitter
                m_oConfigToInsertInto.AddPart(Configuration.GetTransmitterId());
                
            }

            m_oConfigToInsertInto.AddPart(strPart);
            MainWindow.GetInstance().GetProject().SetChanged(true);
        }
    }

    /// <summary>
    /// Higher matching I/O wins outright; at equal matching I/O the smaller total built-in I/O
    /// wins, and a full tie keeps the earlier candidate.
    /// </summary>
    private bool IsBetterMatchByIOValues(int nMatchingIO, int nHighestMatch, int nSumLogicIO, int nLowestIO, string strDominantDigitalOutputType,
                                            string strBestMatchDOT)
    {

        if (nMatchingIO > nHighestMatch)
        {
            return true;
        }

        if (nMatchingIO == nHighestMatch && nSumLogicIO < nLowestIO)
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Picks the output type with the highest score: the desired count, or -1 for a type no valid
    /// controller offers, plus 0.7 for source transistor and 0.3 for sink. Desired 8 relay and 0 of
    /// each transistor, all offered, score 0.7, 0.3 and 8, so relay wins; with all desired counts
    /// 0, source transistor wins at 0.7.
    /// </summary>
    private string GetDominantOutputType(int nOutputSourceTransistor, int nOutputSinkTransistor, int nOutputRelay, bool bGotSourceTransistor, bool bGotSinkTransistor, bool bGotRelay)
    { 
        // this used to pick the most preferred DOT type that still matches desired outputs.
        // get relationships of current controllers 
        string strDominantDigitalOutputType = string.Empty;

        float fSourceTransistor = nOutputSourceTransistor;
        float fSinkTransistor = nOutputSinkTransistor;
        float fRelay = nOutputRelay;

        if (!bGotSourceTransistor)
        {
            fSourceTransistor = -1;
        }
        if (!bGotSinkTransistor)
        {
            fSinkTransistor = -1;
        }
        if (!bGotRelay)
        {
            fRelay = -1;
        }

        // This is my preference to have a better matching configuration.
        // if there are equal demands for source and relay, it will choose the transistor source.
        fSourceTransistor = fSourceTransistor + 0.7f;
        // With whole, non-negative desired counts an offered type always outscores a missing one,
        // since missing types end at -0.3, -0.7 and -1.
        fSinkTransistor = fSinkTransistor + 0.3f;

        // The fractional bonuses keep small whole counts from tying, so one of these three
        // branches is taken for such input.
        if (fSourceTransistor > fSinkTransistor && fSourceTransistor > fRelay)
        {
            strDominantDigitalOutputType = "source transistor";
        }
        else if (fSinkTransistor > fSourceTransistor && fSinkTransistor > fRelay)
        {
            strDominantDigitalOutputType = "sink transistor";
        }
        else if (fRelay > fSourceTransistor && fRelay > fSinkTransistor)
        {
            strDominantDigitalOutputType = "relay";

        }
        else
        {
            UnityEngine.Debug.LogError("Dominant output type failure.");

        }
        return strDominantDigitalOutputType;
    }

    #endregion
}
