/*
 * User control whose one setter writes a group name into the GroupName text block of its view.
 */
namespace Noesis
{
    [UserControlSource("Assets/Noesis/Xaml/UIAssistantSelectionElement.xaml")]
    public class UIAssistantSelectionElement : UserControl
    {
        public void SetGroupName(string strName)
        {
            FindName<TextBlock>("GroupName").SetText(strName);
        }
    }
}
