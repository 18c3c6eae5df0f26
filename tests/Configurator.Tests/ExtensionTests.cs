/*
 * Drives the program only through typed commands, as a user would, and checks the printed screen:
 * the parts list via App.Parts and layout via regular expressions over the printed tree. AddM221
 * and AddTwoIslands build the starting configurations. Each command acts on the window the
 * previous one left open, so the order of commands within and across Do calls matters. The
 * cross-reference test also edits parts in memory through the database before opening the
 * assistant.
 */
using System.Text.RegularExpressions;

namespace Configurator.Tests;

/// <summary>
/// Adding, changing and deleting modules with a configuration's "+" button and its parts' buttons.
/// </summary>
public class ExtensionTests
{
    /// <summary>A TM221C16T configuration from the M221 list, with as many TM3DI8 modules from the TM3 list.</summary>
    private static App AddM221(int nModules = 0)
    {
        App app = new App();
        app.Do("click btnAddConfig", "click ButtonList 1", "select ControllerList 1", "click btnOK");
        for (int i = 0; i < nModules; i++)
        {
            // The double click adds the module without an OK, so each pass leaves the main screen
            // ready for the next "+".
            app.Do("click btnAreaLarge1", "click ButtonList 1", "doubleclick ControllerList 0");
        }
        return app;
    }

    /// <summary>Seven TM3DI8, then the transmitter on the popup's Yes, then a TM3DI16 into the second island.</summary>
    private static App AddTwoIslands()
    {
        App app = AddM221(7);
        // At the island maximum the "+" raises the popup first; its answer comes before the list
        // opens, and index 1 of that list is then added.
        app.Do("click btnAreaLarge1", "click ButtonList 1", "click btnButton2", "doubleclick ControllerList 1");
        return app;
    }

    [Fact]
    public void ListPastTheIslandsMaximumAddsTransmitterReceiverAndCable()
    {
        App app = AddM221(7);

        string ask = app.Do("click btnAreaLarge1", "click ButtonList 1", "show");
        // The eighth "+" asks this question instead of opening the module list.
        Assert.Contains("TextBlock Description \"This island holds the maximum number of TM3 modules. Add a transmitter to start a second island?\"", ask);

        string screen = app.Do("click btnButton2", "doubleclick ControllerList 1", "click btnAnnotations", "show");
        // The transmitter brings its receiver and the VDIP184546050 cable into the parts list.
        Assert.Equal(new[] { "TM221C16T x1", "TM3DI16 x1", "TM3DI8 x7", "TM3XREC1 x1", "TM3XTRA1 x1", "VDIP184546050 x1" }, App.Parts(screen));
        // The cable is drawn at the transmitter in row 1 and again at the receiver in row 2, ahead
        // of the TM3DI16.
        Assert.Matches("Border Cable\\r?\\n\\s*Button btnPart\\r?\\n\\s*Image Image\\r?\\n\\s*TextBlock DeviceName \"TM3XTRA1\"", screen);
        Assert.Matches("ConfigRow2Center\\r?\\n\\s*UIConfigurationPart\\r?\\n\\s*Border Cable\\r?\\n.*\\r?\\n.*\\r?\\n\\s*TextBlock DeviceName \"TM3XREC1\"(\\r?\\n.*){4}DeviceName \"TM3DI16\"", screen);
        // The row counters read 7 of 7 and 1 of 7; \D+ accepts whatever separates the numbers.
        Assert.Matches("Tm3CountRow1 \"7\\D+7\"", screen);
        Assert.Matches("Tm3CountRow2 \"1\\D+7\"", screen);
        // Once the first row is full its "+" is not shown, and the list window has closed after
        // the double click.
        Assert.DoesNotContain("btnAreaLarge1", screen);
        Assert.DoesNotContain("UIListWindow", screen);
    }

