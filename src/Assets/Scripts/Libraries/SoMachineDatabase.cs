/*
 * Loads a header and seven command texts from an XML file and hands them out through getters. Each
 * text is the content of a named child of the root element, such as addcontroller. Init must run
 * first; until then, and for any element the file lacks, a getter returns null.
 */
using System;
using System.Xml.Linq;

public class SoMachineDatabase
{
    private string m_Header;
    private string m_CommandInitConfiguration;
    private string m_CommandAddController;
    private string m_CommandAddExtensionTM2;
    private string m_CommandAddExtensionTM3;
    private string m_CommandAddExtensionTM4;
    private string m_CommandAddCartridge;
    private string m_CommandSetupDevice;

    public SoMachineDatabase()
    {
    }

    public void Init(string pathToDB)
    {
        try
        {
            // The string casts give the element's text, or null when the root has no such child,
            // so a missing command does not throw.
            var doc = XDocument.Load(pathToDB);
            m_Header = (string)doc.Root.Element("header");
            m_CommandInitConfiguration = (string)doc.Root.Element("initconfiguration");
            m_CommandAddController = (string)doc.Root.Element("addcontroller");
            m_CommandAddExtensionTM2 = (string)doc.Root.Element("addextensiontm2");
            m_CommandAddExtensionTM3 = (string)doc.Root.Element("addextensiontm3");
            m_CommandAddExtensionTM4 = (string)doc.Root.Element("addextensiontm4");
            m_CommandAddCartridge = (string)doc.Root.Element("addcartridge");
            m_CommandSetupDevice = (string)doc.Root.Element("setupdevice");
        }
        catch (Exception e)
        {
            // A missing file, malformed XML or any other failure is rethrown as a plain Exception
            // naming the path and the first message. The original exception is not attached as the
            // inner exception, and no field has been changed.
            throw new Exception("Could not open SoMachine database file: " + pathToDB + ": " + e.Message);
        }
    }

    public string GetHeader()
    {
        return m_Header;
    }

    public string GetCommandInitConfiguration()
    {
        return m_CommandInitConfiguration;
    }

    public string GetCommandAddController()
    {
        return m_CommandAddController;
    }

    public string GetCommandAddExtensionTM2()
    {
        return m_CommandAddExtensionTM2;
    }

    public string GetCommandAddExtensionTM3()
    {
        return m_CommandAddExtensionTM3;
    }

    public string GetCommandAddExtensionTM4()
    {
        return m_CommandAddExtensionTM4;
    }

    public string GetCommandAddCartridge()
    {
        return m_CommandAddCartridge;
    }

    public string GetCommandSetupDevice()
    {
        return m_CommandSetupDevice;
    }
}
