/*
 * User control without code; callers reach its elements by name.
 */
namespace Noesis
{
    [UserControlSource("Assets/Noesis/Xaml/UIControllerListElement.xaml")]
    public class UIControllerListElement : UserControl
    {
    }
}
