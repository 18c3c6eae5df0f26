// Stand-in for the UnityEngine API: Application, PlayerPrefs, Debug, Screen and Resources.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// UNITY_PERSISTENT_DATA_PATH when set, else a folder under the home directory; the folder is created.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string sPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(sPath))
                    sPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "Configurator");
                Directory.CreateDirectory(sPath);
                return sPath;
            }
        }

        public static string streamingAssetsPath
        {
            get { return AppContext.BaseDirectory + "StreamingAssets"; }
        }

        /// <summary>
        /// There is no browser or mail client here: the address is printed on its own line.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("OpenURL: " + url);
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs.xml in persistentDataPath.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> m_Prefs;

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return GetPrefs().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            GetPrefs()[key] = value;
        }

        public static void Save()
        {
            new XElement("PlayerPrefs", GetPrefs().Select(pref => new XElement("pref", new XAttribute("key", pref.Key), pref.Value))).Save(GetFile());
        }

        /// <summary>
        /// The prefs are read again from the file on their next use.
        /// </summary>
        internal static void Forget()
        {
            m_Prefs = null;
        }

        private static string GetFile()
        {
            return Path.Combine(Application.persistentDataPath, "PlayerPrefs.xml");
        }

        private static Dictionary<string, string> GetPrefs()
        {
            if (m_Prefs == null)
                m_Prefs = File.Exists(GetFile()) ? XElement.Load(GetFile()).Elements("pref").ToDictionary(pref => (string)pref.Attribute("key"), pref => pref.Value) : new Dictionary<string, string>();
            return m_Prefs;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public static class Screen
    {
        public static int height
        {
            get { return 1536; }
        }
    }

    public static class Resources
    {
        /// <summary>
        /// A texture of the size of Resources/path.png under the program's folder, or null when there is none.
        /// No image decoder here: the pixels stay blank, as nothing is drawn anyway.
        /// </summary>
        public static Object Load(string path)
        {
            string sFile = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (!File.Exists(sFile))
                return null;
            byte[] header = new byte[24];
            using (FileStream stream = File.OpenRead(sFile))
                stream.ReadExactly(header);
            return new Texture2D(BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(20)), TextureFormat.RGB24, false);
        }
    }
}
