namespace Noesis
{
    /*
     * Dialog window with title, description lines, a client area and the bottom buttons.
     * The close button removes the window until UnregisterCloseButtonEvent is called.
     */
    [UserControlSource("Assets/Noesis/Xaml/UIListWindow.xaml")]
    public class UIListWindow : UserControl
    {
        private Button m_CloseButton;

        public UIListWindow()
        {
            m_CloseButton = FindName<Button>("btnClose");
            m_CloseButton.Click += OnCloseWindow;
        }

        // the caller closes the window in its own close button handler
        public void UnregisterCloseButtonEvent()
        {
            m_CloseButton.Click -= OnCloseWindow;
        }

        private void OnCloseWindow(BaseComponent b, RoutedEventArgs a)
        {
            MainWindow.RemoveUIElement(this);
        }
    }
}
