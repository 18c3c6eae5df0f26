/*
 * Builds a cartridge part from XML. The connector is turned into display text at once, then the
 * physical size, the connection list and the include/exclude compatibility tables keyed by value
 * are read. The connections and compatible elements must both be present, because calling Elements
 * on a missing element throws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class DBPartCartridge : DBPart {
  public PhysicalSize Size { get; set; }
  public string Connector { get; set; }
  public List<Connection> Connections { get; set; }
  public Dictionary<string, string> INController { get; set; }
  public Dictionary<string, string> EXController { get; set; }
  public override void Init(XElement data) {
    base.Init(data);
    // A connector value "x" becomes the key enum.connector.x; there is no try/catch here, so an
    // exception from the lookup leaves Init.
    Connector = MainWindow.GetString(string.Format("enum.connector.{0}", (string)data.Element("connector")));
    // A missing physicalsize gives a default PhysicalSize; when it is present, width, height and
    // depth must all exist, since casting a missing element to float throws.
    if (data.Element("physicalsize") != null)
      Size = new PhysicalSize((float)data.Element("physicalsize").Element("width"), (float)data.Element("physicalsize").Element("height"), (float)data.Element("physicalsize").Element("depth"));
    else
      Size = new PhysicalSize();
    IEnumerable<XElement> connectionsXML =
      from con in data.Element("connections").Elements()
      select con;
    Connections = new List<Connection>();
    foreach (XElement con in connectionsXML) {
      // wenn optional includeds HS vorhanden
      int counths = 0;
      if (con.Element("includedhighspeed") != null) {
        counths = (int)con.Element("includedhighspeed");
      }
      // Casting a missing count to int throws, so every connection entry must carry one.
      Connections.Add(new Connection((string)con.Element("type"), (int)con.Element("count"), (string)con.Element("connector"), counths));
    }
    IEnumerable<XElement> incP =
      from inc in data.Element("compatible").Elements("include")
      select inc;
    INController = new Dictionary<string, string>();
    // Two include entries with the same value make Dictionary.Add throw and stop Init.
    foreach (var i in incP)
      INController.Add((string)i.Element("value"), (string)i.Element("type"));
    EXController = new Dictionary<string, string>();
    if (data.Element("compatible").Elements("exclude") != null) {
      incP =
        from inc in data.Element("compatible").Elements("exclude")
        select inc;
      foreach (var i in incP)
        EXController.Add((string)i.Element("value"), (string)i.Element("type"));
    }
  }
}
