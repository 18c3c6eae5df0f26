namespace Noesis
{
    /*
     * Pop up list of the export buttons below the toolbar.
     */
    [UserControlSource("Assets/Noesis/Xaml/UIPopUpButtonListExport.xaml")]
    public class UIPopUpButtonListExport : UserControl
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
            FindName<Button>(name).Click += callback;
        }

        public void SetButtonVisibility(string name, Visibility visibility)
        {
            FindName<Button>(name).SetVisibility(visibility);
        }
    }
}
