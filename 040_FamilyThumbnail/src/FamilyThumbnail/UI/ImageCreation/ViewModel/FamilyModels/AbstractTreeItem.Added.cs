using FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;
using PluginLib.Utils;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels;

public abstract partial class AbstractTreeItem
{
    /// <summary>
    /// A row that closes a list rather than one of its items: the summaries and the pushing down of
    /// values pass it over. No item is one unless it is marked so.
    /// </summary>
    public bool IsEndElement { get; set; }

    // A saved state is written to every node of the tree in turn, so each value is set on this node
    // alone, as the upward summaries do: nothing is pushed to the children or the parent. A summary
    // value (Various, ByType, ByFamily) is added to the list it is shown from.

    public void WriteState(DisplayStyleX displayStyle)
    {
        DisplayStyles.AddUnic(displayStyle);
        _displayStyle = displayStyle;
        OnPropertyChanged(nameof(SelectedDisplayStyle));
    }

    public void WriteState(ViewDetailLevelX viewDetailLevel)
    {
        DetailLevels.AddUnic(viewDetailLevel);
        _viewDetailLevel = viewDetailLevel;
        OnPropertyChanged(nameof(SelectedDetailLevel));
    }

    public void WriteState(ViewProjection viewProjection)
    {
        ViewProjections.AddUnic(viewProjection);
        _viewProjection = viewProjection;
        OnPropertyChanged(nameof(SelectedViewProjection));
    }
}
