/*
 * Buttons are addressed by the XAML names the caller passes, and the export list subclass reuses
 * these setters.
 */
namespace Noesis
{
    /*
     * Pop up list of the info buttons below the toolbar.
     */
    [UserControlSource("Assets/Noesis/Xaml/UIPopUpButtonListInfo.xaml")]
    public class UIPopUpButtonListInfo : UserControl
    {
        public void AddWindow()
        {
            MainWindow.AddUIElement(this);
        }

        public void SetButtonText(string name, string text)
        {
            FindName<Button>(name).SetContent(text);
        }

        public void SetButtonCallback(string name, BaseButton.ClickDelegate callback)
        {
            // Repeated calls add handlers, so all of them run.
            FindName<Button>(name).Click += callback;
        }
    }
}
