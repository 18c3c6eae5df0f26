/*
 * Runs a guided two-step cross-reference pick: a vendor combo box filled with the families of the
 * given type, and a reference combo box filled with that vendor's cross-reference parts. A
 * reference is only listed if at least one of its substitutions has all its parts in the DB. The
 * chosen indices and the type string live in static fields, so reopening with bReset false
 * restores the previous choice, and Next and Back both reuse the type. Next hides the window
 * without removing it and opens SelectCrossReferenceWindow for the chosen reference. Back removes
 * the window and reopens either the extension or the controller family selection.
 */
using System;
using Noesis;
using UnityEngine;
using Object = System.Object;

namespace Noesis.Extended
{
    public class SelectCrossRefGuidedWindow
    {
        private static UIListWindow m_UIListWindow = null;
        private ComboBox m_VendorBox;
        private ComboBox m_ReferenceBox;
        /// <summary>
        /// Static and set by OpenDialog before Init runs; it selects both the vendor list and the
        /// cross-references, and decides where Back leads.
        /// </summary>
        private static string backSource;
        private UIAssistantSelectionElement m_guidedElement = null;
        /// <summary>
        /// Static, so the selection outlives this instance and can be restored by a later
        /// OpenDialog call with bReset false.
        /// </summary>
        private static int m_SelectedVendorIndex = 0;
        private static int m_SelectedReferenceIndex = 0;

        public SelectCrossRefGuidedWindow()
        {
        }

        /// <summary>
        /// bReset defaults to true, which starts both combo boxes at their first entry.
        /// </summary>
        public static UIListWindow OpenDialog(string strType, bool bReset = true)
        {
            SelectCrossRefGuidedWindow wnd = new SelectCrossRefGuidedWindow();
            backSource = strType;
            return wnd.Init(bReset);
        }

        public static void CloseDialog()
        {           
            MainWindow.RemoveUIElement(m_UIListWindow);
        }

        private UIListWindow Init(bool bReset)
        {
            if (bReset)
            {
                m_SelectedVendorIndex = 0;
                m_SelectedReferenceIndex = 0;
            }
            // Initialization of window UI
            m_UIListWindow = new UIListWindow();

            // Add default/behind/front
            MainWindow.AddUIElement(m_UIListWindow);

            StackPanel bottomPanel = m_UIListWindow.FindName<StackPanel>("bottomPanel");
            bottomPanel.SetVisibility(Visibility.Visible);
            Button btnBack = bottomPanel.FindName<Button>("btnBack");
            btnBack.SetVisibility(Visibility.Visible);
            btnBack.SetContent(MainWindow.GetString("GlobalnBackBtn"));
            btnBack.Click += new BaseButton.ClickDelegate(OnButtonBack);

            Button btnNext = m_UIListWindow.FindName<Button>("btnOK");
            btnNext.Click += new BaseButton.ClickDelegate(OnButtonNext);
            btnNext.SetContent(MainWindow.GetString("GlobalnNxtBtn"));
            
            Button btnClose = m_UIListWindow.FindName<Button>("btnClose");
            // Called before OnCloseButton is attached, so that closing goes through CloseDialog
            // here.
            m_UIListWindow.UnregisterCloseButtonEvent();
            btnClose.Click += new BaseButton.ClickDelegate(OnCloseButton);

            // Initialize text
            TextBlock title = m_UIListWindow.FindName<TextBlock>("WindowTitle");
            title.SetText(MainWindow.GetString("SelectCrossRefGuidedWindowTitleTxt"));
            TextBlock description1 = m_UIListWindow.FindName<TextBlock>("DescriptionLine1");
            description1.SetText(MainWindow.GetString("SelectCrossRefGuidedDescriptionLine1Txt"));
            TextBlock description2 = m_UIListWindow.FindName<TextBlock>("DescriptionLine2");
            description2.SetText(MainWindow.GetString("SelectCrossRefGuidedDescriptionLine2Txt"));

            Grid clientArea = m_UIListWindow.FindName<Grid>("ClientArea");
            clientArea.SetHorizontalAlignment(Noesis.HorizontalAlignment.Center);
            clientArea.SetVerticalAlignment(Noesis.VerticalAlignment.Top);

            UISubstitutionSelectionElement guidedElement = new UISubstitutionSelectionElement();

            clientArea.GetChildren().Add(guidedElement);
            
            m_VendorBox = guidedElement.FindName<Noesis.ComboBox>("combo1Box");
            TextBlock vendorName = guidedElement.FindName<Noesis.TextBlock>("combo1Name");
            m_ReferenceBox = guidedElement.FindName<Noesis.ComboBox>("combo2Box");
            TextBlock referenceName = guidedElement.FindName<Noesis.TextBlock>("combo2Name");
            Collection vendorList = new Noesis.Collection();

            vendorName.SetText(MainWindow.GetString("SelectCrossRefGuidedVendorTxt"));
            referenceName.SetText(MainWindow.GetString("SelectCrossRefGuidedReferenceTxt"));
            
            System.Collections.Generic.List<string> vendors = MainWindow.GetDB().GetFamiliesByType(backSource);
            foreach (string vendor in vendors)
            {
                vendorList.Add(vendor);
            }

           
            m_VendorBox.SetItemsSource(vendorList);
            // Restores the saved vendor index; the int is cast to uint for Collection.Get.
            m_VendorBox.SetSelectedItem(vendorList.Get((uint)m_SelectedVendorIndex));
            // The handlers are hooked to the ToggleButton inside each combo's template (first
            // child of the first child), so a choice is handled when that toggle becomes
            // unchecked, i.e. when its drop-down closes.
            Visual child = VisualTreeHelper.GetChild(m_VendorBox, 0);
            ToggleButton button = VisualTreeHelper.GetChild(child, 0).As<ToggleButton>();
            button.Unchecked += OnVendorSelected;
            child = VisualTreeHelper.GetChild(m_ReferenceBox, 0);
            button = VisualTreeHelper.GetChild(child, 0).As<ToggleButton>();
            button.Unchecked += OnReferenceSelected;

            
            // Fills the reference box for the restored vendor, which in turn reselects the saved
            // reference index.
            UpdateReferenceBox(vendorList.Get((uint)m_SelectedVendorIndex).AsString());

            return m_UIListWindow;
        }

