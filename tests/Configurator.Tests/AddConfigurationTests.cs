/*
 * Tests drive the program through the player's typed commands and check the printed screen text.
 * Each test builds a new App, opens "Add configuration" with btnAddConfig, picks a path by the
 * N-th ButtonList or ButtonAssistant, and finally checks which parts the main view lists. Screen
 * lines are matched in the player's format: type, name, quoted text, "disabled", and "[i]*" before
 * the selected item.
 */
using System.Text.RegularExpressions;

namespace Configurator.Tests;

/// <summary>
/// Adding a configuration from the main view's "Add configuration": family list, assistant, wizard, cross reference.
/// </summary>
public class AddConfigurationTests
{
    [Fact]
    public void FamilyListAddsTheChosenController()
    {
        App app = new App();

        // The list shows data items as Name="value" pairs, and OK stays disabled while no
        // controller is selected.
        string list = app.Do("click btnAddConfig", "click ButtonList 1", "show");
        Assert.Contains("Identifier=\"TM221C16T\" Supplyvoltage=\"24 Vdc\"", list);
        Assert.Contains("Button btnOK \"OK\" disabled", list);

        // Select counts items from 0, so ControllerList 1 is the second row.
        app.Do("select ControllerList 1", "click btnOK");
        // Doubleclick selects item 0 and then double-clicks it, so the third family adds its
        // controller without OK.
        app.Do("click btnAddConfig", "click ButtonList 3", "doubleclick ControllerList 0");

        string screen = app.Show();
        Assert.Equal(new[] { "TM221C16T x1", "TM241C24R x1" }, App.Parts(screen));
        // The \r?\n lets the pattern match either line ending.
        Assert.Equal(2, Regex.Matches(screen, "UIConfiguration\\r?\\n").Count);
        Assert.DoesNotContain("UIListWindow", screen);
    }

    [Fact]
    public void AssistantNarrowsTheCombosToOneController()
    {
        App app = new App();
        app.Do("click btnAddConfig", "click ButtonAssistant 1", "select combo1Box 1");

        string screen = app.Do("select combo4Box 1", "show");
        Assert.Contains("TextBlock GroupName \"Modicon M221 (TM221CE16T)\"", screen);
        // The disabled combo2Box holds a single item, already selected, so the earlier choices
        // leave no other value.
        Assert.Matches("ComboBox combo2Box disabled\\r?\\n\\s*\\[0\\]\\* ComboBoxItem \"9 inputs, 7 source transistor outputs\"\\r?\\n\\s*TextBlock", screen);

        Assert.Equal(new[] { "TM221CE16T x1" }, App.Parts(app.Do("click btnOK", "show")));
    }

    [Fact]
    public void WizardInsertsControllerCartridgeAndModulesOfTheChosenFamily()
    {
        App app = new App();
        // Back leads from page 1 to the start of "Add configuration"
        Assert.Contains("WindowTitle \"Add configuration\"", app.Do("click btnAddConfig", "click ButtonAssistant 6", "click btnBack", "show"));
        // 20 digital inputs, 2 analog current outputs, one Ethernet port, SoMachine Basic
        app.Do("click ButtonAssistant 6", "type txtValue 20 1", "click btnPlus 9",
            "click btnPlus 9", "select cmbInput 1 1", "select cmbInput 1 9");

        // Profibus is not to be had with SoMachine Basic
        string impossible = app.Do("select cmbInput 1 4", "show");
        Assert.Contains("TextBlock txtInfo \"No controller meets this combination.\"", impossible);
        Assert.Contains("Button btnOK \"Next\" disabled", impossible);

        // Back leads from the families to page 1 as it was
        Assert.Contains("Button btnOK \"Next\"\n", app.Do("select cmbInput 0 4", "click btnOK", "click btnBack", "show").ReplaceLineEndings("\n"));
        string families = app.Do("click btnOK", "show");
        Assert.Contains("Requirements wizard: controller family", families);
        Assert.Equal(new[] { "Modicon M221", "Modicon M221 Book" },
            Regex.Matches(families, "GroupName \"(.*)\"").Select(match => match.Groups[1].Value));

        string screen = app.Do("click ButtonList 1", "show");
        Assert.Equal(new[] { "TM221CE16T x1", "TM3DI16 x1", "TMC2AQ2C x1" }, App.Parts(screen));
        Assert.DoesNotContain("UIListWindow", screen);
    }

    [Fact]
    public void CrossReferenceInsertsTheChosenSubstitution()
    {
        App app = new App();
        string references = app.Do("click btnAddConfig", "click ButtonAssistant 5", "select combo1Box 1", "show");
        Assert.Matches("ComboBox combo2Box\\r?\\n\\s*\\[0\\]\\* \"B-CPU24T\"\\r?\\n\\s*StackPanel", references);

        string table = app.Do("click btnOK", "show");
        // Each \n here is Quote's escape of a newline inside the TextBlock's text, not a line
        // break.
        Assert.Contains("TextBlock \"TM251MESC\\n+ TM3DI16\\n+ TM3DQ8T\"", table);
        // A null value is printed as the bare word null, while strings are quoted.
        Assert.Contains("AttributeColumn=\"Digital inputs 24 Vdc\" SourcePartColumn=\"14\" SubstituteColumn1=null SubstituteColumn2=null SubstituteColumn3=\"14\" SubstituteColumn4=\"16\" SubstituteColumn1Color=null SubstituteColumn2Color=null SubstituteColumn3Color=\"black\" SubstituteColumn4Color=\"green\"", table);
        Assert.Contains("AttributeColumn=\"Width (mm)\" SourcePartColumn=\"125\"", table);

        // Clicks the second visible element named "1".
        string screen = app.Do("click 1 2", "show");
        Assert.Equal(new[] { "TM251MESC x1", "TM3DI16 x1", "TM3DQ8T x1" }, App.Parts(screen));
        Assert.DoesNotContain("UICrossReference", screen);
    }
}
