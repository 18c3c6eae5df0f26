/*
 * Tests the wizard by turning a short "key=value" string into a full settings dictionary, asking
 * the program's ConfigurationBuilder for configurations and reading back the inserted parts as one
 * string. The constructor starts a fresh App before every test, so the builder and project reached
 * through MainWindow.GetInstance belong to that start. Insert must call CreateConfigurations
 * before IsConfigurationsAvailable and InsertConfiguration. It also clears the project with New so
 * that configuration 0 is the one just inserted. The expected strings list parts island by island,
 * each part followed by its cartridges.
 */
namespace Configurator.Tests;

/// <summary>
/// The requirements wizard's rules: which controllers meet the values, and which modules and cartridges they get.
/// </summary>
public class ConfigurationBuilderTests
{
    /// <summary>
    /// The keys Insert fills with zero, so a test names only the values it sets; the "_G" keys
    /// carry module counts, as TM3SAC5R_G=8 yields eight TM3SAC5R below.
    /// </summary>
    private static readonly string[] s_Keys =
    {
        "logic_inputs_24Vdc", "logic_inputs_120Vac", "logic_outputs_relay", "logic_outputs_transistor_source",
        "logic_outputs_transistor_sink", "analog_inputs_current", "analog_inputs_voltage", "analog_inputs_temperature",
        "analog_outputs_current", "analog_outputs_voltage", "TM3SAC5R_G", "TM3SAF5R_G", "TM3SAFL5R_G", "TM3SAK6R_G",
        "ethernet_network_ports", "serial_lines", "fieldbus", "profibus", "tesys_motor_starters",
        "high_speed_counters_fast_inputs", "pulse_train_outputs_fast_outputs", "controller_supply_voltage",
        "preferred_connector_style", "programming_environment"
    };

    /// <summary>The program started: the builder reads the parts database, the configurations go into its project.</summary>
    public ConfigurationBuilderTests()
    {
        // The instance is not kept: the tests reach the started program through
        // MainWindow.GetInstance, and the assembly runs tests one at a time.
        new App();
    }

    /// <summary>
    /// The configuration the wizard inserts for the family ("-" when none meets the values):
    /// its parts, each controller followed by its cartridges.
    /// </summary>
    private static string Insert(string family, string values)
    {
        // A key missing from s_Keys is still added by the indexer below, since it assigns rather
        // than looks up.
        Dictionary<string, int> settings = s_Keys.ToDictionary(key => key, key => 0);
        foreach (string value in values.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            // "serial_lines=2" sets serial_lines to 2; a token without '=' throws
            // IndexOutOfRangeException and a non-number throws FormatException.
            settings[value.Split('=')[0]] = int.Parse(value.Split('=')[1]);
        }
        ConfigurationBuilder builder = MainWindow.GetInstance().GetConfigBuilder();
        // Availability and insertion both read the configurations built here, so this call comes
        // first for every family checked.
        builder.CreateConfigurations(settings);
        if (!builder.IsConfigurationsAvailable(family))
        {
            return "-";
        }
        Project project = MainWindow.GetInstance().GetProject();
        // Without New, configuration 0 would be one inserted by an earlier call in the same test.
        project.New();
        builder.InsertConfiguration(family);
        // Islands are flattened in order, and Prepend puts each identifier before its cartridges,
        // giving e.g. "TM221C16T TMC2SL1".
        return string.Join(" ", project.GetConfiguration(0).GetIslands().SelectMany(island => island)
            .SelectMany(part => part.GetCartridges().Prepend(part.GetIdentifier())));
    }

    [Fact]
    public void CommunicationNeedsFilterControllersAndAddModules()
    {
        // Port needs step up: M221 meets one port but not two, M241 adds a TM4ES4 ahead of its
        // controller for two, M251 meets two alone and adds TM4ES4 for three.
        Assert.Equal("TM221CE16T", Insert("M221", "ethernet_network_ports=1"));
        Assert.Equal("-", Insert("M221", "ethernet_network_ports=2"));
        Assert.Equal("TM4ES4 TM241C24T", Insert("M241", "ethernet_network_ports=2"));
        Assert.Equal("TM251MESE", Insert("M251", "ethernet_network_ports=2"));
        Assert.Equal("TM4ES4 TM251MESE", Insert("M251", "ethernet_network_ports=3"));

        // The second serial line comes as a TMC2SL1 cartridge on the M221; M251 has no way to
        // reach two.
        Assert.Equal("TM221C16T TMC2SL1", Insert("M221", "serial_lines=2"));
        Assert.Equal("-", Insert("M251", "serial_lines=2"));

        // A fieldbus is met by a dedicated controller variant (TM241CEC24T, TM251MESC); two
        // fieldbuses pass only on M251.
        Assert.Equal("-", Insert("M221", "fieldbus=1"));
        Assert.Equal("TM241CEC24T", Insert("M241", "fieldbus=1"));
        Assert.Equal("TM251MESC", Insert("M251", "fieldbus=1"));
        Assert.Equal("-", Insert("M241", "fieldbus=2"));
        Assert.Equal("TM251MESE", Insert("M251", "fieldbus=2"));

        Assert.Equal("-", Insert("M221", "profibus=1"));
        Assert.Equal("TM4PDPS1 TM241C24T", Insert("M241", "profibus=1"));
        // the TM4 module comes along with a second island
        Assert.Equal("TM4ES4 TM241C24T" + string.Concat(Enumerable.Repeat(" TM3SAC5R", 7)) + " TM3XTRA1 TM3XREC1 TM3SAC5R",
            Insert("M241", "ethernet_network_ports=2 TM3SAC5R_G=8"));
    }