    [Fact]
    public void AssistantKeepsItsWindowOpenThenResetsAndGoesBack()
    {
        App app = AddM221();
        // Choosing item 1 in the first box shows TM3DQ8R and an OK button, without the fourth box
        // or the accessory button.
        string guided = app.Do("click btnAreaLarge1", "click ButtonAssistant 1", "select combo1Box 1", "show");
        Assert.Contains("TextBlock GroupName \"Modicon TM3 (TM3DQ8R)\"", guided);
        Assert.Contains("Button btnOK \"OK\"", guided);
        Assert.DoesNotContain("combo4Box", guided);
        Assert.DoesNotContain("text1Btn", guided);

        // With the checkbox ticked, OK adds the module and keeps the assistant open with its
        // button now "Add", so a second module follows.
        string kept = app.Do("click Checkbox", "click btnOK", "select combo2Box 3", "click btnOK", "show");
        Assert.Contains("Button btnOK \"Add\"", kept);
        Assert.Contains("TextBlock WindowTitle \"Module assistant\"", kept);
        Assert.Equal(new[] { "TM221C16T x1", "TM3DQ16T x1", "TM3DQ8R x1" }, App.Parts(kept));

        // Reset returns the first box to item 0 and the default TM3DI8.
        string reset = app.Do("click btnReset", "show");
        Assert.Contains("TextBlock GroupName \"Modicon TM3 (TM3DI8)\"", reset);
        Assert.Contains("[0]* ComboBoxItem \"Digital input module\"", reset);

        string families = app.Do("click btnBack", "show");
        Assert.Contains("TextBlock WindowTitle \"Add module\"", families);
        Assert.DoesNotContain("Module assistant", families);
    }

    [Fact]
    public void CrossReferenceInsertsTheSubstitutionsThatFitTheController()
    {
        App app = AddM221();
        // A-DI16 with five substitutions; B-SM8DQT, vendor B's only module reference, not offered here
        PartsDatabase db = MainWindow.GetDB();
        // These two lists are added to the part in memory before the assistant reads it.
        db.GetPartByIdentifier("A-DI16").Substitutions.AddRange(new[] { new List<string> { "TM3DI16K" }, new List<string> { "TM3DI32K" } });
        // Giving B-SM8DQT a China offer hides it under the current global offer.
        db.GetPartByIdentifier("B-SM8DQT").LocalOffers.Add("offer_china");
        string references = app.Do("click btnAreaLarge1", "click ButtonAssistant 3", "show");
        // Vendor A's references come first, A-DI16 selected.
        Assert.Matches("ComboBox combo2Box\\r?\\n\\s*\\[0\\]\\* \"A-DI16\"\\r?\\n\\s*\\[1\\]  \"A-AI2\"", references);

        // vendor B lists no reference and Next keeps the window
        string none = app.Do("select combo1Box 1", "click btnOK", "show");
        Assert.Matches("ComboBox combo2Box\\r?\\n\\s*StackPanel", none);
        Assert.Contains("Button btnOK \"Next\"", none);

        // the first four of five substitutions fill the table's four columns
        string four = app.Do("select combo1Box 0", "select combo2Box 0", "click btnOK", "show");
        // Five substitutions give four "Use this" buttons, one per column.
        Assert.Equal(4, Regex.Matches(four, "Button 1( disabled)?\\r?\\n").Count);
        Assert.Contains("SourcePartColumn=\"16\" SubstituteColumn1=\"16\" SubstituteColumn2=\"16\" SubstituteColumn3=\"16\" SubstituteColumn4=\"16\"", four);
        // Close and reopen start the assistant over for the next reference.
        app.Do("click btnClose", "click btnAreaLarge1", "click ButtonAssistant 3");

        // TMC4AI2 does not fit an M221: its "Use this" is disabled
        string table = app.Do("select combo2Box 1", "click btnOK", "show");
        Assert.Matches("TextBlock \"A-AI2\"\\r?\\n\\s*TextBlock \"TM3AI4\"\\r?\\n\\s*TextBlock \"TMC2AI2\"\\r?\\n\\s*TextBlock \"TMC4AI2\"", table);
        // The third button, belonging to TMC4AI2, is disabled.
        Assert.Matches("Button 1\\r?\\n.*\\r?\\n\\s*Button 1\\r?\\n.*\\r?\\n\\s*Button 1 disabled", table);

        // The click inserts TMC2AI2 as a cartridge and closes the cross-reference window.
        string screen = app.Do("click 1 2", "show");
        Assert.Equal(new[] { "TM221C16T x1", "TMC2AI2 x1" }, App.Parts(screen));
        Assert.Contains("Function=\"Analog inputs, 12 bit\" Amount=2", screen);
        Assert.DoesNotContain("UICrossReference", screen);
    }

