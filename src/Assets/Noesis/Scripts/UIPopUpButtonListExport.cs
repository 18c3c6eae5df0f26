namespace Noesis
{
    /*
     * Pop up list of the export buttons below the toolbar.
     */
    [UserControlSource("Assets/Noesis/Xaml/UIPopUpButtonListExport.xaml")]
    public class UIPopUpButtonListExport : UIPopUpButtonListInfo
    {
        public void SetButtonVisibility(string name, Visibility visibility)
        {
            FindName<Button>(name).SetVisibility(visibility);
        }
    }
}
