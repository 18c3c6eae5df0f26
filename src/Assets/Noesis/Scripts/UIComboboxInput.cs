/*
 * Labelled combo box: a description text block and a combo box. The protected constructor takes
 * the combo box's name, so a derived view with a differently named box reuses every member.
 * AddItems puts plain strings into the box's own item list, and RemoveAllItems empties that list.
 */
using System.Collections.Generic;

namespace Noesis
{
    [UserControlSource("Assets/Noesis/Xaml/UIComboboxInput.xaml")]
    public class UIComboboxInput : UserControl
    {
        protected ComboBox m_ComboBox;

        public UIComboboxInput() : this("cmbInput")
        {
        }

        protected UIComboboxInput(string strComboBoxName)
        {
            m_ComboBox = FindName<ComboBox>(strComboBoxName);
        }

        public void SetDescription(string strDescription)
        {
            FindName<TextBlock>("Description").SetText(strDescription);
        }

        public void SetDescriptionWidth(float fWidth)
        {
            FindName<TextBlock>("Description").SetWidth(fWidth);
        }

        public void SetComboboxWidth(float fWidth)
        {
            m_ComboBox.SetWidth(fWidth);
        }

        public void AddItems(List<string> items)
        {
            foreach (string item in items)
            {
                m_ComboBox.GetItems().Add(item);
            }
        }

        public void RemoveAllItems()
        {
            m_ComboBox.GetItems().Clear();
        }

        public void SetSelectedIndex(int nIndex)
        {
            m_ComboBox.SetSelectedIndex(nIndex);
        }

        public int GetSelectedIndex()
        {
            return m_ComboBox.GetSelectedIndex();
        }

        public void SetCallback(SelectionChangedEventHandler callback)
        {
            m_ComboBox.SelectionChanged += callback;
        }

        /// <summary>
        /// Goes two levels down the combo box's visual tree, to its template root and then that
        /// root's first child, which is taken as the drop-down toggle button; the template must
        /// already be applied and have that shape.
        /// </summary>
        public ToggleButton GetComboBoxToggleButton()
        {
            return VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(m_ComboBox, 0), 0).As<ToggleButton>();
        }
    }
}
