/*
 * Exercises Configuration's island rules directly through the project, and the parts database's
 * compatibility and offer filters, checking the screen through App where a message or window
 * matters. The Ids overloads turn an island or a list of DBPart into identifier arrays for
 * comparison. AddConfiguration adds and selects a configuration, so later AddPart and
 * AddPartToCurrentConfig calls reach it. XElement wraps the Save output so that a new
 * Configuration can Load it back.
 */
using System.Xml.Linq;

namespace Configurator.Tests;

/// <summary>
/// The island rules of a configuration and the parts database's compatibility and local-offer filters.
/// </summary>
public class ConfigurationRulesTests
{
    /// <summary>
    /// Island 0 holds the controller; island 1 exists only once a transmitter was added.
    /// </summary>
    private static string[] Ids(Configuration config, int island)
    {
        return config.GetIslands()[island].Select(part => part.GetIdentifier()).ToArray();
    }

    private static string[] Ids(IEnumerable<DBPart> parts)
    {
        return parts.Select(part => part.Identifier).ToArray();
    }

    /// <summary>A new configuration with this controller, made the current one.</summary>
    private static Configuration AddConfiguration(string strController)
    {
        Project project = MainWindow.GetInstance().GetProject();
        // AddConfiguration returns the new index; making it current is what lets
        // GetCurrentConfiguration and AddPartToCurrentConfig reach it.
        project.SetCurrentConfigIndex(project.AddConfiguration(strController));
        return project.GetCurrentConfiguration();
    }

    [Fact]
    public void TransmitterOpensASecondIslandOfSevenTm3Modules()
    {
        App app = new App();
        Configuration config = AddConfiguration("TM221C16T");
        for (int i = 0; i < 7; i++)
        {
            config.AddPart("TM3DI8");
        }
        // Seven TM3 modules fill the first island.
        Assert.False(config.IsTm3InsertionPossible());

        config.AddPart("TM3XTRA1");
        // The transmitter creates island 1 with its receiver first and makes it the current
        // island, so the next modules go there.
        Assert.Equal(new[] { "TM3XREC1" }, Ids(config, 1));
        Assert.Equal(1, config.GetCurrentIslandIndex());
        Assert.True(config.IsTm3InsertionPossible());

        // AddPart returns null when it refuses a part, and the refusal appears as a message on the
        // screen.
        Assert.Null(config.AddPart("TM3XTRA1"));
        Assert.Contains("The second island cannot take another transmitter.", app.Show());

        for (int i = 0; i < 7; i++)
        {
            config.AddPart("TM3DI16");
        }
        Assert.False(config.IsTm3InsertionPossible());

        // a slot freed in the full first island takes the next module, before the transmitter
        config.RemoveExtension(config.GetIslands()[0][1]);
        config.AddPart("TM3AI4");
        Assert.Equal(new[] { "TM221C16T", "TM3DI8", "TM3DI8", "TM3DI8", "TM3DI8", "TM3DI8", "TM3DI8", "TM3AI4", "TM3XTRA1" }, Ids(config, 0));
        // The receiver plus seven TM3DI16 make eight parts.
        Assert.Equal(8, Ids(config, 1).Length);

        // loaded again, the transmitter brings its receiver back
        Configuration copy = new Configuration();
        // Init runs before Load, and the Save output is wrapped in a "configuration" element for
        // Load to read.
        copy.Init();
        copy.Load(new XElement("configuration", config.Save()));
        Assert.Equal(Ids(config, 0), Ids(copy, 0));
        Assert.Equal(Ids(config, 1), Ids(copy, 1));

        // the second island offers neither TM2 nor (for an M221) TM4, and no more TM3 past both maxima
        string families = app.Do("click btnButton1", "click btnAreaLarge2", "show");
        Assert.Contains("GroupName \"Modicon TM3\"", families);
        Assert.DoesNotContain("GroupName \"Modicon TM2\"", families);
        Assert.DoesNotContain("GroupName \"Modicon TM4\"", families);
        Assert.Contains("No more TM3 modules can be added to this configuration.", app.Do("click ButtonList 1", "show"));
    }

