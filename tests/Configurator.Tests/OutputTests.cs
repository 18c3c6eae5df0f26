/*
 * Drives the program through App with scripted UI commands and checks what it gives out: the text
 * dump of the parts list window, URLs it opens, files written to the Export folder under the data
 * path, mail bodies, info dialogs, annotation sums and statistics rows. The helpers build the
 * commands for a TM221C16T with modules, read and delete a single export file, and decode mailto
 * bodies found in the output. Each test starts a fresh App and chains Do calls, so every command
 * acts on the state the one before it left.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Configurator.Tests;

/// <summary>
/// What the project gives out: parts list window and links, exports and mail, info texts, annotations, statistics.
/// </summary>
public class OutputTests
{
    /// <summary>A TM221C16T from the M221 list, then the TM3 modules of the given rows of the TM3 list.</summary>
    private static string[] AddTM221C16T(params int[] modules)
    {
        // The configuration is added first, then one area/list/double-click triple per module row;
        // AddTM221C16T(1, 1) yields nine commands and adds two TM3DI16, while no rows adds only
        // the controller.
        return new[] { "click btnAddConfig", "click ButtonList 1", "doubleclick ControllerList 1" }
            .Concat(modules.SelectMany(row => new[] { "click btnAreaLarge1", "click ButtonList 1", "doubleclick ControllerList " + row }))
            .ToArray();
    }

    /// <summary>The single file of the export folder with the extension; deleted so the next export stands alone.</summary>
    private static byte[] TakeExport(App app, string extension)
    {
        // Assert.Single fails unless exactly one file with the extension is in the folder, so a
        // file left by an earlier export would break the next call.
        string file = Assert.Single(Directory.GetFiles(Path.Combine(app.DataPath, "Export"), "*" + extension));
        byte[] data = File.ReadAllBytes(file);
        // Deleting keeps the folder ready for the next export and for the empty-folder check at
        // the end of the export test.
        File.Delete(file);
        return data;
    }

    /// <summary>The decoded body of each mail the program opened.</summary>
    private static string[] Mails(string output)
    {
        // Takes the text after "body=" up to the first whitespace and percent-decodes it, so an
        // encoded line break becomes a real newline in the mail assertions; output with no mailto
        // line gives an empty array, which is how "No sends nothing" is checked.
        return Regex.Matches(output, "OpenURL: mailto:\\?body=(\\S*)").Select(match => Uri.UnescapeDataString(match.Groups[1].Value)).ToArray();
    }

    [Fact]
    public void PartsListWindowShowsReferenceNameDescriptionAndQuantity()
    {
        App app = new App();
        app.Do(AddTM221C16T(1, 1));

        string window = app.Do("click btnPartsList", "show");
        // Cutting at UIListWindow keeps the header and row matches inside the parts list window,
        // away from the main view's own PartsList.
        window = window.Substring(window.IndexOf("UIListWindow"));
        Assert.Contains("TextBlock WindowTitle \"Parts list\"", window);
        Assert.Matches("Label RefHeader \"Reference\"\\r?\\n\\s*Label NameHeader \"Name\"\\r?\\n\\s*TextBlock DescHeader \"Description\"\\r?\\n\\s*Label QtyHeader \"Quantity\"", window);
        // Each row is read as quantity, name, description and button text, then reordered to
        // reference|name|description|quantity; the two TM3DI16 come out as one row with quantity
        // 2.
        Assert.Equal(new[]
        {
            "TM221C16T|Modicon M221|9 inputs, 7 source transistor outputs; 1 serial line; Screw terminals|1",
            "TM3DI16|Digital input module|16 digital inputs 24 Vdc; Screw terminals|2"
        }, Regex.Matches(window, "Quantity=(\\d+) Name=\"(.*)\" Description=\"(.*)\"\\r?\\n\\s*Button \\S+ \"(.*)\"")
            .Select(match => match.Groups[4].Value + "|" + match.Groups[2].Value + "|" + match.Groups[3].Value + "|" + match.Groups[1].Value));

        // After Close, the main view's PartsList still holds the controller as item [0].
        Assert.Matches("ListBox PartsList\\r?\\n\\s*\\[0\\]  Identifier=\"TM221C16T\"", app.Do("click btnClose", "show"));
        Assert.DoesNotContain("UIListWindow", app.Show());
    }

    [Fact]
    public void PartLinkOpensItsShopPage()
    {
        App app = new App();
        app.Do(AddTM221C16T(1));

        string output = app.Do("click btnPartsList", "click TM3DI16 2");
        // Trim removes the line ending, so the whole output must be exactly this one URL with the
        // module's reference as prod_id.
        Assert.Equal("OpenURL: http://eshop.example/product.aspx?org=21&dist=276&prod_id=TM3DI16", output.Trim());
    }

    [Fact]
    public void ExportWritesProjectCsvScriptPictureAndMails()
    {
        App app = new App();
        app.Do(AddTM221C16T(1));
        // The comma separator set here is the one the CSV assertion below expects.
        app.Do("click btnOptions", "type txtCSVSeparator ,", "click btnOK");

        // project file: the prompt names it, Yes mails its path
        string prompt = app.Do("click btnExport", "click btnConfig", "show");
        // The project file name carries a generated number, hence the \d+.
        Assert.Matches("TextBlock Description \"project\\d+\\.msx is saved in the export folder\\. Send it by e-mail\\?\"", prompt);
        // btnButton2 answers Yes to the prompt, and exactly one mail must follow.
        string mail = Assert.Single(Mails(app.Do("click btnButton2")));
        // The body is a fixed sentence, a newline, then the file's path under DataPath with
        // forward slashes; Regex.Escape keeps the path's characters literal.
        Assert.Matches("^Attached is a file exported from the Configurator\\.\\n" + Regex.Escape(app.DataPath) + "/Export/project\\d+\\.msx$", mail);
        // TrimStart removes a leading byte order mark character so parsing starts at the XML
        // itself.
        XDocument project = XDocument.Parse(Encoding.UTF8.GetString(TakeExport(app, ".msx")).TrimStart('\uFEFF'));
        // Identifiers come in configuration order: controller, then the module.
        Assert.Equal(new[] { "TM221C16T", "TM3DI16" }, project.Descendants("identifier").Select(element => element.Value));
        // Answering the prompt also closes the export menu.
        Assert.DoesNotContain("UIPopUpButtonListExport", app.Show());

        // parts list as CSV: UTF-8 with BOM, the chosen separator, fields quoted; No sends nothing
        Assert.Empty(Mails(app.Do("click btnExport", "click btnExportParts", "click btnButton1")));
        byte[] csv = TakeExport(app, ".csv");
        // The first three bytes must be the UTF-8 byte order mark, which is why the text check
        // below decodes from offset 3.
        Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, csv.Take(3));
        // The header is unquoted but every field is quoted, so the comma inside the TM221C16T
        // description stays in one field; lines end in \n, and quantity is 1 because only one
        // TM3DI16 was added.
        Assert.Equal("Reference,Name,Description,Quantity\n"
            + "\"TM221C16T\",\"Modicon M221\",\"9 inputs, 7 source transistor outputs; 1 serial line; Screw terminals\",\"1\"\n"
            + "\"TM3DI16\",\"Digital input module\",\"16 digital inputs 24 Vdc; Screw terminals\",\"1\"\n",
            Encoding.UTF8.GetString(csv, 3, csv.Length - 3));

        // SoMachine script
        app.Do("click btnExport", "click btnExportSoMachine", "click btnButton1");
        // The script uses \r\n line endings and puts the extension right after the controller.
        Assert.Contains("add_controller(\"TM221C16T\", \"TM221C16T\")\r\nadd_extension(\"TM3\", \"TM3DI16\", \"TM3DI16\")",
            Encoding.UTF8.GetString(TakeExport(app, ".py")));

        // picture: a PNG of the configurations; afterwards the "+" button is back in the main view
        Assert.Contains("Border FrameBorder", app.Do("click btnExport", "click btnPicture", "show"));
        // btnOK confirms the picture window and btnButton2 says Yes to mailing it.
        mail = Assert.Single(Mails(app.Do("click btnOK", "click btnButton2")));
        Assert.Matches(Regex.Escape(app.DataPath) + "/Export/screen_\\d+\\.png$", mail);
        // A PNG starts with the signature bytes 0x89 'P' 'N' 'G'.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, TakeExport(app, ".png").Take(4));
        string screen = app.Show();
        // Only the text before PartsListTitle is searched, so the "+" must be back in the
        // configuration area, not elsewhere.
        Assert.Matches("Button btnAreaLarge1 \"\\+\"\\r?\\n", screen.Substring(0, screen.IndexOf("PartsListTitle")));
        Assert.DoesNotContain("UIScreenshotWindow", screen);

        // mail parts list: tab separated, no quotes
        Assert.Equal("Reference\tName\tDescription\tQuantity\r\n"
            + "TM221C16T\tModicon M221\t9 inputs, 7 source transistor outputs; 1 serial line; Screw terminals\t1\r\n"
            + "TM3DI16\tDigital input module\t16 digital inputs 24 Vdc; Screw terminals\t1\r\n",
            Assert.Single(Mails(app.Do("click btnExport", "click btnMailParts"))));
        // Mailing the parts list writes no file, and TakeExport removed every earlier export, so
        // the folder ends empty.
        Assert.Empty(Directory.GetFiles(Path.Combine(app.DataPath, "Export")));
    }

    [Fact]
    public void InfoShowsDisclaimerAboutAndInstructions()
    {
        App app = new App();
        // The expected About text uses the version attribute read from the shipped parts database,
        // not a constant.
        string version = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "ExternalData", "partsdb.xml")).Root.Attribute("version").Value;

        Assert.Matches("Button btnDisclaimer \"Disclaimer\"\\r?\\n\\s*Button btnAbout \"About\"\\r?\\n\\s*Button btnInstructions \"Instructions\"",
            app.Do("click btnInfo", "show"));
        string disclaimer = app.Do("click btnDisclaimer", "show");
        // Carriage returns are removed so the title check holds with either line ending.
        Assert.Contains("TextBlock WindowTitle \"Disclaimer\"\n", disclaimer.Replace("\r", ""));
        Assert.Contains("Check every configuration against the product documentation", disclaimer);
        // Opening a text closes the info menu.
        Assert.DoesNotContain("UIPopUpButtonListInfo", disclaimer);

        // btnButton1 closes the open dialog before Info is opened again.
        string about = app.Do("click btnButton1", "click btnInfo", "click btnAbout", "show");
        // The doubled backslash makes the expected dump contain a literal backslash-n, so line
        // breaks show escaped inside the quoted description.
        Assert.Contains("TextBlock Description \"Configurator for PLC hardware\\nApplication version: " + MainWindow.GetAppVersion()
            + "\\nParts database version: " + version + "\"", about);

        string instructions = app.Do("click btnButton1", "click btnInfo", "click btnInstructions", "show");
        Assert.Contains("TextBlock WindowTitle \"Instructions\"", instructions);
        Assert.Contains("then add modules with the + button of the configuration", instructions);
        // Once the last dialog closes, the dump ends with the empty DialogLayer grid.
        Assert.Matches("Grid DialogLayer\\s*$", app.Do("click btnButton1", "show"));
    }

    [Fact]
    public void AnnotationsShowPowerAndWidthSumsPerIsland()
    {
        App app = new App();
        // island 1: TM221C16T, TM3DQ8R, transmitter; island 2: receiver, TM3DI16
        app.Do(AddTM221C16T(7, 44));
        // The second module area of the configuration adds TM3DI16 after the receiver.
        app.Do("click btnAreaLarge2", "click ButtonList 1", "doubleclick ControllerList 1");
        // Annotations are off at first, so no info panels are in the dump.
        Assert.DoesNotContain("ConfigRow1Info", app.Show());

        string screen = app.Do("click btnAnnotations", "show");
        Assert.Equal(new[] { "TM221C16T", "TM3DQ8R", "TM3XTRA1", "TM3XREC1", "TM3DI16" },
            Regex.Matches(screen, "TextBlock DeviceName \"(.*)\"").Select(match => match.Groups[1].Value));
        string[] expected =
        {
            "Row1Info24v: 250 -30 0 = 30 of 250 mA (12 %)", "Row1Info5v: 520 -25 -40 = 65 of 520 mA (12 %)",
            "Row1InfoWidth: 110 23.6 23.6 = 157.2 mm",
            "Row2Info24v: 500 0 = 0 of 500 mA (0 %)", "Row2Info5v: 1140 -40 = 40 of 1140 mA (3 %)",
            "Row2InfoWidth: 21.4 23.6 = 45 mm"
        };
        // Each panel lists its terms as TextBlocks and then a Total, and the terms are joined with
        // spaces; worked: 5 V on island 1 is 520 supply with 25 and 40 drawn, 65 of 520 mA, 12.5 %
        // shown as 12 %, and 40 of 1140 mA, about 3.5 %, shows 3 %; width on island 2 is 21.4 +
        // 23.6 = 45 mm.
        Assert.Equal(expected, Regex.Matches(screen, "StackPanel Config(Row\\dInfo\\w+)Panel((?:\\r?\\n\\s*TextBlock \"[^\"]*\")*)\\r?\\n\\s*TextBlock \\w+Total \"(.*)\"")
            .Select(match => match.Groups[1].Value + ": " + string.Join(" ", Regex.Matches(match.Groups[2].Value, "\"(.*)\"").Select(value => value.Groups[1].Value)) + " = " + match.Groups[3].Value));
        // Each island counts one TM3 module out of 7; the transmitter and receiver do not count.
        Assert.Contains("TextBlock Tm3CountRow1 \"1 / 7\"", screen);
        Assert.Contains("TextBlock Tm3CountRow2 \"1 / 7\"", screen);

        // A second click turns annotations off and every annotation element disappears.
        screen = app.Do("click btnAnnotations", "show");
        Assert.DoesNotContain("ConfigRow1Info", screen);
        Assert.DoesNotContain("ConfigRow2Info", screen);
        Assert.DoesNotContain("Tm3Count", screen);
        Assert.DoesNotContain("DeviceName", screen);
    }

    [Fact]
    public void StatisticsCountConnectionsPerConfigurationAndInTotal()
    {
        App app = new App();
        app.Do(AddTM221C16T(1));
        // This list row is the TM241C24R that the statistics show.
        app.Do("click btnAddConfig", "click ButtonList 3", "doubleclick ControllerList 0");

        // Rows read type|function|amount|bold, with the type only on a configuration's first row;
        // totals add per function, e.g. 25 + 14 = 39 inputs, 7 + 4 = 11 transistor outputs, 1 + 2
        // = 3 serial lines, and TM221C16T's 25 inputs are its 9 plus the TM3DI16's 16.
        Assert.Equal(new[]
        {
            "TM221C16T|Digital inputs 24 Vdc|25|Normal", "|Source transistor outputs|7|Normal",
            "|Analog inputs 0-10 V, 12 bit|2|Normal", "|Serial lines|1|Normal",
            "TM241C24R|Digital inputs 24 Vdc|14|Normal", "|Relay outputs|6|Normal", "|Source transistor outputs|4|Normal",
            "|Serial lines|2|Normal",
            "Total|Digital inputs 24 Vdc|39|ExtraBold", "|Source transistor outputs|11|ExtraBold",
            "|Analog inputs 0-10 V, 12 bit|2|ExtraBold", "|Serial lines|3|ExtraBold", "|Relay outputs|6|ExtraBold"
        }, Regex.Matches(app.Show(), "Type=\"(.*)\" Function=\"(.*)\" Amount=(\\d+) Bold=(\\w+)")
            .Select(match => string.Join("|", match.Groups.Values.Skip(1).Select(group => group.Value))));
    }

    [Fact]
    public void SoMachineScriptSetsUpEachPartOnceAndAddsEveryConfiguration()
    {
        App app = new App();
        // Builds the project through the model directly instead of UI commands.
        Project project = MainWindow.GetInstance().GetProject();
        Configuration m221 = project.GetConfiguration(project.AddConfiguration("TM221C16T"));
        // XYZC is a cartridge the database does not know.
        m221.GetController().ChangeCartridges(new List<string> { "TMC2AI2", "XYZC" });
        m221.AddPart("TM3DI16");
        m221.AddPart("TM2DDI8DT");
        m221.AddPart("TM3DI16");
        Configuration m251 = project.GetConfiguration(project.AddConfiguration("TM251MESE"));
        m251.AddPart("TM4ES4");
        m251.AddPart("TM3DI16");
        // XYZ999 is a controller the database does not know.
        project.AddConfiguration("XYZ999");
        project.SaveAsSoMachineScript("plant.py", true);

        string script = File.ReadAllText(Path.Combine(app.DataPath, "Export", "plant.py"));
        // Each distinct identifier gets one setup_device line, TM3DI16 once though added three
        // times, and unknown ones get None for both values; each configuration then opens with
        // init_configuration and ends with a blank line.
        Assert.Equal(MainWindow.GetSoMachineDB().GetHeader().Replace("\n", "\r\n") + "\r\n"
            + "setup_device(\"TM221C16T\", 4096, \"0C02\")\r\n"
            + "setup_device(\"TMC2AI2\", 4100, \"0E4B\")\r\n"
            + "setup_device(\"XYZC\", None, None)\r\n"
            + "setup_device(\"TM3DI16\", 4097, \"0D19\")\r\n"
            + "setup_device(\"TM2DDI8DT\", 4098, \"0D48\")\r\n"
            + "setup_device(\"TM4ES4\", 4099, \"0D46\")\r\n"
            + "setup_device(\"TM251MESE\", 4096, \"0C15\")\r\n"
            + "setup_device(\"XYZ999\", None, None)\r\n"
            + "\r\n"
            // TM2 modules stand after the TM3 modules, TM4 modules before the controller; the controller is added first
            + "init_configuration()\r\nadd_controller(\"TM221C16T\", \"TM221C16T\")\r\nadd_cartridge(\"TMC2AI2\", \"TMC2AI2\")\r\nadd_cartridge(\"XYZC\", \"XYZC\")\r\n"
            + "add_extension(\"TM3\", \"TM3DI16\", \"TM3DI16\")\r\nadd_extension(\"TM3\", \"TM3DI16\", \"TM3DI16\")\r\n"
            + "add_extension(\"TM2\", \"TM2DDI8DT\", \"TM2DDI8DT\")\r\n\r\n"
            + "init_configuration()\r\nadd_controller(\"TM251MESE\", \"TM251MESE\")\r\n"
            + "add_extension(\"TM4\", \"TM4ES4\", \"TM4ES4\")\r\nadd_extension(\"TM3\", \"TM3DI16\", \"TM3DI16\")\r\n\r\n"
            + "init_configuration()\r\nadd_controller(\"XYZ999\", \"XYZ999\")\r\n\r\n", script);
    }
}
