namespace Noesis
{
    /*
     * Options dialog window with title, description lines and a client area for the settings.
     */
    [UserControlSource("Assets/Noesis/Xaml/UIOptionsWindow.xaml")]
    public class UIOptionsWindow : UIListWindow
    {
    }
}