        /// <summary>
        /// Rebuilds the reference list from scratch for the given vendor, then selects
        /// m_SelectedReferenceIndex in it. Callers set that index before calling.
        /// </summary>
        private void UpdateReferenceBox(string vendor)
        {
            Collection refsList = new Noesis.Collection();
            System.Collections.Generic.List<DBPart> crossrefs = MainWindow.GetDB().GetCrossrefsByTypeAndVendor(backSource, vendor);
            foreach (DBPart crossref in crossrefs)
            {
                int unknownPartsCount = 0;
                System.Collections.Generic.List<System.Collections.Generic.List<string>> substitutions = MainWindow.GetDB().GetSubstitutionsForCrossref(crossref.Identifier);
                foreach (System.Collections.Generic.List<string> substitutionIds in substitutions)
                {
                    // Stops at the first unknown part, so unknownPartsCount counts invalid
                    // substitutions, not unknown parts.
                    for (int i = 0; i < substitutionIds.Count; i++)
                    {
                        DBPart part = MainWindow.GetDB().GetPartByIdentifier(substitutionIds[i]);
                        if (part == null)
                        {
                            unknownPartsCount++;
                            Debug.Log("substitution contains unknown part: " + substitutionIds[i]);
                            break;
                        }
                    }
                }

                // Example: with 3 substitutions where one has two unknown parts, the count is 1
                // and 3 > 1 lists the reference. A cross-reference with no substitutions gives 0 >
                // 0 and is left out.
                if (substitutions.Count > unknownPartsCount)
                {
                    refsList.Add(crossref.Identifier);
                }
                else
                {
                    Debug.Log("crossrefpart contains no valid substitution: " + crossref.Identifier);
                }
            }

            m_ReferenceBox.SetItemsSource(refsList);
            m_ReferenceBox.SetSelectedIndex(m_SelectedReferenceIndex);
        }
        
        private void OnVendorSelected(BaseComponent b, RoutedEventArgs a)
        {
            if (m_VendorBox.GetSelectedItem() == null)
            {
                return; // Uninteresting, occurs when user is typing in the box
            }
            // A new vendor resets the reference choice to the first entry before the list is
            // rebuilt.
            m_SelectedVendorIndex = m_VendorBox.GetSelectedIndex();
            m_SelectedReferenceIndex = 0;
            UpdateReferenceBox(m_VendorBox.GetSelectedItem().AsString());
        }
        private void OnReferenceSelected(BaseComponent b, RoutedEventArgs a)
        {
            if (m_ReferenceBox.GetSelectedItem() == null)
            {
                return; // Uninteresting, occurs when user is typing in the box
            }
            // Stores the index and rebuilds the list for the current vendor, which selects that
            // same index again.
            m_SelectedReferenceIndex = m_ReferenceBox.GetSelectedIndex();
            UpdateReferenceBox(m_VendorBox.GetSelectedItem().AsString());
        }

        private void OnButtonNext(BaseComponent b, RoutedEventArgs a)
        {
            if (m_ReferenceBox.GetSelectedItem() == null)
            {
                return; // Uninteresting, occurs when user is typing in the box
            }
            // The window is hidden, not removed; the static m_UIListWindow still points at it, so
            // a later CloseDialog can remove it.
            m_UIListWindow.SetVisibility(Visibility.Hidden);

            // Stored so that reopening this window with bReset false selects the same reference
            // again.
            m_SelectedReferenceIndex = m_ReferenceBox.GetSelectedIndex();
            SelectCrossReferenceWindow.OpenDialog(m_ReferenceBox.GetSelectedItem().AsString(), backSource);
        }

        private void OnButtonBack(BaseComponent b, RoutedEventArgs a)
        {
            CloseDialog();
            // Only the exact type string "extension" leads back to extension families; any other
            // type goes back to controller families.
            if (backSource=="extension")
            {
                SelectExtensionFamilyWindow.OpenDialog();
            }
            else
            {
                SelectControllerFamilyWindow.OpenDialog();
            }
            
        }

        private void OnCloseButton(BaseComponent b, RoutedEventArgs a)
        {
            // Only removes the window; the static indices keep their values for the next
            // OpenDialog call.
            CloseDialog();
        }
    }


}