    [Fact]
    public void FastIoSupplyAndEnvironmentFilterControllers()
    {
        // One fast counter fits the M221, two need the M241.
        Assert.Equal("TM221C16T", Insert("M221", "high_speed_counters_fast_inputs=1"));
        Assert.Equal("-", Insert("M221", "high_speed_counters_fast_inputs=2"));
        Assert.Equal("TM241C24T", Insert("M241", "high_speed_counters_fast_inputs=2"));
        // relay controllers have no fast outputs: the relays come as a module
        Assert.Equal("TM221C16T TM3DQ8R", Insert("M221", "pulse_train_outputs_fast_outputs=1 logic_outputs_relay=8"));

        Assert.Equal("TM221C16T", Insert("M221", "controller_supply_voltage=1"));
        // The supply voltage value alone switches the M221 from the T to the R variant.
        Assert.Equal("TM221C16R", Insert("M221", "controller_supply_voltage=2"));

        // Environment 1 excludes M241 and environment 2 excludes M221, so each value admits one
        // family here.
        Assert.Equal("-", Insert("M241", "programming_environment=1"));
        Assert.Equal("-", Insert("M221", "programming_environment=2"));
        Assert.Equal("TM241C24T", Insert("M241", "programming_environment=2"));
    }

    [Fact]
    public void ConnectorStyleChoosesBookControllerAndModuleVariants()
    {
        // In the book family the connector style picks the controller variant: 2 gives the G
        // suffix, 3 gives TM221M32TK even with no I/O asked.
        Assert.Equal("TM221M16R", Insert("M221 book", "logic_outputs_relay=8"));
        Assert.Equal("TM221M16RG", Insert("M221 book", "preferred_connector_style=2 logic_outputs_relay=8"));
        Assert.Equal("TM221M32TK", Insert("M221 book", "preferred_connector_style=3"));

        // Twelve inputs exceed the base controller's on-board ones, so a TM3DI8 is added;
        // connector style 2 and 3 switch it to TM3DI8G and TM3DI16K.
        Assert.Equal("TM221C16T TM3DI8", Insert("M221", "logic_inputs_24Vdc=12"));
        Assert.Equal("TM221C16T TM3DI8G", Insert("M221", "preferred_connector_style=2 logic_inputs_24Vdc=12"));
        Assert.Equal("TM221C16T TM3DI16K", Insert("M221", "preferred_connector_style=3 logic_inputs_24Vdc=12"));
    }

    [Fact]
    public void BestIoMatchIsFilledUpWithModulesWithinTheBusLimit()
    {
        // Thirty inputs are met by a single TM3DI32K rather than several smaller modules.
        Assert.Equal("TM221C16T TM3DI32K", Insert("M221", "logic_inputs_24Vdc=30"));
        Assert.Equal("TM221C16U", Insert("M221", "logic_outputs_transistor_sink=3"));
        // Twenty relay outputs pick TM221C40R and top it up with TM3DQ8R; forty add TM3DQ16R
        // first, then TM3DQ8R.
        Assert.Equal("TM221C40R TM3DQ8R", Insert("M221", "logic_outputs_relay=20"));
        Assert.Equal("TM221C40R TM3DQ16R TM3DQ8R", Insert("M221", "logic_outputs_relay=40"));
        Assert.Equal("TM221C16T TM3DI8A", Insert("M221", "logic_inputs_120Vac=3"));
        // Five motor starters take two TM3XTYS4.
        Assert.Equal("TM221C16T TM3XTYS4 TM3XTYS4", Insert("M221", "tesys_motor_starters=5"));
        Assert.Equal("TM221C16T TM3TI4 TM3AI8", Insert("M221", "analog_inputs_temperature=4 analog_inputs_voltage=5"));

        // past seven modules a transmitter opens the second island; past fourteen no controller fits
        Assert.Equal("TM221C16T" + string.Concat(Enumerable.Repeat(" TM3SAC5R", 7)) + " TM3XTRA1 TM3XREC1 TM3SAC5R",
            Insert("M221", "TM3SAC5R_G=8"));
        // Fifteen modules exceed seven per island in two islands.
        Assert.Equal("-", Insert("M221", "TM3SAC5R_G=15"));
    }

    [Fact]
    public void CartridgesAreFilledWhileSlotsAreFree()
    {
        // Analog outputs go into the controller's free slot as cartridges: TMC2 types for M221,
        // TMC4 types for M241.
        Assert.Equal("TM221C16T TMC2AQ2C", Insert("M221", "analog_outputs_current=2"));
        Assert.Equal("TM221C16T TMC2AQ2V", Insert("M221", "analog_outputs_voltage=2"));
        Assert.Equal("TM241C24T TMC4AQ2", Insert("M241", "analog_outputs_current=2"));
        Assert.Equal("TM241C24T TMC4TI2", Insert("M241", "analog_inputs_temperature=2"));
        // one current input cartridge also serves the voltage input the on-board ones lack
        Assert.Equal("TM221C40R TMC2AI2", Insert("M221", "logic_outputs_relay=16 analog_inputs_current=1 analog_inputs_voltage=3"));
        Assert.Equal("TM221C40R TMC2AI2 TMC2AQ2C", Insert("M221", "logic_outputs_relay=16 analog_inputs_current=2 analog_outputs_current=2"));

        // too few slots: modules instead of cartridges
        Assert.Equal("TM221C16T TM3AI4 TM3AQ2", Insert("M221", "analog_inputs_current=2 analog_outputs_current=2"));
        // The serial cartridge takes the slot, so the analog outputs fall back to the TM3AQ2
        // module.
        Assert.Equal("TM221C16T TMC2SL1 TM3AQ2", Insert("M221", "serial_lines=2 analog_outputs_current=2"));
    }
}
