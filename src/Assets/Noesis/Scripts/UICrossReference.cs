namespace Noesis
{
    /*
     * Cross reference dialog window: the source part and its substitutes with the table of their values.
     */
    [UserControlSource("Assets/Noesis/Xaml/UICrossReference.xaml")]
    public class UICrossReference : UIListWindow
    {
        public void SetListCollection(string name, Collection collection)
        {
            FindName<ListView>(name).SetItemsSource(collection);
        }
    }
}
