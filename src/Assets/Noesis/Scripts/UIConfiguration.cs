/*
 * Shows one configuration with one or two islands, a TM3 count text per row and a cable marker on
 * at most one part per connection. Each cable field remembers the part whose Cable border is
 * shown, so setting a new part hides the old part's border first. ShowIslands and SetTm3Count
 * raise m_OnLayoutUpdate after changing the view. At least one handler must be subscribed before
 * either is called, or raising the event throws NullReferenceException.
 */
namespace Noesis
{
    [UserControlSource("Assets/Noesis/Xaml/UIConfiguration.xaml")]
    public class UIConfiguration : UserControl
    {
        public delegate void OnLayoutUpdateEvent();
        public event OnLayoutUpdateEvent m_OnLayoutUpdate;

        private UIConfigurationPart m_CablePart1;
        private UIConfigurationPart m_CablePart2;

        /// <summary>
        /// Shows the second island (its row, "+" button and info rows) only for two islands
        /// </summary>
        public void ShowIslands(int nIslands)
        {
            FindName<Button>("btnAreaLarge1").SetVisibility(nIslands == 1 ? Visibility.Visible : Visibility.Collapsed);
            FindName<StackPanel>("Island2").SetVisibility(nIslands == 2 ? Visibility.Visible : Visibility.Collapsed);
            m_OnLayoutUpdate();
        }

        public void SetCableConnection1(UIConfigurationPart oPart)
        {
            m_CablePart1 = SetCableConnection(m_CablePart1, oPart);
        }

        public void SetCableConnection2(UIConfigurationPart oPart)
        {
            m_CablePart2 = SetCableConnection(m_CablePart2, oPart);
        }

        public void SetTm3Count(int nRow, string strText)
        {
            // Every row other than 0 writes the second row: 1 and 5 both go to Tm3CountRow2.
            FindName<TextBlock>(nRow == 0 ? "Tm3CountRow1" : "Tm3CountRow2").SetText(strText);
            m_OnLayoutUpdate();
        }

        private UIConfigurationPart SetCableConnection(UIConfigurationPart oOldPart, UIConfigurationPart oPart)
        {
            if (oOldPart != null)
            {
                oOldPart.FindName<Border>("Cable").SetVisibility(Visibility.Collapsed);
            }
            if (oPart != null)
            {
                oPart.FindName<Border>("Cable").SetVisibility(Visibility.Visible);
            }
            return oPart;
        }
    }
}
