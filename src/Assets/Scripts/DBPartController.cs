/*
 * Reads a controller part from XML and keeps most fields as raw strings. The description fields
 * are stored as string keys, and the connector and supply voltage are combined into keys inside
 * their getters; MainWindow.GetString resolves all of them only when a getter is called. Each
 * getter returns a fixed marker text if the lookup throws, so callers always get a string back. A
 * missing slots element leaves Slots unassigned, while Connections is always a list, empty when
 * connections is absent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class DBPartController : DBPart {
  public string Family { get; set; }
  public string Format { get; set; }
  public string Motion { get; set; }
  public string Fieldbus { get; set; }
  public string Ethernet { get; set; }
  public string Connector { get; set; }
  public string Cartridgeslots { get; set; }
  public string Description_logicio { get; set; }
  public string Description_communication { get; set; }
  public string Supplyvoltage { get; set; }
  public PhysicalSize Size { get; set; }
  public Dictionary<int, int[,]> Slots { get; set; }
  public List<Connection> Connections { get; set; }
  public override void Init(XElement data) {
    base.Init(data);
    Family = (string)data.Element("family");
    Format = (string)data.Element("format");
    Motion = (string)data.Element("motion");
    Fieldbus = (string)data.Element("fieldbus");
    Ethernet = (string)data.Element("ethernet");
    Connector = (string)data.Element("connector");
    Cartridgeslots = (string)data.Element("cartridgeslots");
    // Concatenating a missing element yields just the prefix, such as
    // "enum.description_communication.", so a key is built even without the element.
    Description_communication = "enum.description_communication." + (string)data.Element("description_communication");
    Description_logicio = "enum.description_logicio." + (string)data.Element("description_logicio");
    // Stored as empty rather than null, so GetSupplyvoltage then looks up the key
    // "enum.supplyvoltage.".
    if (data.Element("supplyvoltage") != null)
      Supplyvoltage = (string)data.Element("supplyvoltage");
    else
      Supplyvoltage = string.Empty;
    if (data.Element("physicalsize") != null)
      Size = new PhysicalSize((float)data.Element("physicalsize").Element("width"), (float)data.Element("physicalsize").Element("height"), (float)data.Element("physicalsize").Element("depth"));
    else
      Size = new PhysicalSize();
    XElement slots = data.Element("slots");
    if (data.Element("slots") != null) {
      IEnumerable<XElement> sloteles =
        from slot in slots.Elements()
        select slot;
      Slots = new Dictionary<int, int[,]>();
      // Each slot maps its number attribute to a 1x2 array {{left, top}}. For example, slot 2 at
      // left 10 and top 40 gives Slots[2][0,0] = 10 and Slots[2][0,1] = 40. A repeated number
      // makes Dictionary.Add throw.
      foreach (XElement s in sloteles)
        Slots.Add((int)s.Attribute("number"), new int[,] { { (int)s.Element("physicalposition").Element("left"), (int)s.Element("physicalposition").Element("top") } });
    }
    Connections = new List<Connection>();
    if (data.Element("connections") != null) {
      IEnumerable<XElement> connectionsXML =
        from con in data.Element("connections").Elements()
        select con;
      foreach (XElement con in connectionsXML) {
        // wenn optional includeds HS vorhanden
        int counths = 0;
        if (con.Element("includedhighspeed") != null) {
          counths = (int)con.Element("includedhighspeed");
        }
        Connections.Add(new Connection((string)con.Element("type"), (int)con.Element("count"), (string)con.Element("connector"), counths));
      }
    }
  }
  public string GetSupplyvoltage() {
    try {
      // A supply voltage "24" is looked up as enum.supplyvoltage.24.
      return MainWindow.GetString(string.Format("enum.supplyvoltage.{0}", Supplyvoltage));
    }
    catch (System.Exception) {
      return "---NO SUPPLYVOLTAGE!---";
    }
  }
  public string GetConnector() {
    try {
      // Same pattern as GetSupplyvoltage, with the key built from the raw connector value.
      return MainWindow.GetString(string.Format("enum.connector.{0}", Connector));
    }
    catch (System.Exception) {
      return "---NO CONNECTOR!---";
    }
  }
  public string GetDescription_logicio() {
    try {
      // Description_logicio already holds the full key built in Init, so it is passed on
      // unchanged.
      return MainWindow.GetString(Description_logicio);
    }
    catch (System.Exception) {
      return "---NO DESCRIPTION_LOGICIO!---";
    }
  }
  public string GetDescription_communication() {
    try {
      return MainWindow.GetString(Description_communication);
    }
    catch (System.Exception) {
      return "---NO DESCRIPTION_COMMUNICATION!---";
    }
  }
}
