/*
 * View model for a panel of point selection commands, notifying bound controls when its button
 * caption or enabled flags change. Each command writes a request into the shared
 * IoCContainer.CurrentState, as PostAction or EscSender, and then simulates an Esc keypress
 * through IoCContainer.PressKey. The state is always written before the keypress, so anything
 * reacting to the key already sees the new request. The region command works in two presses: the
 * first records ApplyBorder and changes the caption, and the second, finding ApplyBorder pending,
 * marks this window as the Esc sender instead.
 */
using Autodesk.Revit.UI;

using System.ComponentModel;
using System.Runtime.CompilerServices;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Down;

internal class PointSelectionDownViewModel : INotifyPropertyChanged
{
    #region Fields

    /// <summary>
    /// The two captions of the region button: the first is shown before drawing starts, the second
    /// once PostAction has been set to ApplyBorder.
    /// </summary>
    private const string SpecifySurfaceStartLabel = "Draw Selection Region";
    private const string ApplySurfaceStartLabel = "Apply Selection Region";
    private string _specifySurfaceLabel;
    private bool _isSpecifySurfaceEnabled;

    #endregion //End of fields

    #region Interface implementations

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion //End of interface implementations

    #region Methods

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        // Copying the delegate to a local means a subscriber removed between the null check and
        // the call cannot cause a null invocation; CallerMemberName fills propertyName with the
        // calling property's name.
        var handler = PropertyChanged;

        if (handler is null)
        {
            return;
        }

        handler(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion //End of Methods

    #region Construct

    public PointSelectionDownViewModel(UIDocument uiDocument)
    {
        IsGetConnectedPointsEnabled = true;

        // The region command is enabled only when the active graphical view passes the
        // FiltersFactory check; uiDocument must not be null, since its view is read here.
        IsSpecifySurfaceEnabled = UltimateTopographyEditTool.IoC.IoCContainer.FiltersFactory
            .IsViewProperForSpecifyBorder(uiDocument.ActiveGraphicalView);

        SetSepcifySurfaceBorderStartLabel();
    }

    #endregion


    #region Properties

    /// <summary>
    /// Each read of these properties builds a new RelayCommand wrapping the matching private
    /// method.
    /// </summary>
    public RelayCommand GetBoundaryCommand => new(GetBoundary);
    public RelayCommand GetConnectedPointsCommand => new(GetConnectedPoints);
    public RelayCommand SpecifySurfaceRegionCommand => new(SpecifySurfaceRegion);

    public string SpecifySurfaceLabel
    {
        get => _specifySurfaceLabel;
        set
        {
            _specifySurfaceLabel = value;
            OnPropertyChanged();
        }
    }

    public bool IsSpecifySurfaceEnabled
    {
        get => _isSpecifySurfaceEnabled;
        set
        {
            _isSpecifySurfaceEnabled = value;
            OnPropertyChanged();
        }
    }

    #endregion //End of properties

    #region Methods

    private void SpecifySurfaceRegion(object obj)
    {
        // Second press: a region request is already pending, so the current borders are applied
        // rather than a new selection started.
        if (UltimateTopographyEditTool.IoC.IoCContainer.CurrentState.PostAction.Equals(PostAction.ApplyBorder))
        {
            ApplyCurrentBorders();
        }
        else
        {
            StartSelection();
        }
    }

    private void StartSelection()
    {
        // Setting ApplyBorder is what makes the next press take the apply branch; the caption
        // change tells the user that press will apply the region.
        IoCContainer.CurrentState.PostAction = PostAction.ApplyBorder;

        SpecifySurfaceLabel = ApplySurfaceStartLabel;

        UltimateTopographyEditTool.IoC.IoCContainer.PressKey.Esc();
    }

    private void ApplyCurrentBorders()
    {
        // PostAction stays ApplyBorder here; only EscSender changes, marking the point selection
        // window as the source of this Esc.
        IoCContainer.CurrentState.EscSender = EscSender.PointSelectionWindow;

        UltimateTopographyEditTool.IoC.IoCContainer.PressKey.Esc();
    }

    private void GetConnectedPoints(object obj)
    {
        IoCContainer.CurrentState.PostAction = PostAction.GetConnected;

        UltimateTopographyEditTool.IoC.IoCContainer.PressKey.Esc();
    }

    private void GetBoundary(object obj)
    {
        IoCContainer.CurrentState.PostAction = PostAction.GetPoints;

        UltimateTopographyEditTool.IoC.IoCContainer.PressKey.Esc();
    }

    private bool _isGetConnectedPointsEnabled;

    public bool IsGetConnectedPointsEnabled
    {
        get => _isGetConnectedPointsEnabled;
        set
        {
            _isGetConnectedPointsEnabled = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The constructor calls this to set the starting caption; calling it again returns the caption
    /// to the draw step but leaves PostAction as it is.
    /// </summary>
    public void SetSepcifySurfaceBorderStartLabel()
    {
        SpecifySurfaceLabel = SpecifySurfaceStartLabel;
    }

    #endregion //End of methods
}
