/*
 * Loads an XML parts catalogue into an in-memory list of DBPart objects and answers lookups over
 * that list. Init must run first. It reads the version from the root's first attribute, builds one
 * typed DBPart subclass for each "part" element according to its type attribute, and appends it to
 * m_PartList. The query methods filter that list with LINQ by identifier, type, family, the
 * EnableInsert or EnableCrossRef flags, and per-part controller inclusion and exclusion tables.
 * GetPartByIdentifier, and the methods built on it, pass their result through the local-offer
 * check, which reads the current offer from MainWindow.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

public class PartsDatabase
{
    /// <summary>
    /// Set by Init from the root element's first attribute, whatever that attribute is named.
    /// </summary>
    private string Version;
    /// <summary>
    /// Holds every recognised part in document order. Init never clears it, so a second call
    /// appends the second file's parts after the first.
    /// </summary>
    private List<DBPart> m_PartList = new List<DBPart>();

    public PartsDatabase()
    {
    }

    /// <summary>
    /// Returns the version string. Any failure is rethrown as a plain Exception carrying the path
    /// and the original message only, without the inner exception. Failures include a missing file,
    /// malformed XML, a root with no attributes, or a part with no type attribute (Attribute
    /// returns null, so .Value throws). Parts added before a failure stay in the list.
    /// </summary>
    public string Init(string pathToDB)
    {
        try
        {
            var doc = XDocument.Load(pathToDB);
            Version = doc.Root.FirstAttribute.Value;
            // Descendants matches "part" elements at any depth, not only direct children of the
            // root.
            var partList = from part in doc.Descendants("part")
                           select part;
            DBPart dbpart = null;

            foreach (XElement part in partList)
            {
                // Reset on each pass so an element with an unrecognised type leaves dbpart null
                // and is skipped instead of re-adding the previous part.
                dbpart = null;
                // Type names are compared exactly and case-sensitively, so "Controller" would not
                // match.
                string partType = part.Attribute("type").Value;
                if (partType == "controller")  // Controller
                {
                    dbpart = new DBPartController();
                }
                else if (partType == "extension") // Extension
                {
                    dbpart = new DBPartExtension();
                }
                else if (partType == "cartridge")
                {
                    dbpart = new DBPartCartridge();
                }
                else if (partType == "accessory")
                {
                    dbpart = new DBPartAccessory();
                }
                else if (partType == "cable") // Cable
                {
                    dbpart = new DBPartCable();
                }
                else if (partType == "controllerFamily")
                {
                    dbpart = new DBPartControllerGroup();
                }
                else if (partType == "extensionFamily")
                {
                    dbpart = new DBPartExtensionGroup();
                }
                else if (partType == "accessoryFamily")
                {
                    dbpart = new DBPartAccessoryGroup();
                }
                else if (partType == "crossref") // crossref
                {
                    dbpart = new DBPartCrossref();
                }

                if (dbpart != null)
                {
                    // Each subclass reads its own fields from the element before it becomes
                    // visible to the queries.
                    dbpart.Init(part);
                    m_PartList.Add(dbpart);
                }
            }

            return Version;

        }
        catch (Exception e)
        {
            throw new Exception("Could not open parts database file: " + pathToDB + ": " + e.Message);
        }
    }

    /// <summary>
    /// Takes the first part with this identifier, so later duplicates are never returned. Returns
    /// null both when nothing matches and when the match is not available in the current local
    /// offer.
    /// </summary>
    public DBPart GetPartByIdentifier(string identifier)
    {
        DBPart ret = (from part in m_PartList
                      where part.Identifier == identifier
                      select part).FirstOrDefault();
        if (ret != null)
        {
            ret = FilterPartByLocalOffer(ret);
        }
        return ret;
    }

    /// <summary>
    /// Only insertable parts are returned. Unlike GetPartByIdentifier, no local-offer filtering is
    /// applied here.
    /// </summary>
    public List<DBPart> GetAllPartsOfType(string type)
    {
        var ret = (from part in m_PartList
                   where part.Type == type
                   where part.EnableInsert == true
                   select part).ToList();
        return ret;
    }

    /// <summary>
    /// First narrows to insertable parts typed "controller", then casts each one to read Family.
    /// Local offers are not applied; callers can use FilterControllersByLocalOffer for that.
    /// </summary>
    public List<DBPartController> GetAllControllerOfFamily(string family)
    {
        var partList = (from part in m_PartList
                        where part.Type == "controller"
                        where part.EnableInsert == true
                        select part).ToList();

        var controllerList = (from part in partList
                              select part as DBPartController into rPart
                              where rPart.Family == family
                              select rPart).ToList();

        return controllerList;
    }

    public List<DBPartExtension> GetAllExtensionOfFamily(string family)
    {
        var partList = (from part in m_PartList
                        where part.Type == "extension"
                        where part.EnableInsert == true
                        select part).ToList();

        var extensionList = (from part in partList
                             select part as DBPartExtension into rPart
                             where rPart.Family == family
                             select rPart).ToList();

        return extensionList;
    }

    /// <summary>
    /// Looks the part up directly in m_PartList, bypassing the offer filter. crlist[0] throws
    /// ArgumentOutOfRangeException when no part has this identifier.
    /// </summary>
    public string GetDescription(string id)
    {
        var crlist = new List<DBPart>();
        crlist = (from part in m_PartList where part.Identifier == id select part).ToList();
        string ret;
        var currentLang = MainWindow.GetInstance().GetLocale();
        if (crlist[0] is DBPartController)
        {
            DBPartController controller = (DBPartController)crlist[0];
            // Fills the localized format string with the logic I/O description, the communication
            // description and the connector, as arguments 0, 1 and 2.
            ret = string.Format(MainWindow.GetString("format.bom.description.controller"), controller.GetDescription_logicio(), controller.GetDescription_communication(), controller.GetConnector());
        }
        else if (crlist[0] is DBPartExtension)
        {
            DBPartExtension extension = (DBPartExtension)crlist[0];
            // For extensions the format gets the extension's own description as argument 0 and its
            // connector as argument 1.
            ret = string.Format(MainWindow.GetString("format.bom.description.extension"), extension.GetDescription(), extension.GetConnector());
        }
        else
        {
            ret = crlist.First().GetDescription();
        }
        return ret;

    }

    /// <summary>
    /// Returns the part's category when it is non-empty. Otherwise the name is derived from the
    /// part's kind, as traced in the branches below. As in GetDescription, an unknown id throws at
    /// crlist[0], and other part kinds with an empty category return that empty or null value
    /// unchanged.
    /// </summary>
    public string GetName(string id)
    {
        var crlist = new List<DBPart>();
        crlist = (from part in m_PartList where part.Identifier == id select part).ToList();
        string locale = MainWindow.GetInstance().GetLocale();
        var name = crlist[0].GetCategory();

        if ((name == null) || (name.Length == 0))
        {
            if (crlist[0] is DBPartController)
            {
                DBPartController controller = (DBPartController)crlist[0];

                var fcrlist = new List<DBPart>();
                // The family is itself a part whose identifier equals Family. For example, a
                // controller with Family "F1" takes the display name of the part whose identifier
                // is "F1". When no such part exists, fcrlist[0] throws; the accessory and cable
                // branches below check the count instead.
                fcrlist = (from part in m_PartList where part.Identifier == controller.Family select part).ToList();
                name = fcrlist[0].GetDisplayName();
            }
            else if (crlist[0] is DBPartExtension)
            {
                DBPartExtension extension = (DBPartExtension)crlist[0];

                var fcrlist = new List<DBPart>();
                fcrlist = (from part in m_PartList where part.Identifier == extension.Family select part).ToList();
                name = fcrlist[0].GetDisplayName();
            }
            else if (crlist[0] is DBPartCartridge)
            {
                // Cartridges have no family lookup and use one fixed localized name.
                name = MainWindow.GetString("enum.displayname.cartridge");
            }
            else if (crlist[0] is DBPartAccessory)
            {
                DBPartAccessory accessory = (DBPartAccessory)crlist[0];

                var fcrlist = new List<DBPart>();
                fcrlist = (from part in m_PartList where part.Identifier == accessory.Family select part).ToList();
                if (fcrlist.Count > 0)
                {
                    name = fcrlist[0].GetDisplayName();
                }
                else
                {
                    // An accessory whose family part is missing yields an empty name rather than
                    // an exception.
                    return string.Empty;
                }
            }
            else if (crlist[0] is DBPartCable)
            {
                DBPartCable cable = (DBPartCable)crlist[0];

                var fcrlist = new List<DBPart>();
                fcrlist = (from part in m_PartList where part.Identifier == cable.Family select part).ToList();
                if (fcrlist.Count > 0)
                {
                    name = fcrlist[0].GetDisplayName();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        return name;
    }

    /// <summary>
    /// controllerID must resolve through GetPartByIdentifier to a DBPartController offered locally,
    /// otherwise reading Family throws. A candidate of the requested type is kept when its
    /// INController keys contain either the controller's family or the controller's own id. It is
    /// then dropped if EXController contains that controller id. For example, an accessory with
    /// INController {F1} and EXController {C7} suits C3 of family F1 but not C7. Types other than
    /// cartridge, accessory and extension yield an empty list.
    /// </summary>
    public List<DBPart> GetAllCompatibleObjectsOfType(string controllerID, string type)
    {
        var compatibleObjects = new List<DBPart>();
        string familyID = (GetPartByIdentifier(controllerID) as DBPartController).Family;

        var partList = (from part in m_PartList
                        where part.Type == type
                        where part.EnableInsert == true
                        select part).ToList();

        if (type == "cartridge")
        {
            var cartridgeList = (from part in partList
                                 select part as DBPartCartridge into rPart
                                 where rPart.INController.ContainsKey(familyID) || rPart.INController.ContainsKey(controllerID)
                                 select rPart).ToList();

            // Exclusion is checked only against the controller id, never the family, so one
            // controller can be removed from an included family.
            var filteredList = (from part in cartridgeList
                                select part into rPart
                                where !rPart.EXController.ContainsKey(controllerID)
                                select rPart).ToList();

            compatibleObjects = (from part in filteredList 
                                 select (DBPart)part).ToList();

        }
        else if (type == "accessory")
        {
            var accessoryList = (from part in partList
                               select part as DBPartAccessory into rPart
                               where rPart.INController.ContainsKey(familyID) || rPart.INController.ContainsKey(controllerID)
                               select rPart).ToList();

            var filteredAccessoryList = (from part in accessoryList
                                       select part into rPart
                                       where !rPart.EXController.ContainsKey(controllerID)
                                       select rPart).ToList();

            compatibleObjects = (from part in filteredAccessoryList 
                                select (DBPart)part).ToList();

        }
        else if (type == "extension")
        {
            var extensionList = (from part in partList
                                 select part as DBPartExtension into rPart
                                 where rPart.INController.ContainsKey(familyID) || rPart.INController.ContainsKey(controllerID)
                                 select rPart).ToList();

            var filteredList = (from part in extensionList
                                select part into rPart
                                where !rPart.EXController.ContainsKey(controllerID)
                                select rPart).ToList();

            compatibleObjects = (from part in filteredList 
                                select (DBPart)part).ToList();
        }

        return compatibleObjects;
    }

    /// <summary>
    /// Applies the same include-then-exclude rule as GetAllCompatibleObjectsOfType, with an
    /// extension as the host instead of a controller. The extension id must resolve to a locally
    /// offered DBPartExtension, or reading Family throws.
    /// </summary>
    public List<DBPart> GetAllCompatibleAccessoriesForExtension(string extensionID, string type = "accessory")
    {
        var compatibleObjects = new List<DBPart>();
        string familyID = (GetPartByIdentifier(extensionID) as DBPartExtension).Family;

        var partList = (from part in m_PartList
                        where part.Type == type
                        where part.EnableInsert == true
                        select part).ToList();

        var accessoriesList = (from part in partList
                               select part as DBPartAccessory into rPart
                               where rPart.INController.ContainsKey(familyID) || rPart.INController.ContainsKey(extensionID)
                               select rPart).ToList();

        var filteredList = (from part in accessoriesList
                            select part into rPart
                            where !rPart.EXController.ContainsKey(extensionID)
                            select rPart).ToList();

        compatibleObjects = (from part in filteredList 
                            select (DBPart)part).ToList();

        return compatibleObjects;
    }

    /// <summary>
    /// Throws NullReferenceException when the id is unknown or filtered out by the current offer.
    /// </summary>
    public string GetTypeOfPart(string partID)
    {
        return GetPartByIdentifier(partID).Type;
    }

    /// <summary>
    /// The vendor is matched against each part's Family property, and only parts enabled for
    /// cross-reference are returned.
    /// </summary>
    public List<DBPart> GetCrossreferencesByVendor(string vendor)
    {
        var partList = (from part in m_PartList
                        where part.Family == vendor
                        where part.EnableCrossRef == true
                        select part).ToList();
        return partList;
    }

    /// <summary>
    /// Gives the same result as GetCrossrefsByType narrowed to one vendor, applying the flag and
    /// vendor filters first.
    /// </summary>
    public List<DBPart> GetCrossrefsByTypeAndVendor(string type, string vendor)
    {
        var partList = (from part in m_PartList 
                        where part.EnableCrossRef == true
                        where part.Family == vendor
                        select part).ToList();

        var rvalList = (from part in partList 
                       where part.Type == type
                       select part).ToList();

        return rvalList;
    }

    public List<DBPart> GetCrossrefsByType(string type)
    {
        var partList = (from part in m_PartList 
                        where part.EnableCrossRef == true
                        where part.Type == type
                        select part).ToList();

        return partList;
    }

    /// <summary>
    /// Never returns null: an unknown id, a part excluded by the current offer, or a part with no
    /// substitutions all yield a new empty list.
    /// </summary>
    public List<List<string>> GetSubstitutionsForCrossref(string id)
    {
        var part = GetPartByIdentifier(id);

        if (part != null && part.Substitutions != null)
        {
            return part.Substitutions;
        }

        return new List<List<string>>();
    }

    /// <summary>
    /// Returns each distinct family once, in order of first appearance among
    /// cross-reference-enabled parts of the type. For example, parts with families A, B, A give [A,
    /// B].
    /// </summary>
    public List<string> GetFamiliesByType(string type)
    {
        var partList = (from part in m_PartList
                        where part.Type == type
                        where part.EnableCrossRef == true
                        select part).ToList();

        partList = (from part in partList
                    group part by part.Family into groupedList
                    select groupedList.First()).ToList();

        var familyList = (from part in partList
                          select part.Family).ToList();

        return familyList;
    }

    /// <summary>
    /// A controller with an empty LocalOffers list is treated as available in every offer;
    /// otherwise it must list filterOffer exactly.
    /// </summary>
    public List<DBPartController> FilterControllersByLocalOffer(List<DBPartController> partList, string filterOffer)
    {
        var filteredList = (from part in partList
                            select part into rPart
                            where (rPart.LocalOffers.Count == 0) || rPart.LocalOffers.Contains(filterOffer)
                            select rPart).ToList();
        return filteredList;
    }

    public List<DBPartExtension> FilterExtensionsByLocalOffer(List<DBPartExtension> partList, string filterOffer)
    {
        var filteredList = (from part in partList
                            select part into rPart
                            where (rPart.LocalOffers.Count == 0) || rPart.LocalOffers.Contains(filterOffer)
                            select rPart).ToList();
        return filteredList;
    }

    /// <summary>
    /// Uses the same empty-means-everywhere rule with the offer currently selected in MainWindow,
    /// returning null when the part is excluded.
    /// </summary>
    public DBPart FilterPartByLocalOffer(DBPart part)
    {
        string offer = MainWindow.GetInstance().GetOffer();
        if ((part.LocalOffers.Count == 0) || part.LocalOffers.Contains(offer))
        {
            return part;
        }

        return null;
    }
}
