namespace Noesis
{
    /*
     * Cross reference dialog window: the source part and its substitutes with the table of their values.
     */
    [UserControlSource("Assets/Noesis/Xaml/UICrossReference.xaml")]
    public class UICrossReference : UserControl
    {
        private Button m_CloseButton;

        public UICrossReference()
        {
            m_CloseButton = FindName<Button>("btnClose");
            m_CloseButton.Click += OnCloseWindow;
        }

        // the caller closes the window in its own close button handler
        public void UnregisterCloseButtonEvent()
        {
            m_CloseButton.Click -= OnCloseWindow;
        }

        public void SetListCollection(string name, Collection collection)
        {
            FindName<ListView>(name).SetItemsSource(collection);
        }

        private void OnCloseWindow(BaseComponent b, RoutedEventArgs a)
        {
            MainWindow.RemoveUIElement(this);
        }
    }
}
