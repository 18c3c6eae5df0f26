using Noesis;
using System;

public class GenericInfoPopup
{
 /**
  * Adds the GenericInfoPopup to the main window.
  *
  * @return returns at GenericInfoPopup instance
  */
	private static UIGenericInfoPopup m_UIGenericInfoPopup;
  /// <summary>
  /// Both buttons get the same callback, so the two button names must differ for the callback to
  /// tell them apart.
  /// </summary>
  public static GenericInfoPopup OpenDialog(string title, string text, string button1Name, string button2Name, System.Func<string,bool> buttonCallback)
	{
    GenericInfoPopup generic = new GenericInfoPopup();

    // one extra method for manual implementation of the data binding of the window
    generic.Init();

    // bind and set data
    generic.SetTitle(title);
    generic.SetDescription(text);
    generic.SetButton1Name(button1Name);
    generic.SetButton2Name(button2Name);
    generic.SetButton1Callback(buttonCallback);
    generic.SetButton2Callback(buttonCallback);

    // return instance
    return generic;
  }

  /// <summary>
  /// A single-button popup with button 2 hidden. The callback may be null.
  /// </summary>
  public static GenericInfoPopup OpenDialog(string title, string text, string button1Name, System.Func<string, bool> buttonCallback = null)
  {
    GenericInfoPopup generic = new GenericInfoPopup();

    // one extra method for manual implementation of the data binding of the window
    generic.Init();

    // bind and set data
    generic.SetTitle(title);
    generic.SetDescription(text);
    generic.SetButton1Name(button1Name);
    generic.HideButton2();

    generic.SetButton1Callback(buttonCallback);

    // return instance
    return generic;
  }

 /**
  * Removes the GenericInfoPopup.
  */
  public static void CloseDialog()
  {
    // Removes whichever popup Init created last.
    MainWindow.RemoveUIElement(m_UIGenericInfoPopup);
  }

	/////////////////////////
  // non static member functions

  // add the GenericInfoPopup to the main window
  private UIGenericInfoPopup Init()
  {
    m_UIGenericInfoPopup = new UIGenericInfoPopup();
    MainWindow.AddUIElement(m_UIGenericInfoPopup);

    return m_UIGenericInfoPopup;
  }

  // close this instance
  public void Close()
  {
    CloseDialog();
  }

  // title of the panel, displayed in the upper region
  public void SetTitle (string title)
	{
		m_UIGenericInfoPopup.SetTitle (title); 
	}

  // description of the panel, displayed in the center
  public void SetDescription(string text)
  {
    m_UIGenericInfoPopup.SetDescription(text);
  }

  // button 1 name
  public void SetButton1Name (string name)
	{
    m_UIGenericInfoPopup.SetButton1name(name);
  }

  // button 2 name
  public void SetButton2Name(string name)
  {
    m_UIGenericInfoPopup.SetButton2name(name);
  }

  // hide button 2
  public void HideButton2()
  {
    m_UIGenericInfoPopup.HideButton2();
  }

 /**
  * The caller can get the button name so he knows which popup button was ressponsible for the fire.
  */
  public void SetButton1Callback(System.Func<string,bool> callback)
  {
    m_UIGenericInfoPopup.SetButton1Callback(callback);
  }


  /**
  * The caller can get the button name so he knows which popup button was ressponsible for the fire.
  */
  public void SetButton2Callback(System.Func<string,bool> callback)
  {
    m_UIGenericInfoPopup.SetButton2Callback(callback);
  }
}
