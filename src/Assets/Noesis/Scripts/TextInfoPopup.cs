/// <summary>
/// Opens an info dialog with the given title and text and a localized close button.
/// </summary>
public class TextInfoPopup {
    public static void OpenWindow(string title, string text) {
        GenericInfoPopup.OpenDialog(title, text, MainWindow.GetString("GlobalnCloseTextBtn"));
    }
}