    [Fact]
    public void ChangingTheControllerThenDeletingTheConfiguration()
    {
        App app = AddM221();
        // The accessory button of the controller's change window opens the Accessories window in
        // its place.
        string accessories = app.Do("click btnPart 1", "select combo2Box 0", "select combo6Box 1", "click text1Btn", "show");
        Assert.Contains("TextBlock WindowTitle \"Accessories\"", accessories);
        Assert.DoesNotContain("Change controller", accessories);

        // Two presses of the plus count two cables before OK returns to the change window.
        string guided = app.Do("click btnPlus 2", "click btnPlus 2", "click btnOK", "show");
        Assert.Contains("TextBlock WindowTitle \"Change controller\"", guided);
        Assert.Contains("TextBlock text1Block \"2 x USB programming cable, 3 m\"", guided);

        // The new TM221C16R keeps the cartridge and the two cables.
        string changed = app.Do("click btnOK", "show");
        Assert.Equal(new[] { "TCSXCNAMUM3P x2", "TM221C16R x1", "TMC2AI2 x1" }, App.Parts(changed));
        Assert.Contains("Type=\"\" Function=\"Relay outputs\" Amount=7", changed);
        Assert.Contains("Function=\"Analog inputs, 12 bit\" Amount=2", changed);

        // with two slots, the serial line cartridge leaves the other slot's list and the positions still match
        string twoSlots = app.Do("click btnPart 1", "select combo2Box 3", "select combo7Box 1", "select combo6Box 5", "click btnOK", "show");
        Assert.Equal(new[] { "TCSXCNAMUM3P x2", "TM221C40R x1", "TMC2AI2 x1", "TMC2SL1 x1" }, App.Parts(twoSlots));
        Assert.Contains("Function=\"Serial lines\" Amount=2", twoSlots);

        // a second configuration, both with a second island: each has its own cable
        app.Do("click btnAreaLarge1", "click ButtonList 1", "doubleclick ControllerList 44", "click btnAddConfig", "click ButtonList 3",
            "doubleclick ControllerList 0", "click btnAreaLarge1", "click ButtonList 1", "doubleclick ControllerList 44");
        string ask = app.Do("click btnPart 1", "click btnDelete", "show");
        Assert.Contains("TextBlock WindowTitle \"Delete configuration\"", ask);
        // Button 1 on the delete popup keeps the configuration.
        Assert.Contains("UIConfiguration", app.Do("click btnButton1", "show"));

        // Button 2 deletes the first configuration with its cartridges, island and cable, leaving
        // the TM241C24R with its own.
        string screen = app.Do("click btnDelete", "click btnButton2", "show");
        Assert.Equal(new[] { "TM241C24R x1", "TM3XREC1 x1", "TM3XTRA1 x1", "VDIP184546050 x1" }, App.Parts(screen));
        Assert.Single(Regex.Matches(screen, "UIConfiguration\\r?\\n"));
        Assert.DoesNotContain("TM221C40R", screen);
    }

    [Fact]
    public void ChangingAndDeletingModulesAndTheTransmitterWithItsIsland()
    {
        App app = AddTwoIslands();
        // Clicking a module opens Change module with Delete but without Back or the checkbox.
        string change = app.Do("click btnPart 2", "show");
        Assert.Contains("TextBlock WindowTitle \"Change module\"", change);
        Assert.Contains("Button btnDelete \"Delete\"", change);
        Assert.DoesNotContain("btnBack", change);
        Assert.DoesNotContain("Checkbox", change);

        // The change turns one TM3DI8 into a TM3DI16 and adds a TMAT2MSET accessory.
        string changed = app.Do("select combo2Box 1", "click text1Btn", "click btnPlus 1", "click btnOK", "click btnOK", "show");
        Assert.Equal(new[] { "TM221C16T x1", "TM3DI16 x2", "TM3DI8 x6", "TM3XREC1 x1", "TM3XTRA1 x1", "TMAT2MSET x1", "VDIP184546050 x1" }, App.Parts(changed));

        // Deleting another TM3DI8 leaves five.
        string deleted = app.Do("click btnPart 3", "click btnDelete", "click btnButton2", "show");
        Assert.Contains("TM3DI8 x5", App.Parts(deleted));

        // Part 8 is the transmitter; deleting it asks about the island link.
        string ask = app.Do("click btnPart 8", "click btnDelete", "show");
        Assert.Contains("TextBlock WindowTitle \"Delete island link\"", ask);

        // Confirming removes the receiver, the cable and the second island's TM3DI16; the first
        // row's "+" returns since it is no longer full.
        string screen = app.Do("click btnButton2", "show");
        Assert.Equal(new[] { "TM221C16T x1", "TM3DI16 x1", "TM3DI8 x5", "TMAT2MSET x1" }, App.Parts(screen));
        Assert.DoesNotContain("Island2", screen);
        Assert.Contains("Button btnAreaLarge1 \"+\"", screen);
        Assert.DoesNotContain("UIListWindow", screen);
    }
}
