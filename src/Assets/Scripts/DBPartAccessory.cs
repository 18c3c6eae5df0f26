/*
 * Reads an accessory part from its XML element. After the base part fields, it fills two lookup
 * tables from the include and exclude entries under compatible, each keyed by the entry's value
 * with its type as the stored value, and then reads the family text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class DBPartAccessory : DBPart {
  public Dictionary<string, string> INController { get; set; }
  public Dictionary<string, string> EXController { get; set; }
  public string Family { get; set; }
  public override void Init(XElement data) {
    base.Init(data);
    INController = new Dictionary<string, string>();
    EXController = new Dictionary<string, string>();
    // Without a compatible element both tables are left empty rather than null; a repeated value
    // within include or within exclude makes Dictionary.Add throw.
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
        foreach (var i in incP)
          EXController.Add((string)i.Element("value"), (string)i.Element("type"));
      }
    }
    Family = (string)data.Element("family");
  }
}
