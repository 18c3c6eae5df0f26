/*
 * Shows a window listing the controllers of one family, narrowed by the local offer, and adds the
 * picked controller to the project as a new configuration. OpenDialog builds a fresh instance
 * whose Init creates the window, localizes its labels, registers the list's scroll viewer with
 * MainWindow.oScrollViewerList and binds a Collection of ControllerListElement rows to the
 * ListBox. Selecting or double-clicking a row stores its identifier in m_ControllerId. OK or a
 * double-click then unregisters the scroll viewer, removes the window and calls AddConfiguration
 * with that identifier. The window and the scroll-viewer entry are held in static fields, so
 * CloseDialog and OnClose act on whichever dialog was opened last.
 */
using System;
using Noesis;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Noesis.Extended
{
    public class SelectControllerListWindow
    {
        /// <summary>
        /// Static so the static CloseDialog can remove the window without holding an instance.
        /// </summary>
        private static UIListWindow m_UIListWindow = null;
        private Button m_OkButton = null;
        private Button m_CloseButton = null;
        /// <summary>
        /// Static entry that Init adds to MainWindow.oScrollViewerList and OnClose removes again.
        /// </summary>
        private static GCScrollViewerList.ScrollViewerListObject  oScrollViewerListObject = null;
        /// <summary>
        /// Stays null until a row is selected; it is the value passed to AddConfiguration.
        /// </summary>
        private string m_ControllerId = null;

        public SelectControllerListWindow()
        {
        }
        /// <summary>
        /// The dictionary must contain a "group" key, or the indexer throws KeyNotFoundException. A
        /// value that is not a string reaches Init as null.
        /// </summary>
        public static UIListWindow OpenDialog(Dictionary<string, object> data)
        {
            SelectControllerListWindow controllerListWindow = new SelectControllerListWindow();
            return controllerListWindow.Init(data["group"] as string);
        }

        public static void CloseDialog()
        {           
            MainWindow.RemoveUIElement(m_UIListWindow);          
        }

        private UIListWindow Init(string groupName)
        {
            // Initialization of window UI
            m_UIListWindow = new UIListWindow();

            // Add default/behind/front
            MainWindow.AddUIElement(m_UIListWindow);
            StackPanel bottomPanel = m_UIListWindow.FindName<StackPanel>("bottomPanel");
            bottomPanel.SetVisibility(Visibility.Visible);

            // Obtain all buttons and fields
            m_OkButton = m_UIListWindow.FindName<Button>("btnOK");
            m_OkButton.SetContent(MainWindow.GetString("GlobalOKBtn"));
            // OK stays disabled until OnSelectController sees a selected row, so OnAddController
            // is normally reached with a non-null id.
            m_OkButton.SetIsEnabled(false);
            m_OkButton.Click += new BaseButton.ClickDelegate(OnAddController);
            m_CloseButton = m_UIListWindow.FindName<Button>("btnClose");
            // OnClose only unregisters the scroll viewer; it does not call CloseDialog.
            m_CloseButton.Click += new BaseButton.ClickDelegate(OnClose);
            Button btnBack = bottomPanel.FindName<Button>("btnBack");
            btnBack.SetVisibility(Visibility.Visible);
            btnBack.SetContent(MainWindow.GetString("GlobalnBackBtn"));
            btnBack.Click += new BaseButton.ClickDelegate(OnButtonBack);

            TextBlock title = m_UIListWindow.FindName<TextBlock>("WindowTitle");
            title.SetText(MainWindow.GetString("SelectControllerListWindowTitleTxt"));
            TextBlock description1 = m_UIListWindow.FindName<TextBlock>("DescriptionLine1");
            description1.SetText(MainWindow.GetString("SelectControllerListDescriptionLine1Txt"));
            TextBlock description2 = m_UIListWindow.FindName<TextBlock>("DescriptionLine2");
            description2.SetText(MainWindow.GetString("SelectControllerListDescriptionLine2Txt"));  
            
            Grid clientArea = m_UIListWindow.FindName<Grid>("ClientArea");
            UIControllerListElement listItem = new UIControllerListElement();
            clientArea.GetChildren().Add(listItem);
            
            Label refIdentifier = listItem.FindName<Label>("RefIdentifier");
            refIdentifier.SetContent(MainWindow.GetString("SelectControllerListIdentifierTxt"));
            Label refSupplyvoltage = listItem.FindName<Label>("RefSupplyvoltage");
            refSupplyvoltage.SetContent(MainWindow.GetString("SelectControllerListSupplyvoltageTxt"));
            Label refDescription_logicio = listItem.FindName<Label>("RefDescription_logicio");
            refDescription_logicio.SetContent(MainWindow.GetString("SelectControllerListDescription_logicioTxt"));
            Label refConnector = listItem.FindName<Label>("RefConnector");
            refConnector.SetContent(MainWindow.GetString("SelectControllerListConnectorTxt"));
            Label refDescription_communication = listItem.FindName<Label>("RefDescription_communication");
            refDescription_communication.SetContent(MainWindow.GetString("SelectControllerListDescription_communicationTxt"));
            Label refCartridgeslots = listItem.FindName<Label>("RefCartridgeslots");
            refCartridgeslots.SetContent(MainWindow.GetString("SelectControllerListCartridgeslotsTxt"));
            
            Collection controllerList = new Collection();
            ListBox listBox = listItem.FindName<ListBox>("ControllerList");
            // Assumes the ListBox template has a Border as its first visual child, holding the
            // ScrollViewer as that Border's first child.
            oScrollViewerListObject= MainWindow.oScrollViewerList.Add(
                new GCScrollViewerList.ScrollViewerListObject(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(listBox, 0).As<Border>(), 0).As<ScrollViewer>())
            );
            // The collection is bound while still empty; the rows added below reach the ListBox
            // through this same Collection instance.
            listBox.SetItemsSource(controllerList);
            listBox.SetSelectionMode(SelectionMode.Single);
             
            // Two filters are applied in turn: first all controllers of the family, then only
            // those in the current offer.
            List<DBPartController> usableControllers = MainWindow.GetDB().GetAllControllerOfFamily(groupName);
            usableControllers =  MainWindow.GetDB().FilterControllersByLocalOffer(usableControllers, MainWindow.GetInstance().GetOffer());
            string locale = MainWindow.GetInstance().GetLocale();
            foreach (DBPartController controller in usableControllers)
            {
                ControllerListElement oBaseListElement = new ControllerListElement();
                // Identifier is copied as is, since it is the key later handed to
                // AddConfiguration; the other fields are display text.
                oBaseListElement.Identifier = controller.Identifier; 
                oBaseListElement.Supplyvoltage = controller.GetSupplyvoltage();
                oBaseListElement.Description_logicio = controller.GetDescription_logicio();
                oBaseListElement.Connector = controller.GetConnector();
                oBaseListElement.Description_communication = controller.GetDescription_communication();
                oBaseListElement.Cartridgeslots = controller.Cartridgeslots;
                controllerList.Add(oBaseListElement);
            }
            
            // User interaction events
            listBox.SelectionChanged += OnSelectController;
            listBox.MouseDoubleClick += OnDoubleClickController;

            return m_UIListWindow;
        }

        private void OnSelectController(BaseComponent b, Noesis.SelectionChangedEventArgs args)
        {
            ListBox listBox = b.As<ListBox>();
            // OK and the id are cleared first, so a selection change that leaves nothing selected
            // (index -1) leaves OK disabled and no id stored.
            m_OkButton.SetIsEnabled(false);
            m_ControllerId = null;
            if (listBox.GetSelectedIndex() != -1)
            {
                m_OkButton.SetIsEnabled(true);
                m_ControllerId = listBox.GetSelectedItem().As<ControllerListElement>().Identifier;
            }
        }

        /// <summary>
        /// A double-click with no selected row does nothing. With a selected row, it skips the OK
        /// button and adds the controller straight away.
        /// </summary>
        private void OnDoubleClickController(BaseComponent b, Noesis.MouseButtonEventArgs args)
        {
            ListBox listBox = b.As<ListBox>();
            m_ControllerId = null;
            if (listBox.GetSelectedIndex() != -1)
            {
                m_ControllerId = listBox.GetSelectedItem().As<ControllerListElement>().Identifier;
                OnAddController(null, null);
            }
        }

        private void OnAddController(BaseComponent b, RoutedEventArgs args)
        {
            // The scroll viewer is unregistered and the window removed before the configuration is
            // added, so the dialog is already gone when AddConfiguration runs.
            OnClose(null, null);
            CloseDialog();
            Project project = MainWindow.GetInstance().GetProject();
            project.AddConfiguration(m_ControllerId);
        }
      
        private void OnClose(BaseComponent b, RoutedEventArgs args)
        {
            MainWindow.oScrollViewerList.Remove(oScrollViewerListObject);
        }

        /// <summary>
        /// Leaves in the same order as OnAddController, then returns to the controller family
        /// selection instead of adding anything.
        /// </summary>
        private void OnButtonBack(BaseComponent b, RoutedEventArgs a)
        {
            OnClose(null, null);
            CloseDialog();
            SelectControllerFamilyWindow.OpenDialog();         
        }
    }
}
