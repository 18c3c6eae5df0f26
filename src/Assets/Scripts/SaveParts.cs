using System.Collections.Generic;

/// <summary>
/// One part of a configuration as it is written to a project file
/// </summary>
public class SaveParts
{
    public string m_Identifier;
    /// <summary>
    /// A list allows repeated cartridges; accessory keys are unique.
    /// </summary>
    public List<string> m_Cartridges;
    public Dictionary<string, int> m_Accessories;
}
