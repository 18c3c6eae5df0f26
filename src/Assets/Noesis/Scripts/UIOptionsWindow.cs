namespace Noesis
{
    /*
     * Options dialog window with title, description lines and a client area for the settings.
     */
    [UserControlSource("Assets/Noesis/Xaml/UIOptionsWindow.xaml")]
    public class UIOptionsWindow : UserControl
    {
        public UIOptionsWindow()
        {
            FindName<Button>("btnClose").Click += OnCloseWindow;
        }

        private void OnCloseWindow(BaseComponent b, RoutedEventArgs a)
        {
            MainWindow.RemoveUIElement(this);
        }
    }
}
