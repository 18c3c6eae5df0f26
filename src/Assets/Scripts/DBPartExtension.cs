/*
 * Reads an extension part from XML: family, bus type, category and connector keys, physical size,
 * compatibility tables and connections. The category and connector keys are turned into text only
 * when GetCategory or GetConnector is called. The compatible, connections and physicalsize
 * elements are all optional.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using System;

public class DBPartExtension : DBPart {
  public PhysicalSize Size { get; set; }
  public string Family { get; set; }
  public string Category { get; set; }
  public string Bustype { get; set; }
  public string Connector { get; set; }
  public Dictionary<string, string> INController { get; set; }
  public Dictionary<string, string> EXController { get; set; }
  public List<Connection> Connections { get; set; }
  public override void Init(XElement data) {
    base.Init(data);
    Family = (string)data.Element("family");
    // A missing category still yields the key "enum.category.", so Category is never null after
    // Init.
    Category = "enum.category." + (string)data.Element("category");
    Bustype = (string)data.Element("bustype");
    Connector = string.Format("enum.connector.{0}", (string)data.Element("connector"));
    if (data.Element("physicalsize") != null)
      Size = new PhysicalSize((float)data.Element("physicalsize").Element("width"), (float)data.Element("physicalsize").Element("height"), (float)data.Element("physicalsize").Element("depth"));
    else
      Size = new PhysicalSize();
    // INController always exists after Init, but EXController is assigned only inside the
    // compatible branch, so an extension without compatible never assigns it.
    INController = new Dictionary<string, string>();
    if (data.Element("compatible") != null) {
      IEnumerable<XElement> incP =
          from inc in data.Element("compatible").Elements("include")
          select inc;
      foreach (var i in incP)
        INController.Add((string)i.Element("value"), (string)i.Element("type"));
      if (data.Element("compatible").Elements("exclude") != null) {
        incP =
          from inc in data.Element("compatible").Elements("exclude")
          select inc;
        EXController = new Dictionary<string, string>();
        foreach (var i in incP)
          EXController.Add((string)i.Element("value"), (string)i.Element("type"));
      }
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
  public string GetConnector() {
    try {
      // Connector holds the complete key built in Init; any exception from the lookup returns the
      // marker text instead.
      return MainWindow.GetString(Connector);
    }
    catch (System.Exception) {
      return "---NO CONNECTOR!---";
    }
  }
  /// <summary>
  /// Returns the localized category when the string database has the key, otherwise Family. For
  /// example, category "io" with no enum.category.io entry returns the family string; an empty
  /// string comes back only if Category is null.
  /// </summary>
  public override string GetCategory() {
    String c = string.Empty;
    if(Category != null) {
      if(MainWindow.GetStringDB().StringExists(Category)) {
        c = MainWindow.GetString(Category);
      }
      else {
        c = Family;
      }
    }
    return c;
  }
}
