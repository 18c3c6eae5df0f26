/*
 * User control whose view comes from its XAML file; it adds no behaviour of its own.
 */
namespace Noesis
{
    [UserControlSource("Assets/Noesis/Xaml/UISubstitutionSelectionElement.xaml")]
    public class UISubstitutionSelectionElement : UserControl
    {
    }
}
