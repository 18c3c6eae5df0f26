/*
 * Holds one row of controller data for a bound list as six string properties, each backed by a
 * private field. Each setter stores the value and calls NotifyPropertyChanged with that property's
 * own name, but only when the value differs from the stored one.
 */
using Noesis.Extended;
using UnityEngine;

namespace Noesis.Extended
{
    /// <summary>
    /// Rows of this type are created and filled by SelectControllerListWindow. The Identifier of
    /// the selected row is what that window passes on when a controller is added.
    /// </summary>
    public class ControllerListElement : BaseComponent
    {
        string m_Identifier;
        public string Identifier
        {
            get
            {
                return m_Identifier;
            }
            set
            {
                // String inequality compares by value, so assigning an equal string, or null over
                // null, raises no notification.
                if (m_Identifier != value)
                {
                    m_Identifier = value;
                    // The name passed must match the property name exactly, since a binding to
                    // this property listens for that name. The same holds for every setter below.
                    NotifyPropertyChanged("Identifier");
                }
            }
        }

        string m_Supplyvoltage;
        public string Supplyvoltage
        {
            get
            {
                return m_Supplyvoltage;
            }
            set
            {
                if (m_Supplyvoltage != value)
                {
                    m_Supplyvoltage = value;
                    NotifyPropertyChanged("Supplyvoltage");
                }
            }
        }
		
        string m_Description_logicio;
        public string Description_logicio
        {
            get
            {
                return m_Description_logicio;
            }
            set
            {
                if (m_Description_logicio != value)
                {
                    m_Description_logicio = value;
                    NotifyPropertyChanged("Description_logicio");
                }
            }
        }
        
        string m_Connector;
        public string Connector
        {
            get
            {
                return m_Connector;
            }
            set
            {
                if (m_Connector != value)
                {
                    m_Connector = value;
                    NotifyPropertyChanged("Connector");
                }
            }
        }
        
        string m_Description_communication;
        public string Description_communication
        {
            get
            {
                return m_Description_communication;
            }
            set
            {
                if (m_Description_communication != value)
                {
                    m_Description_communication = value;
                    NotifyPropertyChanged("Description_communication");
                }
            }
        }
        
        string m_Cartridgeslots;
        public string Cartridgeslots
        {
            get
            {
                return m_Cartridgeslots;
            }
            set
            {
                if (m_Cartridgeslots != value)
                {
                    m_Cartridgeslots = value;
                    NotifyPropertyChanged("Cartridgeslots");
                }
            }
        }
    }
}
