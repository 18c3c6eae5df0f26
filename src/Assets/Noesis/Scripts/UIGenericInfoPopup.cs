using System;

namespace Noesis
{
    /*
     * Popup with title, description and one or two buttons.
     * A button calls its callback with the button's text; the popup closes when there is no callback or it returns true.
     */
    [UserControlSource("Assets/Noesis/Xaml/UIGenericInfoPopup.xaml")]
    public class UIGenericInfoPopup : UserControl
    {
        private Button m_Button1;
        private Button m_Button2;
        private Func<string, bool> m_Button1Callback;
        private Func<string, bool> m_Button2Callback;

        public UIGenericInfoPopup()
        {
            m_Button1 = FindName<Button>("btnButton1");
            m_Button1.Click += OnButton1;
            m_Button2 = FindName<Button>("btnButton2");
            m_Button2.Click += OnButton2;
        }

        public void SetTitle(string title)
        {
            FindName<TextBlock>("WindowTitle").SetText(title);
        }

        public void SetDescription(string text)
        {
            FindName<TextBlock>("Description").SetText(text);
        }

        public void SetButton1name(string name)
        {
            m_Button1.SetContent(name);
        }

        public void SetButton2name(string name)
        {
            m_Button2.SetContent(name);
        }

        public void HideButton2()
        {
            m_Button2.SetVisibility(Visibility.Collapsed);
        }

        public void SetButton1Callback(Func<string, bool> callback)
        {
            m_Button1Callback = callback;
        }

        public void SetButton2Callback(Func<string, bool> callback)
        {
            m_Button2Callback = callback;
        }

        private void OnButton1(BaseComponent b, RoutedEventArgs a)
        {
            OnButton(m_Button1, m_Button1Callback);
        }

        private void OnButton2(BaseComponent b, RoutedEventArgs a)
        {
            OnButton(m_Button2, m_Button2Callback);
        }

        // the callback may open another popup: this instance is the one to close
        private void OnButton(Button button, Func<string, bool> callback)
        {
            if (callback == null || callback(button.GetContent().AsString()))
            {
                MainWindow.RemoveUIElement(this);
            }
        }
    }
}
