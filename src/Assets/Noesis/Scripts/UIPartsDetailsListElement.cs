/*
 * User control without code; its view's elements are reached by name.
 */
namespace Noesis
{
    [UserControlSource("Assets/Noesis/Xaml/UIPartsDetailsListElement.xaml")]
    public class UIPartsDetailsListElement : UserControl
    {
    }
}