    [Fact]
    public void Tm4GoesFirstOnlyOnceAndTm3GoesBeforeTm2()
    {
        App app = new App();
        Configuration config = AddConfiguration("TM241C24R");
        config.AddPart("TM2DRA8RT");
        config.AddPart("TM3DI8");
        config.AddPart("TM4ES4");
        // The order is set by family, not by adding order: TM4 ahead of the controller, TM3 after
        // it, TM2 last.
        Assert.Equal(new[] { "TM4ES4", "TM241C24R", "TM3DI8", "TM2DRA8RT" }, Ids(config, 0));

        Assert.Null(config.AddPart("TM4ES4"));
        Assert.Equal(1, config.GetTm4Count());
        string screen = app.Do("click btnAnnotations", "show");
        Assert.Contains("This controller takes only one TM4 module.", screen);
        // The regular expression checks TM4ES4 alone in the left cell of row 1 and the other
        // three, in this order, in the center cell.
        Assert.Matches("ConfigRow1Left\\r?\\n\\s*UIConfigurationPart(\\r?\\n.*){3}\"TM4ES4\"\\r?\\n\\s*StackPanel ConfigRow1Center"
            + "(\\r?\\n.*){4}\"TM241C24R\"(\\r?\\n.*){4}\"TM3DI8\"(\\r?\\n.*){4}\"TM2DRA8RT\"", screen);

        // TM2 modules take TM3 slots; with one in the island, no transmitter is offered at the maximum
        for (int i = 0; i < 5; i++)
        {
            // TM3DI8, TM2DRA8RT and these five TM3DQ8T make seven, the island maximum.
            config.AddPart("TM3DQ8T");
        }
        string full = app.Do("click btnButton1", "click btnAreaLarge1", "click ButtonAssistant 1", "show");
        Assert.Contains("No more TM3 modules can be added to this configuration.", full);
        Assert.DoesNotContain("Add a transmitter", full);

        // once the current configuration is removed, a part has none to go to
        Project project = MainWindow.GetInstance().GetProject();
        project.RemoveCurrentConfiguration();
        // With no current configuration the part is dropped, and the screen lists no parts at all.
        project.AddPartToCurrentConfig("TM3DI8");
        Assert.Empty(App.Parts(app.Show()));
    }

    [Fact]
    public void PartsDatabaseFiltersByCompatibilityAndLocalOffer()
    {
        new App();
        PartsDatabase db = MainWindow.GetDB();

        // Cartridge lists follow the controller family: TMC2 types for TM221C16T, TMC4 types for
        // TM241C24R.
        Assert.Equal(new[] { "TMC2AI2", "TMC2TI2", "TMC2AQ2V", "TMC2AQ2C", "TMC2SL1" }, Ids(db.GetAllCompatibleObjectsOfType("TM221C16T", "cartridge")));
        Assert.Equal(new[] { "TMC4AI2", "TMC4TI2", "TMC4AQ2" }, Ids(db.GetAllCompatibleObjectsOfType("TM241C24R", "cartridge")));
        Assert.DoesNotContain("TM4ES4", Ids(db.GetAllCompatibleObjectsOfType("TM221C16T", "extension")));
        Assert.Contains("TM4ES4", Ids(db.GetAllCompatibleObjectsOfType("TM241C24R", "extension")));

        // families and identifiers are included, identifiers excluded
        Assert.Equal(new[] { "TMASD1", "TCSXCNAMUM3P", "TMAT2PSET" }, Ids(db.GetAllCompatibleObjectsOfType("TM221C16T", "accessory")));
        Assert.Equal(new[] { "TMASD1", "TCSXCNAMUM3P", "TWDFCW30K" }, Ids(db.GetAllCompatibleObjectsOfType("TM221M32TK", "accessory")));
        Assert.Equal(new[] { "TMAT2MSET" }, Ids(db.GetAllCompatibleAccessoriesForExtension("TM3DI8")));
        Assert.Equal(new[] { "TWDFCW30K" }, Ids(db.GetAllCompatibleAccessoriesForExtension("TM3DI16K")));
        // The transmitter has no compatible accessory and yields an empty list.
        Assert.Empty(db.GetAllCompatibleAccessoriesForExtension("TM3XTRA1"));
        Assert.Equal(new[] { "TM2XMTGB" }, Ids(db.GetAllCompatibleAccessoriesForExtension("TM2DDI8DT")));

        // a part with local offers is there only for those offers; one without is there for all
        string[] m221Global = Ids(db.FilterControllersByLocalOffer(db.GetAllControllerOfFamily("M221"), "offer_global"));
        string[] m221China = Ids(db.FilterControllersByLocalOffer(db.GetAllControllerOfFamily("M221"), "offer_china"));
        Assert.DoesNotContain("TM221C16RG", m221Global);
        Assert.Contains("TM221C16RG", m221China);
        // The China list equals the global list with TM221C16RG added, in the same order.
        Assert.Equal(m221Global, m221China.Where(id => id != "TM221C16RG"));
        Assert.Equal(new[] { "TM2DDI8DT", "TM2DRA8RT" }, Ids(db.FilterExtensionsByLocalOffer(db.GetAllExtensionOfFamily("TM2"), "offer_global")));
        Assert.Equal(new[] { "TM2DDI8DT" }, Ids(db.FilterExtensionsByLocalOffer(db.GetAllExtensionOfFamily("TM2"), "offer_china")));

        // GetPartByIdentifier follows the offer set through SetOffer: TM221C16RG appears under the
        // China offer and TM2DRA8RT disappears.
        Assert.Null(db.GetPartByIdentifier("TM221C16RG"));
        MainWindow.GetInstance().SetOffer("offer_china");
        Assert.NotNull(db.GetPartByIdentifier("TM221C16RG"));
        Assert.Null(db.GetPartByIdentifier("TM2DRA8RT"));
    }
}
