/*
 * Cable parts read the family text from XML on top of the base part fields.
 */
using System.Xml.Linq;
using UnityEngine;

public class DBPartCable : DBPart {
  public int Length { get; set; }
  public string Family { get; set; }
  public override void Init(XElement data) {
    base.Init(data);
    Family = (string)data.Element("family");
  }
}
