namespace Noesis
{
    /*
     * Picture window: while it is open the project's configurations sit in its frame, the capture area.
     */
    [UserControlSource("Assets/Noesis/Xaml/UIScreenshotWindow.xaml")]
    public class UIScreenshotWindow : UserControl
    {
        public UIScreenshotWindow()
        {
            FindName<Button>("btnClose").Click += OnCloseWindow;
        }

        public void AddWindow()
        {
            MainWindow.AddUIElement(this);
        }

        // move the configurations from the main view into the frame
        public void AddConfigurationArea()
        {
            Panel captureArea = FindName<Border>("FrameBorder").GetChild().As<Panel>();
            MainWindow.GetInstance().GetProject().MoveConfigurationsToPanel(captureArea);
        }

        // move the configurations back into the main view and remove the window
        public void OnCloseWindow(BaseComponent b, RoutedEventArgs a)
        {
            StackPanel configurationList = MainWindow.GetInstance().GetRootFramework().FindName<StackPanel>("ConfigurationList");
            MainWindow.GetInstance().GetProject().MoveConfigurationsToPanel(configurationList);
            MainWindow.RemoveUIElement(this);
        }

        public void SetUIElementVisible(string name, Visibility visibility)
        {
            FindName<UIElement>(name).SetVisibility(visibility);
        }

        public void SetButtonText(string name, string text)
        {
            FindName<Button>(name).SetContent(text);
        }

        public void SetButtonCallback(string name, BaseButton.ClickDelegate callback)
        {
            FindName<Button>(name).Click += callback;
        }

        public void SetBorderThickness(string name, float fThickness)
        {
            FindName<Border>(name).SetBorderThickness(new Thickness(fThickness));
        }
    }
}
