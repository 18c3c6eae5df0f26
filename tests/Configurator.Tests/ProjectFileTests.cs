/*
 * Tests projects as files: saving through the file window with name checks, the overwrite prompt
 * and deleting from the list, opening files that hold unknown parts, starting a new project,
 * importing a file named on the command line of a separate player process, and a model-level
 * save/load round trip. WriteProject writes minimal project XML so files can be opened without
 * saving them through the UI first. Project files sit in the Projects folder under the app's data
 * path.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Configurator.Tests;

/// <summary>
/// Projects as files: save, open, new, import from the command line, and the save/load round trip.
/// </summary>
public class ProjectFileTests
{
    /// <summary>
    /// Row 0 of the first controller list gives the TM221C16R that the saved file shows.
    /// </summary>
    private static readonly string[] AddTM221C16R = { "click btnAddConfig", "click ButtonList 1", "doubleclick ControllerList 0" };

    /// <summary>A project file of one configuration a line, its part identifiers separated by spaces, a part's cartridges after "/".</summary>
    private static string WriteProject(string file, params string[] configurations)
    {
        // "TM221C40R/TMC2SL1/XYZC TM3DI8" gives two parts, the first with two cartridges; a part
        // without "/" gets no cartridges element.
        File.WriteAllText(file, "<configurations>" + string.Concat(configurations.Select(parts => "<configuration><parts>"
            + string.Concat(parts.Split(' ').Select(part => part.Split('/')).Select(part => "<part><identifier>" + part[0] + "</identifier>"
                + (part.Length > 1 ? "<cartridges>" + string.Concat(part.Skip(1).Select(cartridge => "<cartridge>" + cartridge + "</cartridge>")) + "</cartridges>" : "") + "</part>"))
            + "</parts></configuration>")) + "</configurations>");
        return file;
    }

    [Fact]
    public void SaveAsksBeforeOverwritingAndDeletesFromTheList()
    {
        App app = new App();
        app.Do(AddTM221C16R);
        app.Do("click btnSave");
        // A name with "/" and an empty name both keep OK disabled.
        Assert.Contains("Button btnOK disabled", app.Do("type txtField a/b", "show"));
        Assert.Contains("Button btnOK disabled", app.Do("type txtField", "show"));
        // A valid name closes the window and saves first.msx with the extension added.
        Assert.DoesNotContain("UIFileWindow", app.Do("type txtField first", "click btnOK", "show"));
        string file = Path.Combine(app.DataPath, "Projects", "first.msx");
        Assert.Contains("<identifier>TM221C16R</identifier>", File.ReadAllText(file));

        // a new project saved under the name of the list asks first: No keeps the file, Yes overwrites it
        app.Do("click btnNew", "click btnAddConfig", "click ButtonList 1", "doubleclick ControllerList 1", "click btnSave");
        // Selecting a list entry fills the name field with that file name.
        Assert.Contains("TextBox txtField \"first.msx\"", app.Do("select FileList 0", "show"));
        Assert.Contains("TextBlock WindowTitle \"Overwrite file\"", app.Do("click btnOK", "show"));
        // btnButton1 answers No, so the file still holds the first project's TM221C16R.
        app.Do("click btnButton1");
        Assert.Contains("TM221C16R<", File.ReadAllText(file));
        // OK asks again and btnButton2 answers Yes, so the file now holds the new TM221C16T.
        app.Do("click btnOK", "click btnButton2");
        Assert.Contains("TM221C16T<", File.ReadAllText(file));

        // a name past U+0400 shows in the list's second line style
        app.Do("click btnSave", "type txtField 项目", "click btnOK");
        // Clicking first.msx's Delete button and confirming removes the file, leaving only 项目.msx
        // in the list.
        string list = app.Do("click btnSave", "click first.msx", "click btnButton2", "show");
        Assert.False(File.Exists(file));
        // For this name the normal line is collapsed and the Unicode line visible.
        Assert.Matches("ListView FileList\\r?\\n\\s*\\[0\\]  File=\"项目.msx\" VisibilityNormal=\"Collapsed\" VisibilityUnicode=\"Visible\"\\r?\\n\\s*Button 项目.msx \"Delete\"\\r?\\n\\s*TextBlock lblDescription", list);
    }

    [Fact]
    public void OpenShowsTheConfigurationsAndMarksUnknownParts()
    {
        App app = new App();
        WriteProject(Path.Combine(app.DataPath, "Projects", "plant.msx"), "TM221C16R TM3DI8", "TM241CE24T XYZ999");

        string screen = app.Do("click btnOpen", "select FileList 0", "click btnOK", "show");
        // The parts list holds the parts of both configurations, the unknown XYZ999 included.
        Assert.Equal(new[] { "TM221C16R x1", "TM241CE24T x1", "TM3DI8 x1", "XYZ999 x1" }, App.Parts(screen));
        Assert.Contains("Identifier=\"XYZ999\" Quantity=1 Name=\"Unknown\"", screen);
        // The file's two configurations become two configuration views.
        Assert.Equal(2, Regex.Matches(screen, "UIConfiguration\\r?\\n").Count);
        // the first configuration goes on growing, the one with the unknown part does not
        Assert.Equal(new[] { "\"+\"", "\"+\" disabled" },
            Regex.Matches(screen, "Button btnAreaLarge1 (.*)").Select(match => match.Groups[1].Value.Trim()));
        // The single unknown part gets exactly one "?" mark.
        Assert.Single(Regex.Matches(screen, "TextBlock Unknown \"\\?\""));
        Assert.DoesNotContain("UIFileWindow", screen);

        // the unknown module took no TM3 slot, so its deletion frees none
        string deleted = app.Do("click btnPart 4", "click btnDelete", "click btnButton2", "click btnAnnotations", "show");
        // Each configuration has its own Tm3CountRow1: the first counts its TM3DI8 as 1 of 7, the
        // second stays at 0.
        Assert.Equal(new[] { "1 / 7", "0 / 7" }, Regex.Matches(deleted, "TextBlock Tm3CountRow1 \"(.*)\"").Select(match => match.Groups[1].Value));

        // an unknown cartridge stays in its slot, beside the serial line cartridge too, when the controller is changed
        app = new App();
        // Two TM221C40R, both with XYZC, the second also with the serial line cartridge TMC2SL1.
        WriteProject(Path.Combine(app.DataPath, "Projects", "plant.msx"), "TM221C40R/XYZC", "TM221C40R/TMC2SL1/XYZC");
        // Opens each controller in turn and confirms it with OK.
        string changed = app.Do("click btnOpen", "select FileList 0", "click btnOK", "click btnPart 1", "click btnOK", "click btnPart 2", "click btnOK", "show");
        // Both XYZC and the TMC2SL1 survive the change.
        Assert.Equal(new[] { "TM221C40R x2", "TMC2SL1 x1", "XYZC x2" }, App.Parts(changed));
    }

    [Fact]
    public void NewAsksFirstWhenThereAreUnsavedChanges()
    {
        App app = new App();
        app.Do(AddTM221C16R);

        // With unsaved changes New asks first; btnButton1 answers No and keeps the configuration.
        Assert.Contains("TextBlock WindowTitle \"New project\"", app.Do("click btnNew", "show"));
        Assert.Equal(new[] { "TM221C16R x1" }, App.Parts(app.Do("click btnButton1", "show")));

        // Yes discards the project, leaving no configurations and no parts.
        string screen = app.Do("click btnNew", "click btnButton2", "show");
        Assert.Empty(App.Parts(screen));
        Assert.Matches("StackPanel ConfigurationList\\r?\\n\\s*TextBlock PartsListTitle", screen);
        // A fresh project has no changes, so another New opens no dialog and the dump ends at the
        // empty DialogLayer.
        Assert.Matches("ListBox StatisticList\\r?\\n\\s*Grid DialogLayer\\s*$", app.Do("click btnNew", "show"));
    }

    [Fact]
    public async Task ProjectOnTheCommandLineIsImportedAtStart()
    {
        // The temporary folder holds the project file and also serves as the player's data path.
        string folder = Directory.CreateTempSubdirectory("configurator").FullName;
        string project = WriteProject(Path.Combine(folder, "imported.msx"), "TM241CE24T TM3DQ8R");

        // the program reads the process's command line, so it runs in a player of its own
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        // The player assembly runs under dotnet with the project path as its only argument.
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "UnityPlayer.dll"));
        start.ArgumentList.Add(project);
        // Points the persistent data path at the temporary folder.
        start.Environment["UNITY_PERSISTENT_DATA_PATH"] = folder;
        using Process player = Process.Start(start);
        string screen;
        try
        {
            // Commands go in over standard input: show prints the screen, quit ends the run, and
            // closing the stream marks the end of input.
            player.StandardInput.Write("show\nquit\n");
            player.StandardInput.Close();
            // The 60-second token cancels the read if the player hangs instead of quitting.
            screen = await player.StandardOutput.ReadToEndAsync(new CancellationTokenSource(60000).Token);
        }
        finally
        {
            // Kill runs in finally so the player process is ended even when reading failed.
            player.Kill();
        }

        Assert.Equal(new[] { "TM241CE24T x1", "TM3DQ8R x1" }, App.Parts(screen));
        Assert.Single(Regex.Matches(screen, "UIConfiguration\\r?\\n"));
        Assert.Equal(2, Regex.Matches(screen, "UIConfigurationPart").Count);
        // The output must not contain an "exception:" line.
        Assert.DoesNotContain("exception:", screen);
    }

    [Fact]
    public void SavedProjectLoadsBackAsItWas()
    {
        App app = new App();
        Project project = MainWindow.GetInstance().GetProject();
        Configuration config = project.GetConfiguration(project.AddConfiguration("TM241CE24T"));
        config.GetController().ChangeCartridges(new List<string> { "TMC4AI2", "TMC4AQ2" });
        config.GetController().ChangeAccessories(new Dictionary<string, int> { { "TMASD1", 2 } });
        config.AddPart("TM3DI8");
        // TM3XTRA1 is a transmitter; after loading, the next module sits behind a TM3XREC1
        // receiver.
        config.AddPart("TM3XTRA1");
        config.AddPart("TM3DQ8R");
        project.AddConfiguration("TM221C16R");
        project.Save("trip.msx");
        // Saving clears the changed flag.
        Assert.False(project.IsChanged());
        string file = Path.Combine(app.DataPath, "Projects", "trip.msx");
        string saved = File.ReadAllText(file);

        project.Load("trip.msx");
        Configuration loaded = project.GetConfiguration(0);
        // The islands split after the transmitter, and the second starts with TM3XREC1 though it
        // was never added by hand.
        Assert.Equal(new[] { "TM241CE24T TM3DI8 TM3XTRA1", "TM3XREC1 TM3DQ8R" },
            loaded.GetIslands().Select(island => string.Join(" ", island.Select(part => part.GetIdentifier()))));
        Assert.Equal(new[] { "TMC4AI2", "TMC4AQ2" }, loaded.GetController().GetCartridges());
        // The accessory keeps its quantity of 2.
        Assert.Equal(2, loaded.GetController().GetAccessories()["TMASD1"]);
        Assert.Equal("TM221C16R", project.GetConfiguration(1).GetController().GetIdentifier());
        Assert.Equal(new[] { "TM221C16R x1", "TM241CE24T x1", "TM3DI8 x1", "TM3DQ8R x1", "TM3XREC1 x1",
            "TM3XTRA1 x1", "TMASD1 x2", "TMC4AI2 x1", "TMC4AQ2 x1", "VDIP184546050 x1" }, App.Parts(app.Show()));
        project.Save("trip.msx");
        // Saving again must write the same text, so loading kept everything Save writes.
        Assert.Equal(saved, File.ReadAllText(file));
    }
}
