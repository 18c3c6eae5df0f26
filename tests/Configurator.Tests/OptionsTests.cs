/*
 * Both tests work the options window by commands, then check the screen and MainWindow's getters.
 * The first sets Chinese, the China offer, imperial units and a separator, keeps them with OK and
 * restarts on the same data folder to see them persist; changes then dropped with Close return the
 * stored values. The second checks that the China offer reverts to global when English returns and
 * that the reset button restores the separator.
 */
namespace Configurator.Tests;

/// <summary>
/// The options window: language, offer, unit system and CSV separator; OK keeps them, Close restores them.
/// </summary>
public class OptionsTests
{
    [Fact]
    public void OptionsChangeTextsOfferUnitsAndSeparatorAndOkKeepsThem()
    {
        App app = new App();
        app.Do("click btnAddConfig", "click ButtonList 1", "doubleclick ControllerList 0", "click btnAnnotations");
        // Under the default global offer the M221 list lacks TM221C16RG.
        Assert.DoesNotContain("TM221C16RG", app.Do("click btnAddConfig", "click ButtonList 1", "show", "click btnClose"));

        // Typing "|x" leaves "|" in the box.
        string options = app.Do("click btnOptions", "select cmbLanguage 1", "select cmbInput 1 1", "select cmbInput 1 2",
            "type txtCSVSeparator |x", "show");
        Assert.Contains("Button btnNew \"新建\"", options);
        Assert.Contains("TextBlock WindowTitle \"选项\"", options);
        Assert.Contains("TextBox txtCSVSeparator \"|\"", options);

        string screen = app.Do("click btnOK", "show");
        Assert.DoesNotContain("UIOptionsWindow", screen);
        // Imperial units print the row width in inches.
        Assert.Contains("TextBlock ConfigRow1InfoWidthTotal \"4.33 in\"", screen);
        Assert.Contains("Description=\"9 路输入，7 路继电器输出；1 个串行口；螺钉端子\"", screen);
        Assert.Contains("Identifier=\"TM221C16RG\"", app.Do("click btnAddConfig", "click ButtonList 1", "show"));

        // OK keeps them across a restart; Close restores them
        app = app.Restart();
        Assert.Contains("Button btnNew \"新建\"", app.Show());
        string kept = app.Do("click btnOptions", "show");
        Assert.Matches("\\[1\\]\\* Id=\"1\" PropertyName=\"中文 \\(zh-CN\\)\"", kept);
        Assert.Contains("[1]* \"中国\"", kept);
        Assert.Contains("[1]* \"英制 (in)\"", kept);
        Assert.Contains("TextBox txtCSVSeparator \"|\"", kept);

        Assert.Contains("Button btnNew \"New\"", app.Do("select cmbLanguage 0", "select cmbInput 1 2", "type txtCSVSeparator ,", "show"));
        // Close discards the English, global and comma choices; the getters still return the
        // imperial unit and "|".
        string restored = app.Do("click btnClose", "show");
        Assert.DoesNotContain("UIOptionsWindow", restored);
        Assert.Empty(MainWindow.oScrollViewerList.ScrollViewerList);
        Assert.Contains("Button btnNew \"新建\"", restored);
        Assert.Equal("unit_imperial", MainWindow.GetInstance().GetUnitSystem());
        Assert.Equal("|", MainWindow.GetInstance().GetCSVSeparator());
        Assert.Contains("TextBox txtCSVSeparator \"|\"", app.Do("click btnOptions", "show"));
    }

    [Fact]
    public void ChinaOfferOnlyWithChineseAndResetRestoresTheSeparator()
    {
        App app = new App();
        string english = app.Do("click btnOptions", "show");
        // In English only "Global" is listed in the offer box.
        Assert.Matches("ComboBox cmbInput\\r?\\n\\s*\\[0\\]\\* \"Global\"\\r?\\n\\s*UIComboboxInput", english);

        // back to English, the China offer falls back to the global one
        string back = app.Do("select cmbLanguage 1", "select cmbInput 1 1", "select cmbLanguage 0", "show");
        Assert.Matches("ComboBox cmbInput\\r?\\n\\s*\\[0\\]\\* \"Global\"\\r?\\n\\s*UIComboboxInput", back);
        Assert.Equal("offer_global", MainWindow.GetInstance().GetOffer());

        // Reset replaces "#" with ";", and OK stores it.
        Assert.Contains("TextBox txtCSVSeparator \";\"", app.Do("type txtCSVSeparator #", "click btnCSVReset", "show"));
        app.Do("click btnOK");
        Assert.Equal(";", MainWindow.GetInstance().GetCSVSeparator());
    }
}
