/*
 * Loads an XML string table and answers lookups from it. Init reads the language, offer and unit
 * system lists from their container elements under the root, and keys every root-level string
 * element by its key attribute. GetString then picks the child element named after the locale. The
 * index methods count only enabled entries and need Init to have filled the lists first.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

public class Language
{
    public string id;
    public string displayName;
    public bool isUnicode;
    public bool enabled;
}

public class Offer
{
    public string id;
    public bool enabled;
}

public class UnitSystem
{
    public string id;
    public bool enabled;
}

public class StringDatabase
{
    public List<Language> Languages;
    public List<Offer> Offers;
    public List<UnitSystem> UnitSystems;
    /// <summary>
    /// Maps a key attribute to its string element; a later element with the same key replaces an
    /// earlier one, because Init assigns through the indexer.
    /// </summary>
    private Dictionary<string, XElement> m_StringList = new Dictionary<string, XElement>();

    public StringDatabase()
    {
    }

    /// <summary>
    /// Any failure is rethrown as one Exception whose message names the path and keeps only the
    /// inner message. Failures include a missing file, a missing container element, or an absent or
    /// non-boolean isUnicode/enabled attribute. Lists assigned before the failure stay assigned.
    /// </summary>
    public void Init(string pathToDB)
    {
        try
        {
            var doc = XDocument.Load(pathToDB);
            // ToList runs each query at once, so attribute casts that throw do so inside the try.
            Languages = (from lang in doc.Root.Element("languages").Elements("language")
                         select new Language
                         {
                             id = (string)lang.Attribute("id"),
                             displayName = (string)lang.Attribute("displayName"),
                             isUnicode = (bool)lang.Attribute("isUnicode"),
                             enabled = (bool)lang.Attribute("enabled")
                         }).ToList();
            Offers = (from offer in doc.Root.Element("offers").Elements("offer")
                      select new Offer { id = (string)offer.Attribute("id"), enabled = (bool)offer.Attribute("enabled") }).ToList();
            UnitSystems = (from unit in doc.Root.Element("unitsystems").Elements("unitsystem")
                           select new UnitSystem { id = (string)unit.Attribute("id"), enabled = (bool)unit.Attribute("enabled") }).ToList();

            foreach (XElement str in doc.Root.Elements("string"))
            {
                // A string element without a key attribute gives a null key, which the dictionary
                // rejects, so Init fails.
                m_StringList[(string)str.Attribute("key")] = str;
            }
        }
        catch (Exception e)
        {
            throw new Exception("Could not open string database file: " + pathToDB + ": " + e.Message);
        }
    }

    /// <summary>
    /// Text of a key in a language; throws for an unknown key or a key without text in the language
    /// </summary>
    public string GetString(string locale, string key)
    {
        // A null key throws ArgumentNullException here rather than the Unknown string message.
        if (!m_StringList.ContainsKey(key))
        {
            throw new Exception("Unknown string: " + key);
        }
        if (m_StringList[key].Element(locale) == null)
        {
            throw new Exception("No " + locale + " text for string: " + key);
        }
        // Value joins all text inside the locale element, so an element holding only "Neu" gives
        // "Neu".
        return m_StringList[key].Element(locale).Value;
    }

    public bool StringExists(string key)
    {
        return m_StringList.ContainsKey(key);
    }

    public int LanguageHasIndex(string id)
    {
        // The position counts only enabled languages. With a disabled, b and c enabled, "c" gives
        // 1; a disabled or unknown id gives -1.
        return Languages.Where(lang => lang.enabled).ToList().FindIndex(lang => lang.id == id);
    }

    public int OfferHasIndex(string id)
    {
        return Offers.Where(offer => offer.enabled).ToList().FindIndex(offer => offer.id == id);
    }

    public int UnitSystemHasIndex(string id)
    {
        return UnitSystems.Where(unit => unit.enabled).ToList().FindIndex(unit => unit.id == id);
    }
}
