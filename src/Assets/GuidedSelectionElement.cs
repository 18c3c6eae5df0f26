using Noesis;

/**
 * Noesis UI helper class for combo box selection and other functionality.
 */
public class GuidedSelectionElement
{

  // single selected value of boxes
  private static int m_selectedItem = -1;

  // update delagate declaration
  public delegate void OnUpdateEvent();

  // update event callback
  public event OnUpdateEvent m_OnUpdate;

  //default string
  private string m_strDefault = string.Empty;

  // combo ui name
  private string m_ComboUIName;

  // combo box element
  private ComboBox m_ComboBox;

  private bool m_bLogged = false;

  // New Version
  private static GCScrollViewerList.ScrollViewerListObject oScrollViewerListObject;

  // Constructor
  public GuidedSelectionElement (UIAssistantSelectionElement containerElement, string comboUIName, OnUpdateEvent callbackMethod, string description)
  { 
    m_ComboUIName = comboUIName;
    // The container must hold elements named comboUIName plus "Box" and comboUIName plus "Name".
    m_ComboBox = containerElement.FindName<ComboBox>(comboUIName + "Box");

    // gui description text
    Noesis.TextBlock comboDescription = containerElement.FindName<Noesis.TextBlock>(comboUIName + "Name");
    comboDescription.SetText(description);
    comboDescription.SetWidth(350.0f);

    #region New Version
   
    // Depends on the ComboBox template: the ToggleButton must be the first child of its first
    // visual child.
    Visual child = VisualTreeHelper.GetChild(m_ComboBox, 0);
    ToggleButton tb = VisualTreeHelper.GetChild(child, 0).As<ToggleButton>();

    // Unchecked fires when the drop-down toggle turns off, so OnLogged runs each time the list
    // closes.
    tb.Unchecked += this.OnLogged;

    #endregion

    // add callback
    this.m_OnUpdate += callbackMethod;
  }

  // Getters
  #region Getters

  /*
   * Returns the identifier name for this instance.
   */
  public string GetComboUIName()
  {
    return this.m_ComboUIName;
  }

	
  private void OnLogged(BaseComponent b, RoutedEventArgs a)
  {
      // Marked as logged only when the list closes without the mouse directly over the box. The
      // update event fires either way.
      if (!m_ComboBox.GetIsMouseDirectlyOver())
      {
          //colour of the combo boxes if changed (actually no need for it)
          m_ComboBox.SetBackground(new Noesis.SolidColorBrush(Noesis.Color.Parse("lightblue")));
          SetLoggedIn(true);
      }

      // call update event
	  this.m_OnUpdate();
	}

  // get the combobox state.
  public int GetSelectedIndex()
  {
    return this.m_ComboBox.GetSelectedIndex ();
  }

  // get the selected item tex from combobox
  public string GetSelectedItem()
  {
    string itemText = string.Empty;

    // there is no selectedItem index when currently opening the combobox
    if (this.m_ComboBox.GetSelectedItem () != null)
		{
			ComboBoxItem item = this.m_ComboBox.GetSelectedItem().As<ComboBoxItem>();
			// Assumes string content in a ComboBoxItem, as AddItem creates.
			itemText = item.GetContent ().AsString ();
		}

    return itemText;
  }
#endregion

  // Setters

  // remove all comboxitem containers in combobox
  public void Clear()
  {
    this.m_ComboBox.GetItems ().Clear ();
  }

  public bool IsLoggedIn()
  {
      return m_bLogged;
  }

  public void SetLoggedIn(bool bLogged)
  {
      m_bLogged = bLogged;
  }

  // add item to combobox
  public void AddItem(string item)
  {
     // empty string is not wanted, comboxitem is not trashable, so user gets an empty string
    if( item == null)
    {
      item = string.Empty;
    }

    ComboBoxItem comboBoxItem = new ComboBoxItem ();
    comboBoxItem.SetContent (item);
    this.m_ComboBox.GetItems ().Add (comboBoxItem);
  }


  // set selection to default index
  public void SetDefault()
  {
    // find default index and set it
		if(m_strDefault.Length > 0)
		{
			bool bSetDefault = this.SelectItem(m_strDefault);
			if(bSetDefault == false)
			{
				//select first item in list	
				this.m_ComboBox.SetSelectedIndex (0);
			}
		}
    else
		{
			// select first item in list
			this.m_ComboBox.SetSelectedIndex (0);
		}
    //colour of the combo boxes if changed (actually no need for it)
    m_ComboBox.SetBackground(new Noesis.SolidColorBrush(Noesis.Color.Parse("transparent")));
  }

  public void SetComboBoxBackgroundColor(string color)
  {
    m_ComboBox.SetBackground(new Noesis.SolidColorBrush(Noesis.Color.Parse(color)));
  }

  /// <summary>
  /// Only stores the value. It takes effect at the next SetDefault, and an empty string there means
  /// the first item.
  /// </summary>
  public void InitDefault(string strDefault)
  {
	  m_strDefault = strDefault;
  }

  // set selected item
  public bool SelectItem(string item)
  {
		ItemCollection itemCollection = this.m_ComboBox.GetItems ();
		// With duplicate texts, the first match is selected.
		for (uint i = 0; i < itemCollection.Count(); i++) 
		{
			ComboBoxItem comboBoxItem = itemCollection.Get (i).As<ComboBoxItem> ();
			if (item == comboBoxItem.GetContent ().AsString ())
			{
				this.m_ComboBox.SetSelectedIndex ((int)i);
				return true;
			}
		}
		return false;
  }

  // set selected item
  public void SelectItemByIndex(int nIndex)
  {
      ItemCollection itemCollection = this.m_ComboBox.GetItems();
      for (uint i = 0; i < itemCollection.Count(); i++)
      {
          ComboBoxItem comboBoxItem = itemCollection.Get(i).As<ComboBoxItem>();
          if (i == nIndex)
          {
              this.m_ComboBox.SetSelectedIndex((int)i);
              return;
          }
      }
  }

	/// set active state
	public void SetEnabled(bool bEnabled)
	{
		this.m_ComboBox.SetIsEnabled ( bEnabled );
	}

  /// get default value string
  public string GetDefault()
  {
      return m_strDefault;
  }

   
}
