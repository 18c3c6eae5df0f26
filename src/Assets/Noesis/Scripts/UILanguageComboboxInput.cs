/*
 * Combo box input over the view's cmbLanguage box, filled from a bound collection instead of
 * string items.
 */
namespace Noesis
{
    [UserControlSource("Assets/Noesis/Xaml/UILanguageComboboxInput.xaml")]
    public class UILanguageComboboxInput : UIComboboxInput
    {
        public UILanguageComboboxInput() : base("cmbLanguage")
        {
        }

        public void SetItemsSource(Collection items)
        {
            m_ComboBox.SetItemsSource(items);
        }
    }
}
