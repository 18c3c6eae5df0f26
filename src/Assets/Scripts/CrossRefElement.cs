/*
 * Row of a cross-reference table for data binding: an attribute text, the source part's value,
 * four substitute values and a colour string for each substitute column. Every setter stores the
 * value and raises a change notice only when it differs, so bound views refresh on real changes
 * and assigning the same value again sends nothing.
 */
using Noesis;

[Noesis.Extended]
public class CrossRefElement : BaseComponent
{
    /// <summary>
    /// Backing fields start null; assigning null to a null field raises no notice.
    /// </summary>
    private string mAttributeColumn;
    private string mSourcePartColumn;
    private string mSubstituteColumn1;
    private string mSubstituteColumn2;
    private string mSubstituteColumn3;
    private string mSubstituteColumn4;
    
    /// <summary>
    /// Colour fields pair with SubstituteColumn1 to 4 by number.
    /// </summary>
    private string mSubstituteColumn1Color;
    private string mSubstituteColumn2Color;
    private string mSubstituteColumn3Color;
    private string mSubstituteColumn4Color;

    public string AttributeColumn
    {
        get { return mAttributeColumn; }
        set
        {
            // String comparison is by value, so an equal string built elsewhere raises no notice.
            if (mAttributeColumn != value)
            {
                mAttributeColumn = value;
                // The name passed must match the property name exactly, or bound views will not
                // refresh.
                NotifyPropertyChanged("AttributeColumn");
            }
        }
    }

    public string SourcePartColumn
    {
        get { return mSourcePartColumn; }
        set
        {
            if (mSourcePartColumn != value)
            {
                mSourcePartColumn = value;
                NotifyPropertyChanged("SourcePartColumn");
            }
        }
    }

    /// <summary>
    /// Substitute columns 1 to 4 follow the same pattern, each notice naming its own property.
    /// </summary>
    public string SubstituteColumn1
    {
        get { return mSubstituteColumn1; }
        set
        {
            if (mSubstituteColumn1 != value)
            {
                mSubstituteColumn1 = value;
                NotifyPropertyChanged("SubstituteColumn1");
            }
        }
    }

    public string SubstituteColumn2
    {
        get { return mSubstituteColumn2; }
        set
        {
            if (mSubstituteColumn2 != value)
            {
                mSubstituteColumn2 = value;
                NotifyPropertyChanged("SubstituteColumn2");
            }
        }
    }

    public string SubstituteColumn3
    {
        get { return mSubstituteColumn3; }
        set
        {
            if (mSubstituteColumn3 != value)
            {
                mSubstituteColumn3 = value;
                NotifyPropertyChanged("SubstituteColumn3");
            }
        }
    }

    public string SubstituteColumn4
    {
        get { return mSubstituteColumn4; }
        set
        {
            if (mSubstituteColumn4 != value)
            {
                mSubstituteColumn4 = value;
                NotifyPropertyChanged("SubstituteColumn4");
            }
        }
    }


    public string SubstituteColumn1Color
    {
        get { return mSubstituteColumn1Color; }
        set
        {
            if (mSubstituteColumn1Color != value)
            {
                mSubstituteColumn1Color = value;
                NotifyPropertyChanged("SubstituteColumn1Color");
            }
        }
    }

    public string SubstituteColumn2Color
    {
        get { return mSubstituteColumn2Color; }
        set
        {
            if (mSubstituteColumn2Color != value)
            {
                mSubstituteColumn2Color = value;
                NotifyPropertyChanged("SubstituteColumn2Color");
            }
        }
    }

    public string SubstituteColumn3Color
    {
        get { return mSubstituteColumn3Color; }
        set
        {
            if (mSubstituteColumn3Color != value)
            {
                mSubstituteColumn3Color = value;
                NotifyPropertyChanged("SubstituteColumn3Color");
            }
        }
    }

    public string SubstituteColumn4Color
    {
        get { return mSubstituteColumn4Color; }
        set
        {
            if (mSubstituteColumn4Color != value)
            {
                mSubstituteColumn4Color = value;
                NotifyPropertyChanged("SubstituteColumn4Color");
            }
        }
    }
}
