/*
 * Accessory group parts read only the base part fields from XML.
 */
using UnityEngine;
using System.Xml.Linq;

public class DBPartAccessoryGroup : DBPart {
  public override void Init(XElement data) {
    base.Init(data);
  }
}
