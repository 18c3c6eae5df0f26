/*
 * Checks that a fresh App shows the main view with its English labels and with empty configuration
 * and parts lists.
 */
namespace Configurator.Tests;

public class StartTests
{
    [Fact]
    public void StartShowsTheEmptyMainViewInEnglish()
    {
        string screen = new App().Show();

        Assert.Contains("Button btnAddConfig \"Add configuration\"", screen);
        Assert.Contains("ToggleButton btnAnnotations \"Annotations\"", screen);
        Assert.Matches(@"StackPanel ConfigurationList\r?\n\s*TextBlock PartsListTitle", screen);
        Assert.Matches(@"ListBox PartsList\r?\n\s*TextBlock StatisticsTitle", screen);
    }
}
