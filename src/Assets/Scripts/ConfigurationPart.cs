/*
 * Wraps one placed part of a configuration: it looks the identifier up in the part database, keeps
 * the cartridges and accessory counts chosen for it, and drives the Noesis element that shows it.
 * Init must run first, since it creates the UI element that every other UI call uses;
 * UpdateUIElement then picks a picture, sizes it and wires the select button to OnSelectPart. Each
 * change to the identifier, cartridges or accessories is mirrored into the project's parts list
 * through paired add and remove calls, so an entry is added once per unit and taken out by the
 * matching remove.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class which encapsulates the entire logic for displaying parts and
/// modifying configurations
/// </summary>
public class ConfigurationPart
{
    /// <summary>
    /// Created by Init and null until then, so UI calls made before Init have no element to work
    /// on.
    /// </summary>
    private Noesis.UIConfigurationPart m_UIConfigPart;
    private string m_Identifier;
    /// <summary>
    /// Database record for m_Identifier, or null when the identifier is not in the database;
    /// refreshed by Init and UpdateDBPart.
    /// </summary>
    private DBPart m_DBPart;
    /// <summary>
    /// Container the UI element sits in; it must be set through SetPanel before RemoveFromPanel or
    /// Remove is called.
    /// </summary>
    private Noesis.Panel m_oPanel;
    /// <summary>
    /// True exactly when m_DBPart is null; Init and UpdateDBPart keep the two in step.
    /// </summary>
    private bool m_bDeviceUnknown;
    /// <summary>
    /// Cartridge identifiers, one entry per unit, so a repeated identifier stands for two units in
    /// the parts list.
    /// </summary>
    private List<String> m_oCartridges = new List<String>();
    /// <summary>
    /// Accessory identifier mapped to a count; a count of 0 or less adds nothing to the parts list.
    /// </summary>
    private Dictionary<string, int> m_oAccessories = new Dictionary<string, int>();
    private bool m_bCaptureMode;
    /// <summary>
    /// Pixel width of the shown picture, stored by UpdateUIElement and read through GetGfxWidth.
    /// </summary>
    private int m_nGfxWidth;

    /// <summary>
    /// Create a new UIConfigurationPart
    /// </summary>
    /// <param name="strIdentifier"></param>
    /// <returns></returns>
    public Noesis.UIConfigurationPart Init(string strIdentifier)
    {
        m_UIConfigPart = new Noesis.UIConfigurationPart();
        m_Identifier = strIdentifier;

        m_DBPart = MainWindow.GetDB().GetPartByIdentifier(m_Identifier);
        if (m_DBPart == null)
        {
            m_bDeviceUnknown = true;
        }
        else
        {
            m_bDeviceUnknown = false;
        }

        m_bCaptureMode = false;

        m_nGfxWidth = 0;

        // The returned element has no picture, name or button callback yet; UpdateUIElement sets
        // those.
        return m_UIConfigPart;
    }

    /// <summary>
    /// Callback method which is called by the button of the UIConfigurationPart
    /// </summary>
    /// <param name="b"></param>
    /// <param name="a"></param>
    public void OnSelectPart(Noesis.BaseComponent b, Noesis.RoutedEventArgs a)
    {
	    // Look for alternative parts ...
        string family = GetFamily();

        // Marks the configuration that holds this part as current before either dialog opens.
        MainWindow.GetInstance().GetProject().SetCurrentConfigIndexByPart(this);

        bool isController = false;
        // An unknown part has no database type, so the project is asked whether it counts as a
        // controller; a known part is a controller only when its type is "controller".
        if (IsDeviceUnknown())
        {
            isController = MainWindow.GetInstance().GetProject().IsUnknownPartController(this);
        }
        else
        {
            if (GetType() == "controller")
                isController = true;
        }

        if (isController)
        {
            // The controller dialog gets only the family, while the extension dialog also gets the
            // identifier as "displayname"; both receive true and this part.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"group", family}
            };
            SelectControllerGuidedWindow.OpenDialog(parameters, true, this);
        }
        else
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"group", family},
                {"displayname", m_Identifier}
            };
            SelectExtensionGuidedWindow.OpenDialog(parameters, true, this);
        }
		
    }

    public string GetIdentifier()
    {
        return m_Identifier;
    }

    /// <summary>
    /// Change the DeviceIdentifier
    /// </summary>
    /// <param name="strIdentifier"></param>
    public void ChangeTo(string strIdentifier)
    {
        // Passing the current identifier is a no-op, so the parts list is left untouched.
        if (m_Identifier != strIdentifier)
        {
            // Remove from Parts List an add the new identifier
            MainWindow.GetInstance().GetProject().RemoveFromPartsList(m_Identifier);
            MainWindow.GetInstance().GetProject().AddToPartsList(strIdentifier);
            // Cartridges and accessories stay attached and keep their parts-list entries; only the
            // part's own entry is swapped.
            m_Identifier = strIdentifier;

            // Reloads the record and redraws, so an identifier missing from the database turns the
            // part unknown.
            UpdateDBPart();

            MainWindow.GetInstance().SetAnnotationUpdateFlag(true);
        }
    }

    /// <summary>
    /// Old entries leave the parts list before the field is reassigned, because
    /// RemoveCartridgesFromPartsList reads m_oCartridges; swapping the order would remove the new
    /// cartridges instead. The passed list object itself is stored, so later edits to it by the
    /// caller change this part's cartridges without touching the parts list.
    /// </summary>
    public void ChangeCartridges(List<string> newCartridges)
    {
        // Remove old cartridges from List of parts
        RemoveCartridgesFromPartsList();

        m_oCartridges = newCartridges;
        for (int i = 0; i < m_oCartridges.Count; i++)
        {
            MainWindow.GetInstance().GetProject().AddToPartsList(m_oCartridges[i]);
        }
    }

    /// <summary>
    /// Appends without removing existing cartridges; each new identifier is added to the parts list
    /// once, so passing a cartridge already held gives a second unit.
    /// </summary>
    public void AddCartridges(List<string> newCartridges)
    {
        m_oCartridges.AddRange(newCartridges);

        for (int i = 0; i < newCartridges.Count; i++)
        {
            MainWindow.GetInstance().GetProject().AddToPartsList(newCartridges[i]);
        }

    }

    /// <returns>Number of Cartridges</returns>
    public int GetCartridgeCount()
    {
        return m_oCartridges.Count;
    }

    /// <summary>
    /// Same order rule as ChangeCartridges: the old accessory units are removed while
    /// m_oAccessories still holds the old map.
    /// </summary>
    public void ChangeAccessories(Dictionary<string, int> newAccessories)
    {
        // Remove old accessories from List
        RemoveAccessoriesFromPartsList();

        m_oAccessories = newAccessories;

        foreach (KeyValuePair<string, int> pair in m_oAccessories)
        {
            // Each accessory is added Value times: {"A": 2, "B": 0} adds "A" twice and "B" not at
            // all.
            for (int i = pair.Value; i > 0; i--)
            {
                MainWindow.GetInstance().GetProject().AddToPartsList(pair.Key);
            }
        }
    }

    public bool HasCartridges()
    {
        if (m_oCartridges.Count > 0)
            return true;
        return false;
    }

    public bool HasAccessories()
    {
        if (m_oAccessories.Count > 0)
            return true;
        return false;
    }

    /// <summary>
    /// Returns the stored list itself; editing it bypasses the parts-list bookkeeping done by
    /// ChangeCartridges and AddCartridges.
    /// </summary>
    public List<string> GetCartridges()
    {
        return m_oCartridges;
    }

    public Dictionary<string, int> GetAccessories()
    {
        return m_oAccessories;
    }

    /// <summary>
    /// Returns the type of the part.
    /// </summary>
    /// <returns>extension, controller or unknown</returns>
    public string GetType()
    {
        // A part missing from the database reports "unknown"; otherwise the record's Type string
        // is returned as is.
        if (m_DBPart == null)
            return "unknown";
        return m_DBPart.Type;
    }

    /// <returns>the DB part</returns>
    public DBPart GetPart()
    {
        return m_DBPart;
    }

    /// <summary>
    /// Returns the family that the part belongs to
    /// for controllers and extensions.
    /// </summary>
    /// <returns></returns>
    public string GetFamily()
    {
        // Casts by the Type string, so a record typed "controller" must be a DBPartController and
        // one typed "extension" a DBPartExtension, or the cast throws. Any other type, including
        // an unknown part, gives "unknown".
        if (GetType() == "controller")
            return ((DBPartController)m_DBPart).Family;
        else if (GetType() == "extension")
            return ((DBPartExtension)m_DBPart).Family;
        return "unknown";
    }

    /// <summary>
    /// The picture name is the identifier itself; UpdateUIElement loads it from
    /// ExternalData/img_front.
    /// </summary>
    public string GetConfigImage()
    {
        return m_Identifier;
    }

    public float GetPhysicalWidth()
    {
        if (GetType() == "controller")
            return ((DBPartController)m_DBPart).Size.Width;
        if (GetType() == "extension")
            return ((DBPartExtension)m_DBPart).Size.Width;
        // Fallback for unknown parts and any type other than controller or extension: 40 wide here
        // and 90 high in GetPhysicalHeight.
        return 40.0f;
    }

    public float GetPhysicalHeight()
    {
        if (GetType() == "controller")
            return ((DBPartController)m_DBPart).Size.Height;
        if (GetType() == "extension")
            return ((DBPartExtension)m_DBPart).Size.Height;
        return 90.0f;
    }

    public void ShowAnnotations(bool bShow)
    {
        m_UIConfigPart.ShowDeviceName(bShow);
    }

    public Dictionary<string, int> GetConnectionsDictionary()
    {
        // Sums connection counts per connection type. For a controller with {"X": 8} and one
        // cartridge with {"X": 4, "Y": 2} the result is {"X": 12, "Y": 2}; an unknown part gives
        // an empty dictionary.
        Dictionary<string, int> aConnections = new Dictionary<string, int>();

        if (m_DBPart == null)
            return aConnections;

        // Get connections of device
        if (m_DBPart is DBPartController)
        {
            foreach (DBPart.Connection conn in ((DBPartController)m_DBPart).Connections)
            {
                if (aConnections.ContainsKey(conn.Type))
                {
                    aConnections[conn.Type] += conn.Count;
                }
                else
                {
                    aConnections.Add(conn.Type, conn.Count);
                }
            }

            // check cartridges
            foreach (string strIdentifier in m_oCartridges)
            {
                // Cartridges count only for controllers; identifiers missing from the database or
                // not resolving to a cartridge are skipped.
                DBPartCartridge part = MainWindow.GetDB().GetPartByIdentifier(strIdentifier) as DBPartCartridge;
                if (part == null)
                {
                    continue;
                }
                foreach (DBPart.Connection conn in part.Connections)
                {
                    if (aConnections.ContainsKey(conn.Type))
                    {
                        aConnections[conn.Type] += conn.Count;
                    }
                    else
                    {
                        aConnections.Add(conn.Type, conn.Count);
                    }
                }
            }
        }
        // Extensions contribute only their own connections; any cartridges they hold are not
        // added.
        if (m_DBPart is DBPartExtension)
        {
            foreach (DBPart.Connection conn in ((DBPartExtension)m_DBPart).Connections)
            {
                if (aConnections.ContainsKey(conn.Type))
                {
                    aConnections[conn.Type] += conn.Count;
                }
                else
                {
                    aConnections.Add(conn.Type, conn.Count);
                }
            }
        }

        return aConnections;
    }

    public int GetCurrentValue(string strBus)
    {
        // An unknown part reports 0 for every bus.
        if (m_DBPart == null)
            return 0;

        return m_DBPart.GetPower(strBus);
    }

    public string GetBusType()
    {
        if (m_DBPart == null)
            return "unknown";
        return ((DBPartExtension)m_DBPart).Bustype;
    }

    /// <summary>
    /// Known parts use their own image at its natural size; unknown parts, or known parts whose
    /// image is not found, fall back to "NoGfx" stretched to physical size times 2.7.
    /// </summary>
    public void UpdateUIElement()
    {
        // scale part according to physical width

        int nWidth = (int)GetPhysicalWidth();
        int nHeight = (int)GetPhysicalHeight();

        string strGfxName = "NoGfx";
        bool bUsePhysicalSize = true;

        if (!IsDeviceUnknown())
        {
            strGfxName = GetConfigImage();
            bUsePhysicalSize = false;
        }

        Texture2D texture = Resources.Load("ExternalData/img_front/" + strGfxName) as Texture2D;
        if (texture == null)
        {
            strGfxName = "NoGfx";
            texture = Resources.Load("ExternalData/img_front/" + strGfxName) as Texture2D;
            bUsePhysicalSize = true;
        }

        Noesis.Image image = m_UIConfigPart.FindName<Noesis.Image>("Image");
        Noesis.TextureSource unityTexture = new Noesis.TextureSource(texture);
        image.SetSource(unityTexture);

        if (bUsePhysicalSize)
        {
            // Example: an unknown part uses 40 x 90, so the image becomes 108 x 243 pixels and the
            // gfx width 108.
            image.SetWidth(((int)(nWidth * 2.7f)));
            image.SetHeight(((int)(nHeight * 2.7f)));
            image.SetStretch(Noesis.Stretch.Fill);

            SetGfxWidth((int)(nWidth * 2.7f));
        }
        else
        {
            // NaN width and height leave sizing to layout, which with Stretch None shows the
            // texture at its own pixel size; the texture width is stored as the gfx width.
            image.SetWidth(Single.NaN);
            image.SetHeight(Single.NaN);
            image.SetStretch(Noesis.Stretch.None);
            SetGfxWidth(texture.width);
        }

        if (!IsDeviceUnknown())
        {
            // Known parts show their identifier; unknown ones show a localized placeholder and set
            // the element's unknown state.
            SetDeviceName(m_Identifier);
            m_UIConfigPart.SetUnknown(false);
        }
        else
        {
            SetDeviceName(MainWindow.GetString("DBPartUnknownDisplayNameTxt"));
            m_UIConfigPart.SetUnknown(true);
        }

        // The select button callback is set on every redraw, including those triggered by
        // SetCaptureMode and UpdateDBPart.
        m_UIConfigPart.SetButtonCallback(OnSelectPart);
    }

    public void SetButtonEnabled(bool enabled)
    {
        m_UIConfigPart.SetButtonEnabled(enabled);
    }

    public void SetPanel(Noesis.Panel oPanel)
    {
        m_oPanel = oPanel;
    }

    /// <summary>
    /// Removes itself and it's references to cartridge and accessories 
    /// from part list and removes itself from the UIElement.
    /// </summary>
	public void Remove()
	{
	    MainWindow.GetInstance().GetProject().RemoveFromPartsList(m_Identifier);

        RemoveCartridgesFromPartsList();
        RemoveAccessoriesFromPartsList();
        RemoveFromPanel();
	}


    /// <summary>
    /// Just removes the itself from the UIElement
    /// </summary>
    public void RemoveFromPanel()
    {
        // Only detaches the element; parts-list entries for the part, its cartridges and
        // accessories stay as they are.
        m_oPanel.GetChildren().Remove(m_UIConfigPart);
    }

    private void RemoveCartridgesFromPartsList()
    {
        // Mirrors the add loops: one removal per cartridge entry, and Value removals per accessory
        // in the next method.
        for (int i = 0; i < m_oCartridges.Count; i++)
        {
            MainWindow.GetInstance().GetProject().RemoveFromPartsList(m_oCartridges[i]);
        }
    }

    private void RemoveAccessoriesFromPartsList()
    {
        foreach (KeyValuePair<string, int> pair in m_oAccessories)
        {
            for (int i = pair.Value; i > 0; i--)
            {
                MainWindow.GetInstance().GetProject().RemoveFromPartsList(pair.Key);
            }
        }
    }

    public void SetDeviceName(string strText)
    {
        m_UIConfigPart.SetDeviceNameText(strText);
    }

    public float GetUIWidth()
    {
        return m_UIConfigPart.GetActualWidth() - 20;
    }

    public bool IsDeviceUnknown()
    {
        return m_bDeviceUnknown;
    }

    public void UpdateDBPart()
    {
        // Same lookup as Init, followed by a redraw so the name, picture and unknown state match
        // the new record.
        m_DBPart = MainWindow.GetDB().GetPartByIdentifier(m_Identifier);
        if (m_DBPart == null)
        {
            m_bDeviceUnknown = true;
        }
        else
        {
            m_bDeviceUnknown = false;
        }
        UpdateUIElement();
    }

    /// <summary>
    /// Adds itself to the PartsList and all it's accessories and cartridges.
    /// </summary>
	public void AddToPartsList()
	{
	    // Entries added here are exactly those Remove takes out again; the panel is not touched.
	    MainWindow.GetInstance().GetProject().AddToPartsList(m_Identifier);

		// accessories
		foreach (KeyValuePair<string, int> pair in m_oAccessories)
		{
            for (int i = 0; i < pair.Value; i++)
            {
                MainWindow.GetInstance().GetProject().AddToPartsList(pair.Key);
            }
			
		}
        // cartridges
        for (int i = 0; i < m_oCartridges.Count; i++)
        {
            MainWindow.GetInstance().GetProject().AddToPartsList(m_oCartridges[i]);
        }
    }

    /// <param name="bCapture">Activates or deactivates capture mode</param>
    public void SetCaptureMode(bool bCapture)
    {
        // Capture mode disables the select button and redraws; leaving it enables the button
        // again.
        m_bCaptureMode = bCapture;
        if (bCapture)
        {
            m_UIConfigPart.SetButtonEnabled(false);
        }
        else
        {
            m_UIConfigPart.SetButtonEnabled(true);
        }
        UpdateUIElement();
    }

    public void SetGfxWidth(int width)
    {
        m_nGfxWidth = width;
    }

    public int GetGfxWidth()
    {
        return m_nGfxWidth;
    }
}
