/*
 * Selection tile showing a group's name, its description and an image loaded from resources.
 */
namespace Noesis
{
    [UserControlSource("Assets/Noesis/Xaml/UIGroupSelectionElement.xaml")]
    public class UIGroupSelectionElement : UserControl
    {
        public void SetGroupName(string strName)
        {
            FindName<TextBlock>("GroupName").SetText(strName);
        }

        public void SetDescription(string strDescription)
        {
            FindName<TextBlock>("Description").SetText(strDescription);
        }

        public void SetImageSource(string strImage)
        {
            // strImage is a path without file extension below ExternalData/img_dialog in a
            // Resources folder; a missing or non-texture asset leaves the texture null.
            UnityEngine.Texture2D texture = UnityEngine.Resources.Load("ExternalData/img_dialog/" + strImage) as UnityEngine.Texture2D;
            FindName<Image>("Image").SetSource(new TextureSource(texture));
        }
    }
}
