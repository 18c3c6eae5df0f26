using System.Collections.Generic;
using Noesis;


/**
 * Noesis UI class to handle a group selection setup for an extension Family.
 * This class is used only from SelectExtensionFamilyWindow.
 */
public class ExtensionGroupSelection
{
  // Noesis UI design element.
  private UIGroupSelectionElement m_UIElement;

  // group name of the extension family
  private string m_GroupName;

  // display name of the extension family
  private string m_DisplayName;

  // if true select extension via list, else via wizard
  private bool m_bOpenListMode = false;

  /// <summary>
  /// The UI element exists from construction on, so Init can look up its named buttons and text
  /// blocks right away.
  /// </summary>
  public ExtensionGroupSelection()
  {
    m_UIElement = new UIGroupSelectionElement();
  }


// factory base
  public static ExtensionGroupSelection Create()
  {
    return new ExtensionGroupSelection ();
  }

  /*
   * Initialize the gui element and set the variables from outside.
   */
  public void Init(string displayName, string groupName, string description, string imageSource, bool hasList, bool hasAssistant)
  {
    // screen adjustments for buttons
    Noesis.Button button = m_UIElement.FindName<Noesis.Button>("ButtonList");

    // A button that is not offered is hidden rather than collapsed, so it still takes its place in
    // the layout.
    if (hasList == true)
    {
      // Each call to Init adds another Click handler, so call Init only once per instance or the
      // handler runs once per call.
      button.Click += this.OnButtonList;
      button.SetContent(MainWindow.GetString("GroupSelectionSelectListBtn"));
    }
    else
    {
      button.SetVisibility(Noesis.Visibility.Hidden);
    }

    Noesis.Button buttonAssistant = m_UIElement.FindName<Noesis.Button>("ButtonAssistant");
    if (hasAssistant == true)
    {
      buttonAssistant.Click += this.OnButtonAssistant;
      Noesis.TextBlock assistantText = m_UIElement.FindName<Noesis.TextBlock>("ButtonAssistantText");
      assistantText.SetText(MainWindow.GetString("GroupSelectionSelectAssistantBtn"));
    }
    else
    {
      buttonAssistant.SetVisibility(Noesis.Visibility.Hidden);
    }

    // initialize data that comes from outside
    m_UIElement.SetGroupName(displayName);
    m_UIElement.SetDescription(description);
    m_UIElement.SetImageSource(imageSource);
    // The group name is kept for CheckInsertion and is passed to the next window. The display name
    // is shown here and also passed on.
    m_GroupName = groupName;
    m_DisplayName = displayName;
  }

  /*
   * Returns the Noesis UI element.
   * It's being called by SelectExtensionFamilyWindow to get the gui root element to add it to the
   * main panel.
   */
  public UIGroupSelectionElement GetUIElement ()
  {
    return m_UIElement;
  }

  /*
   * Callback when button is pressed. Open select single extension window.
   */
  private void OnButtonList(Noesis.BaseComponent b, Noesis.RoutedEventArgs a)
  {
    // mode open list
    this.m_bOpenListMode = true;

    // show a panel if there is no possibility to build CFGs with more than one TM3 (not for the transmitter itself)
    // return false if stop
    bool result = this.CheckInsertion();
    if (result == false)
    {
      return;
    }

    Dictionary<string, object> groupObject;
    // The keys "group" and "displayname" are read by the next window, so they must match its
    // lookups.
    groupObject = new Dictionary<string, object>()
    {
      { "group", this.m_GroupName },
      { "displayname", this.m_DisplayName }
    };

    // open next gui part
    SelectExtensionFamilyWindow.CloseDialog();
    SelectExtensionListWindow.OpenDialog(groupObject);
  }

  /*
   * Callback when button is pressed. Open select extensions wizard window.
   */
  private void OnButtonAssistant(Noesis.BaseComponent b, Noesis.RoutedEventArgs a)
  {
    // mode open wizard
    this.m_bOpenListMode = false;

    // show a panel if there is no possibility to build CFGs with more than one TM3 (not for the transmitter itself)
    // return false if stop
    bool result = this.CheckInsertion();
    if (result == false)
    {
      return;
    }

    Noesis.TextBlock groupName = m_UIElement.FindName<Noesis.TextBlock>("GroupName");
    Dictionary<string, object> groupObject;
    groupObject = new Dictionary<string, object>()
    {
      { "group", this.m_GroupName }, /* For xml file of islands */
      { "displayname", this.m_DisplayName } /* For display text */
    };

    // open next gui part
     SelectExtensionFamilyWindow.CloseDialog();
    SelectExtensionGuidedWindow.OpenDialog(groupObject, false, null);
  }

