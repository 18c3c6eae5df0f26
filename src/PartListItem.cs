/*
 * List row bound to a part identifier and a quantity, raising change notifications so bound views
 * update. Name and Description are looked up in the part database on every read.
 */
using Noesis;

[Extended]
public class PartListItem : BaseComponent
{
    public PartListItem()
    {
    }

    string _Identifier;
    Button _Reference;
    int _Quantity;

    public Button Reference
    {
        get
        {
            return _Reference;
        }
        set
        {
            // Notifies only when the value actually changes.
            if (_Reference != value)
            {
                _Reference = value;
                NotifyPropertyChanged("Reference");
            }
        }
    }

    public string Identifier
    {
        get
        {
            return _Identifier;
        }
        set
        {
            if (_Identifier != value)
            {
                _Identifier = value;
                // Name and Description are computed from the identifier, so they are announced as
                // changed too.
                NotifyPropertyChanged("Identifier");
                NotifyPropertyChanged("Description");
                NotifyPropertyChanged("Name");
            }
        }
    }

    public int Quantity
    {
        get
        {
            return _Quantity;
        }
        set
        {
            if (_Quantity != value)
            {
                _Quantity = value;
                NotifyPropertyChanged("Quantity");          
            }
        }
    }

    public string Name
    {
        get
        {
            DBPart part = MainWindow.GetDB().GetPartByIdentifier(_Identifier);
            // An identifier that is not in the database gives the unknown-part text for both Name
            // and Description.
            if(part == null) {
                return MainWindow.GetString("DBPartUnknownDisplayNameTxt");
            }
            return MainWindow.GetDB().GetName(_Identifier);
        }
    }

    public string Description
    {
        get
        {
            DBPart part = MainWindow.GetDB().GetPartByIdentifier(_Identifier);
            if(part == null) {
                return MainWindow.GetString("DBPartUnknownDisplayNameTxt");
            }

            return MainWindow.GetDB().GetDescription(_Identifier);
        }
    }
}
