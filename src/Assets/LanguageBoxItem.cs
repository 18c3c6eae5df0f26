/*
 * Holds one bindable item of a language list for Noesis data binding. Every setter raises
 * PropertyChanged only when the new value differs from the stored one, so bound views refresh only
 * on real changes.
 */
using Noesis;

/*
 * This is a Noesis C# class for the data binding functionality.
 * Attributes that should be filled during runtime have to be public and with this syntax.
 */
[Noesis.Extended]
public class LanguageBoxItem : BaseComponent
{
  public LanguageBoxItem()
  {
  }

  private string _Id;
  public string Id
  {
    get { return _Id; }
    set
    {
      if (_Id != value)
      {
        _Id = value;
        NotifyPropertyChanged("Id");
      }
    }
  }

  /// <summary>
  /// Shares the _LanguageText storage and raises both names, so views bound to either PropertyName
  /// or LanguageText update together.
  /// </summary>
  public string PropertyName {
    get { return _LanguageText; }
    set {
      // Setting LanguageText directly raises only "LanguageText", not "PropertyName".
      if (_LanguageText != value) {
        _LanguageText = value;
        NotifyPropertyChanged("PropertyName");
        NotifyPropertyChanged("LanguageText");
      }
    }
  }

  private string _LanguageText;
  public string LanguageText
  {
    get { return _LanguageText; }
    set
    {
      if (_LanguageText != value)
      {
        _LanguageText = value;
        NotifyPropertyChanged("LanguageText");
      }
    }
  }

  private bool _UseUnicodeFont;
  public bool UseUnicodeFont
  {
    get { return _UseUnicodeFont; }
    set
    {
      if (_UseUnicodeFont != value)
      {
        _UseUnicodeFont = value;
        NotifyPropertyChanged("UseUnicodeFont");
      }
    }
  }

  private string _FontFamily;
  public string FontFamily
  {
    get { return _FontFamily; }
    set
    {
      if (_FontFamily != value)
      {
        _FontFamily = value;
        NotifyPropertyChanged("FontFamily");
      }
    }
  }

  /// <summary>
  /// Visibility values are kept as strings, which the binding converts when it applies them.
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
