/*
 * Every setter looks up its element by the name the caller passes, so one class serves file
 * dialogs whose XAML uses different element names. AddWindow adds the window to the main view, and
 * the close button wired in the constructor removes it again. The callback setters only add
 * handlers: setting one twice on the same element means both run.
 */
namespace Noesis
{
    /*
     * File dialog window: the list of project files, an optional file name field and the OK button.
     * Its elements are reached by their names.
     */
    [UserControlSource("Assets/Noesis/Xaml/UIFileWindow.xaml")]
    public class UIFileWindow : UserControl
    {
        public UIFileWindow()
        {
            FindName<Button>("btnClose").Click += OnCloseWindow;
        }

        public void AddWindow()
        {
            MainWindow.AddUIElement(this);
        }

        /// <summary>
        /// Can also be called from other handlers. It only removes the window from the main view,
        /// and the handlers subscribed on its elements stay attached.
        /// </summary>
        public void OnCloseWindow(BaseComponent b, RoutedEventArgs a)
        {
            MainWindow.RemoveUIElement(this);
        }

        public void SetTextBlockText(string name, string text)
        {
            FindName<TextBlock>(name).SetText(text);
        }

        public void SetListCollection(string name, Collection collection)
        {
            FindName<ListView>(name).SetItemsSource(collection);
        }

        public void SetListSelectionMode(string name, SelectionMode mode)
        {
            FindName<ListView>(name).SetSelectionMode(mode);
        }

        public void SetListSelectChangeCallback(string name, SelectionChangedEventHandler callback)
        {
            FindName<ListView>(name).SelectionChanged += callback;
        }

        public void SetListDoubleClickCallback(string name, MouseButtonEventHandler callback)
        {
            FindName<ListView>(name).MouseDoubleClick += callback;
        }

        /// <summary>
        /// Takes any UIElement, so it works for buttons, lists and text boxes alike.
        /// </summary>
        public void SetEnabled(string name, bool bEnabled)
        {
            FindName<UIElement>(name).SetIsEnabled(bEnabled);
        }

        public void SetButtonCallback(string name, BaseButton.ClickDelegate callback)
        {
            FindName<Button>(name).Click += callback;
        }

        public void SetUIElementVisible(string name, Visibility visibility)
        {
            FindName<UIElement>(name).SetVisibility(visibility);
        }

        public void SetTextBoxChangedCallback(string name, RoutedEventHandler callback)
        {
            FindName<TextBox>(name).TextChanged += callback;
        }

        public void SetTextBoxText(string name, string text)
        {
            FindName<TextBox>(name).SetText(text);
        }
    }
}
