/*
 * Like the controller group, overwrites DisplayName and Description with keys formed from
 * Identifier after base.Init.
 */
using UnityEngine;
using System.Xml.Linq;

public class DBPartExtensionGroup : DBPart {

  public override void Init(XElement data) {
    base.Init(data);
    DisplayName = "enum.displayname." + Identifier;
    Description = "enum.description." + Identifier;
  }
}
