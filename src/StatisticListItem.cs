/*
 * Bindable row of a statistics list: type, function, amount and a font weight for the row's text.
 * Each setter stores the value and calls NotifyPropertyChanged with the property's name only when
 * the value differs. Bound views therefore update once per real change, and assigning an equal
 * value raises nothing.
 */
using Noesis;

[Extended]
public class StatisticListItem : BaseComponent
{
    public StatisticListItem()
    {
    }

    string _Type;
    string _Function;
    int _Amount;
    FontWeight _Bold;

    public string Type
    {
        get
        {
            return _Type;
        }
        set
        {
            if (_Type != value)
            {
                _Type = value;
                // The string must equal the property name for a binding to pick up the change.
                NotifyPropertyChanged("Type");
            }
        }
    }

    public string Function
    {
        get
        {
            return _Function;
        }
        set
        {
            if (_Function != value)
            {
                _Function = value;
                NotifyPropertyChanged("Function");
            }
        }
    }

    public int Amount
    {
        get
        {
            return _Amount;
        }
        set
        {
            if (_Amount != value)
            {
                _Amount = value;
                NotifyPropertyChanged("Amount");
            }
        }
    }

    public FontWeight Bold
    {
        get
        {
            return _Bold;
        }
        set
        {
            if (_Bold != value)
            {
                _Bold = value;
                NotifyPropertyChanged("Bold");
            }
        }
    }
}
