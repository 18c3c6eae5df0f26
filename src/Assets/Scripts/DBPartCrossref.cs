/*
 * Reads a cross-reference part from XML: its size, a connection list holding only type and count,
 * vendor, supply voltage and a list of substitutions. Each substitution is the text of its
 * substitutionpart children in document order. The connections and substitutions elements must be
 * present, or Init throws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class DBPartCrossref : DBPart {
  public PhysicalSize Size { get; set; }
  public List<Connection> Connections { get; set; }
  public string Vendor { get; set; }
  public string SupplyVoltage { get; set; }
  public List<List<string>> Substitutions { get; set; }
  public override void Init(XElement data) {
    base.Init(data);
    if (data.Element("physicalsize") != null)
      Size = new PhysicalSize((float)data.Element("physicalsize").Element("width"), (float)data.Element("physicalsize").Element("height"), (float)data.Element("physicalsize").Element("depth"));
    else
      Size = new PhysicalSize();
    IEnumerable<XElement> connections =
      from con in data.Element("connections").Elements()
      select con;
    Connections = new List<Connection>();
    foreach (XElement con in connections)
      Connections.Add(new Connection((string)con.Element("type"), (int)con.Element("count"), null,-1));
    Vendor = (string)data.Element("vendor");
    SupplyVoltage = (string)data.Element("supplyvoltage");
    Substitutions = new List<List<string>>();
    IEnumerable<XElement> substitutions =
      from inc in data.Element("substitutions").Elements()
      select inc;
    // A substitution with parts "A" and "B" becomes the list ["A", "B"]; one with no
    // substitutionpart children adds an empty list.
    foreach (var sub in substitutions) {
      List<string> parts = new List<string>();
      IEnumerable<XElement> p =
      from par in sub.Elements("substitutionpart")
      select par;
      foreach (XElement part in p) {
        parts.Add(part.Value);
      }
      Substitutions.Add(parts);
    }
  }
}
