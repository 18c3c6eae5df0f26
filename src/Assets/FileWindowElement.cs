using Noesis;

/*
 * This is a Noesis C# class for the data binding functionality.
 * Attributes that should be filled during runtime have to be public and with this syntax.
 */
[Noesis.Extended]
public class FileWindowElement : BaseComponent
{
  public FileWindowElement ()
  {
  }

  // file name of the element
  private string mFile;
  public string File
  {
    get { return mFile; }
    set
    {
      // PropertyChanged fires only on a real change. Assigning the same value notifies nothing.
      if (mFile != value)
      {
        mFile = value;
        // This will fire the PropertyChanged event for this property.
        NotifyPropertyChanged ("File");
      }
    }
  }

  // delete button of the element
  private Button mDelete;
  public Button Delete {
    get { return mDelete; }
    set {
      // Compared by reference, so only a different Button instance raises a notification.
      if (mDelete != value) {
        mDelete = value;
        // This will fire the PropertyChanged event for this property.
        NotifyPropertyChanged ("Delete");
      }
    }
  }


  /// <summary>
  /// The string passed to NotifyPropertyChanged must match the property name exactly, or bound
  /// views will not refresh.
  /// </summary>
  private string _VisibilityNormal;
  public string VisibilityNormal
  {
    get { return _VisibilityNormal; }
    set
    {
      if (_VisibilityNormal != value)
      {
        _VisibilityNormal = value;
        NotifyPropertyChanged("VisibilityNormal");
      }
    }
  }

  private string _VisibilityUnicode;
  public string VisibilityUnicode
  {
    get { return _VisibilityUnicode; }
    set
    {
      if (_VisibilityUnicode != value)
      {
        _VisibilityUnicode = value;
        NotifyPropertyChanged("VisibilityUnicode");
      }
    }
  }
}
