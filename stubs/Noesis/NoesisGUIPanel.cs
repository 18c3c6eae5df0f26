// Stand-in for NoesisGUI: the Unity component that holds the main view (and the resources beside it).
using System;
using System.IO;

namespace Noesis
{
    public class NoesisGUIPanel : UnityEngine.MonoBehaviour
    {
        public string _xamlFile;
        private FrameworkElement m_Content;

        /// <summary>
        /// The main view, loaded on the first call from the program's folder; its resources are the
        /// Resources.xaml beside it (the application resources of the real framework).
        /// </summary>
        public FrameworkElement GetContent()
        {
            if (m_Content == null)
            {
                string sPath = Path.Combine(AppContext.BaseDirectory, _xamlFile);
                m_Content = XamlReader.Load(sPath);
                m_Content.m_Resources = XamlReader.LoadResources(Path.Combine(Path.GetDirectoryName(sPath), "Resources.xaml"));
            }
            return m_Content;
        }
    }
}
