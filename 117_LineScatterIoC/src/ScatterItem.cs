/*
 * One entry in the list of placement schemes. It builds a localized display name from the scheme's
 * index, mode and element id count, and keeps its own copy of the options.
 */
using System.ComponentModel;
using ScatterOptions;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Элемент списка схем размещения.
/// </summary>
internal sealed class ScatterItem : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler?
        PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        this.PropertyChanged?.Invoke(

            this,

            new PropertyChangedEventArgs(propertyName)
        );
    }

    private string _Name = string.Empty;

    public ScatterItem(

        int i,

        ArrayOptions data

    )
    {
        var str = string.Empty;
        switch (data.PlacementMethod)
        {
            case ScatterMode.Random:
            {
                str = Localizer.Translate("Random");
                break;
            }
            case ScatterMode.Regular:
            {
                str = Localizer.Translate("Regular");
                break;
            }
            default:
            {
                break;
            }
        }

        // The index is zero-based, so i of 0 in Random mode with three ids reads, before
        // translation, as Path 1 Random 3 element types; an unknown mode leaves an empty word
        // between the spaces.
        Name = Localizer.Translate("Path") +

               " " + (i + 1) + " " +

               str + " " + data.GetElementIds().Count + " " + Localizer.Translate("element types");

        // Holds the result of Clone rather than the caller's instance, so later edits to the
        // passed options do not reach this item through that reference.
        Data = data.Clone();
    }

    public ArrayOptions Data { get; }


    public string Name
    {
        get
        {
            return _Name;
        }
        set
        {
            _Name = value;
            this.OnPropertyChanged(

                nameof(
                    Name
                )
            );
        }
    }
}
