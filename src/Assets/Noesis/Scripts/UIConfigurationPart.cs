/*
 * One device slot in a configuration: a button, a device name, an unknown marker and the Cable
 * border that UIConfiguration shows or hides. The button holds at most one callback set through
 * this class. That callback is kept in m_ButtonCallback so a later call can detach it.
 */
namespace Noesis
{
    [UserControlSource("Assets/Noesis/Xaml/UIConfigurationPart.xaml")]
    public class UIConfigurationPart : UserControl
    {
        private Button m_Button;
        private BaseButton.ClickDelegate m_ButtonCallback;

        public UIConfigurationPart()
        {
            m_Button = FindName<Button>("btnPart");
        }

        public void ShowDeviceName(bool bShow)
        {
            FindName<TextBlock>("DeviceName").SetVisibility(bShow ? Visibility.Visible : Visibility.Collapsed);
        }

        public void SetDeviceNameText(string strText)
        {
            FindName<TextBlock>("DeviceName").SetText(strText);
        }

        public void SetUnknown(bool bUnknown)
        {
            FindName<TextBlock>("Unknown").SetVisibility(bUnknown ? Visibility.Visible : Visibility.Collapsed);
        }

        /// <summary>
        /// Replaces the click handler of the part's button
        /// </summary>
        public void SetButtonCallback(BaseButton.ClickDelegate callback)
        {
            // Removing a null handler, as on the first call, does nothing; passing null detaches
            // the old handler and leaves the button with none.
            m_Button.Click -= m_ButtonCallback;
            m_ButtonCallback = callback;
            m_Button.Click += m_ButtonCallback;
        }

        public void SetButtonEnabled(bool bEnabled)
        {
            m_Button.SetIsEnabled(bEnabled);
        }
    }
}
