/*
 * Replaces DisplayName and Description with keys built from Identifier after base.Init.
 */
using UnityEngine;
using System.Xml.Linq;

public class DBPartControllerGroup : DBPart {

	public override void Init (XElement data) {
    base.Init(data);
    DisplayName = "enum.displayname." + Identifier;
    Description = "enum.description."+ Identifier;
  }
}
