/*
 * Holds one part entry read from the XML part database and turns its stored keys into display
 * text. Init must run first: it fills the properties from a <part> element and prefixes the
 * display name and description so they become string-table keys. GetDisplayName, GetDescription
 * and GetConnectionName resolve keys through MainWindow.GetString and return fixed placeholder
 * text when that lookup throws. GetPower reads the bus map that Init built, and the nested structs
 * hold size and connection values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;



public class DBPart
{
    public DBPart()
    {
    }

    // properties that are read from the database file
    //
    //-----------
    //example: <part displayname="7inch Display" type="Display" family="displays_screens" enableCrossRef="true" enableInsert="true">
    public bool EnableCrossRef { get; set; }
    /// <summary>
    /// Init sets this to true when the attribute is absent, unlike EnableCrossRef, which it sets to
    /// false.
    /// </summary>
    public bool EnableInsert { get; set; }

    //-----------
    //example: <family>battery_bypass</family>
    public string Family { get; set; }

    //-----------
    //example:	<substitutions>
    //		  <substitutionpart>ED555/3DS</substitutionpart>
    //		</substitutions>
    public List<List<string>> Substitutions { get; set; }

    //-----------
    //example: <displayname>Crossbar 2 Layer Small</displayname>
    public string DisplayName { get; set; }

    //-----------
    //example: <part displayname="7inch Display" type="Display" family="displays_screens" enableCrossRef="true" enableInsert="true">
    public string Type { get; set; }

    //-----------
    //example: <identifier>2W15-REVC-SMT</identifier>
    public string Identifier { get; set; }

    //-----------
    //example: <description>something</description>
    public string Description { get; set; }

    //-----------
    //example: <dialogimg>RED - 7.5 Display3.png</dialogimg>
    public string Dialogimg { get; set; }

    //-----------
    //example:	<powers>
    //		  <power>
    //      	<bus>V_HWR</bus>
    //      	<current>500</current>
    // 		  </power>
    // 		  <power>
    //      	<bus>GND</bus>
    //      	<current>-500</current>
    // 		  </power>
    //		 </powers>
    public Dictionary<string, int> Power { get; set; }

    //-----------
    //example: 	<localoffers>
    //				<localoffer available="true">global</localoffer>
    //			</localoffers>
    public List<string> LocalOffers { get; set; }

    //-----------
    //example: <devdesc type="mothers" id="bootpartclassic"/>
    public string DevDescType { get; set; }
    /// <summary>
    /// Both DevDesc values stay null unless Init finds a &lt;devdesc&gt; element.
    /// </summary>
    public string DevDescID { get; set; }


    /// <summary>
    /// Fills the properties from one &lt;part&gt; element. When an optional element is missing,
    /// Family, Dialogimg, Power, Substitutions and the DevDesc values are left untouched, so they
    /// stay null on a fresh object. LocalOffers is always replaced by a new list.
    /// </summary>
    public virtual void Init(XElement data)
    {
        // The explicit string casts yield null rather than throwing when the attribute or element
        // is absent.
        Type = (string)data.Attribute("type");
        
        Identifier = (string)data.Element("identifier");

        // check whether crossreference is enabled
        if (data.Attribute("enableCrossRef") != null)
        {
            // The bool cast throws on a missing attribute, which is why the null check comes
            // first. Text other than true, false, 1 or 0 throws a FormatException.
            EnableCrossRef = (bool)data.Attribute("enableCrossRef");
        } else
        {
            EnableCrossRef = false;
        }

        // check whether insert is enabled
        if (data.Attribute("enableInsert") != null)
        {
            EnableInsert = (bool)data.Attribute("enableInsert");
        }
        else
        {
            EnableInsert = true;
        }
        
        if (data.Element("family") != null)
        {
            Family = (string)data.Element("family");
        }

        if (data.Element("dialogimg") != null)
        {
            Dialogimg = (string)data.Element("dialogimg");
        }

        // setup displayname and description
        if (data.Element("displayname") != null)
        {
            // Stores a string-table key, not the text: <displayname>Crossbar 2 Layer
            // Small</displayname> becomes enum.displayname.Crossbar 2 Layer Small, which
            // GetDisplayName later resolves.
            DisplayName = "enum.displayname." + (string)data.Element("displayname");
        }
        else
        {
            // Without a display name, the raw identifier with no prefix becomes the lookup key.
            DisplayName = Identifier;
        }

        if (data.Element("description") != null)
        {
            // Uses the same key scheme as the display name, with the enum.description. prefix.
            Description = "enum.description." + (string)data.Element("description");
        }
        else
        {
            Description = Identifier;
        }

        // read power information
        if (data.Element("powers") != null)
        {
            var elems = from pow in data.Element("powers").Elements() select pow;

            Power = new Dictionary<string, int>();
            foreach (XElement x in elems)
            {
                // A bus listed twice keeps the later current, and the int cast throws if <current>
                // is missing. With the power example above, the map holds V_HWR mapped to 500 and
                // GND mapped to -500.
                Power[(string)x.Element("bus")] = (int)x.Element("current");
            }
        }

        // read crossreference substitutions - nested lists etc
        if (data.Element("substitutions") != null)
        {
            Substitutions = new List<List<string>>();
            var elems = from inc in data.Element("substitutions").Elements() select inc;

            // Each direct child of <substitutions> is one group. A child without
            // <substitutionpart> elements still adds an empty list.
            foreach (XElement x in elems)
            {
                List<string> substitution = new List<string>();

                var substitutionParts = from par in x.Elements("substitutionpart") select par;
                foreach (XElement substitutionPart in substitutionParts)
                {
                    substitution.Add(substitutionPart.Value);
                }

                Substitutions.Add(substitution);
            }
        }

        // read all localoffers -> this determines which offers might use this part
        LocalOffers = new List<string>();
        if (data.Element("localoffers") != null)
        {
            var elems = from inc in data.Element("localoffers").Elements() select inc;
            foreach (XElement x in elems)
            {
                // Only the element text is kept; the available attribute is not read.
                LocalOffers.Add(x.Value);
            }
        }

        XElement devDescNode = data.Element("devdesc");
        if (devDescNode != null)
        {
            DevDescType = (string)devDescNode.Attribute("type");
            DevDescID = (string)devDescNode.Attribute("id");
        }
    }

    /// <summary>
    /// Resolves the key built in Init. Any exception from the lookup becomes a placeholder string
    /// instead of propagating.
    /// </summary>
    public string GetDescription()
    {
        try
        {
            return MainWindow.GetString(Description);
        }
        catch (Exception e)
        {
            return "---NO DESCRIPTION!---";
        }
    }

    public string GetDisplayName()
    {
        string sOut = String.Empty;
        // Returns an empty string when DisplayName was never set. That happens before Init, or
        // when the part has neither a display name nor an identifier.
        if(DisplayName != null)
        {
            try
            {
                sOut =MainWindow.GetString(DisplayName);
            }
            catch(Exception e)
            {
                sOut = "---NO DISPLAYNAME!---";
            }
        }
        return sOut;
    }

    /// <summary>
    /// Holds width, height and depth, fixed by the constructor and exposed read-only.
    /// </summary>
    public struct PhysicalSize
    {
        float width;
        float height;
        float depth;

        public PhysicalSize(float w, float h, float d) {
            width = w;
            height = h;
            depth = d;
        }

        public float Width { get { return width; } }
        public float Height { get { return height; } }
        public float Depth { get { return depth; } }
    }

    /// <summary>
    /// Holds a connection's type, count, connector and integer high-speed value, fixed by the
    /// constructor and exposed read-only.
    /// </summary>
    public struct Connection
    {
        string type;
        int count;
        string connector;
        int includehighspeed;

        public Connection(string type, int count, string connector, int includehighspeed)
        {
            this.type = type;
            this.count = count;
            this.connector = connector;
            this.includehighspeed = includehighspeed;
        }

        public string Type { get { return type; } }
        public int Count { get { return count; } }
        public string Connector { get { return connector; } }
        public int IncludeHighspeed { get { return includehighspeed; } }
    }

    /// <summary>
    /// Returns null in this base class; derived part types can override it.
    /// </summary>
    public virtual string GetCategory()
    {
        return null;
    }

    public int GetPower(string bus)
    {
        // Throws KeyNotFoundException for a bus that is not in the map. Throws
        // NullReferenceException if Init found no <powers> element.
        return Power[bus];
    }

    public string GetConnectionName(string connection)
    {
        try
        {
            // Builds the key from the connection name, so USB is looked up as
            // enum.connectiontype.USB. A failing lookup yields the placeholder.
            return MainWindow.GetString(String.Format("enum.connectiontype.{0}", connection));
        }
        catch (Exception e)
        {
            return "---NO CONNECTION!---";
        }
    }
}