  /**
   * Check if an insertion of extension is possible.
   * If a CFG is only allowed with one TM3 and there is already a TM3 inserted, an information panel is shown.
   *
   * @return true if insertion ok
   */
  public bool CheckInsertion()
  {
    // The TM4 group is never blocked. A popup is shown and false returned whenever TM3 insertion
    // is impossible for any other group.
    Configuration config = MainWindow.GetInstance().GetProject().GetCurrentConfiguration();
    // With an extension of bus type TM2 present, the user only gets the info popup and is never
    // offered a transmitter.
    bool transceiverConfig = config.ContainsExtensionWithBusType("TM2");

    // TM3 additions are not possible anymore
    if( (transceiverConfig == true) && (this.m_GroupName != "TM4") && (config.IsTm3InsertionPossible() == false))
    {
      GenericInfoPopup.OpenDialog(
        MainWindow.GetString("ExtensionGroupPopUpTitleTxt"),
        MainWindow.GetString("ExtensionGroupNoMoreTM3Txt"),
        MainWindow.GetString("GlobalnCloseTextBtn"));

      return false;
    }

    // TM3 not insertable
    if ((this.m_GroupName != "TM4") && (config.IsTm3InsertionPossible() == false))
    {
      // Adding a transmitter is offered only on island index 0 and not for the TM2 group itself.
      if( (config.GetCurrentIslandIndex() == 0) && (this.m_GroupName != "TM2") )
      {
        // ask user if to add a transmitter
        GenericInfoPopup.OpenDialog(
          MainWindow.GetString("ExtensionGroupPopUpTitleTxt"),
          MainWindow.GetString("ExtensionGroupMaxTm3NumberTxt"),
          MainWindow.GetString("GlobalNoBtn"),
          MainWindow.GetString("GlobalYesBtn"),
          this.OnSenderTransmitterCallback);

        // Returns false at once. If the user confirms, selection goes on in
        // OnSenderTransmitterCallback instead of in the button handler.
        return false;
      }
      else
      {
        GenericInfoPopup.OpenDialog(
          MainWindow.GetString("ExtensionGroupPopUpTitleTxt"),
          MainWindow.GetString("ExtensionGroupNoMoreTM3Txt"),
          MainWindow.GetString("GlobalnCloseTextBtn"));

        return false;
      }
    }
    return true;
  }

  /**
   * Callback if buttons are pressed on popup window, if confirm to add a transmitter.
   */
  private bool OnSenderTransmitterCallback(string ButtonName)
  {
    // Both popup buttons share this callback, so the button name tells them apart. Any button
    // other than Yes just closes.
    if (ButtonName == MainWindow.GetString("GlobalYesBtn"))
    {
      // add sender
      Configuration config = MainWindow.GetInstance().GetProject().GetCurrentConfiguration();
      // The transmitter is added before the next window opens, so that window works on the updated
      // configuration.
      config.AddPart(Configuration.GetTransmitterId(), false);

      // continue with selecting extension
      Noesis.TextBlock groupName = m_UIElement.FindName<Noesis.TextBlock>("GroupName");
      Dictionary<string, object> groupObject;
      groupObject = new Dictionary<string, object>()
      {
        { "group", this.m_GroupName }, /* For xml file of islands */
        { "displayname", this.m_DisplayName } /* For display text */
      };

      // open next gui part
      SelectExtensionFamilyWindow.CloseDialog();

      // Uses the mode recorded by whichever button started the check.
      if( this.m_bOpenListMode == false )
      {
        SelectExtensionGuidedWindow.OpenDialog(groupObject, false, null);
      }
      else
      {
        SelectExtensionListWindow.OpenDialog(groupObject); // open list selection mode
      }
      // Returns true whether or not Yes was pressed.
      return true;
    }

    // close panel
    return true;
  }
}
