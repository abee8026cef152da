/*
 * Connects the cross-section editing panels of an alignment tool to the cross sections held by a
 * CrossSectionsMode. The constructor builds the list of profile types the user can pick from.
 * Property setters write values back into the selected section's profile, reformat panel text
 * boxes into project units and then call SetSelectedCrossSection so the mode applies the change.
 * Station input is checked against sections that already exist and against the trajectory length
 * before it is accepted. A shared _isFirstRunning guard blocks SelectedProfileType while
 * OnCrossSectionSelected refreshes the type combo box.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Management;
using AlignmentCreator.MVVM.ViewModels.CrossSectionsViewModels;
using AlignmentCreator.Common.UIController;

internal sealed partial class CrossSectionEditorViewModel : INotifyPropertyChanged
{
    #region Private properties

    /// <summary>
    /// Event to be called when property changed
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>Raises PropertyChanged for the named property.</summary>
    private void NotifyPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// Document used to convert lengths into project units and to read family symbol names.
    /// </summary>
    private Document _doc;
    /// <summary>
    /// Owning mode, which holds the alignment, the selected cross section and the panel controls
    /// these properties write into.
    /// </summary>
    private CrossSectionsMode _mode;
    private CrossSectionProfileType _selectedProfileType;

    #endregion

    #region Fields

    /// <summary>
    /// Copy of the profile taken before the profile type is changed
    /// </summary>
    internal CrossProfile CrossProfileBackup;

    internal double DefaultWidth = 1;

    internal double SlopeTolerance = 0.1;

    private ObservableCollection<CrossSectionProfileType> _profileTypes = new ObservableCollection<CrossSectionProfileType>();

    private double _width;

    private double _slope;

    private double _station;

    private bool _maintainTransitionShape;

    private bool _alignToEdgeModeIsActive;

    /// <summary>
    /// Guard for the SelectedProfileType setter: true in normal use, and false only while
    /// OnCrossSectionSelected refreshes the combo box.
    /// </summary>
    private bool _isFirstRunning = true;

    private bool _enableWidthField;

    private bool _enableStationField = false;

    #endregion

    #region Constructors

    /// <summary>
    /// Fills ProfileTypes in a fixed order: cross slope, break point, align to edge, a disabled
    /// header, and then either one entry per family profile found in the drawing or a single
    /// disabled placeholder.
    /// </summary>
    public CrossSectionEditorViewModel(Document doc, CrossSectionsMode mode)
    {
        _doc = doc;
        _mode = mode;

        //Create default ProfileTypes
        //Crossslope
        CrossSectionProfileType crossSlopeProfileType = new CrossSectionProfileType
        {
            ProfileType = AlignmentCreator.Common.Data.Enums.ProfileType.CrossSlope,
            ProfileTypeName = LocalizationHelper.Translate(
                EnvironmentTextBox.Names.EnvironmentTextBox_Crossslope),
            IconKey = @"Slope_v12",
        };
        // Index 0 in the list, so it becomes the default selection at the end of the constructor.
        ProfileTypes.Add(crossSlopeProfileType);

        //BreakPoint
        CrossSectionProfileType breakPointProfileType = new CrossSectionProfileType
        {
            ProfileType = AlignmentCreator.Common.Data.Enums.ProfileType.BreakPoint,
            ProfileTypeName = LocalizationHelper.Translate(
                EnvironmentTextBox.Names.EnvironmentTextBox_BreakPoint),
            IconKey = @"BreakPoint_v12",
        };
        ProfileTypes.Add(breakPointProfileType);

        //AlignToAdge
        CrossSectionProfileType alignToEdgeProfileType = new CrossSectionProfileType
        {
            ProfileType = AlignmentCreator.Common.Data.Enums.ProfileType.AlignToEdge,
            ProfileTypeName = LocalizationHelper.Translate(
                EnvironmentTextBox.Names.EnvironmentTextBox_AlignToEdge),
            IconKey = @"AlignToEdge_v12",
        };
        ProfileTypes.Add(alignToEdgeProfileType);

        //Found Families
        //Header
        CrossSectionProfileType headerProfileType = new CrossSectionProfileType
        {
            ProfileType = AlignmentCreator.Common.Data.Enums.ProfileType.None,
            IsHeader = true,
            IsEnabled = false,
            ProfileTypeName = EnvironmentTextBox.Names.EnvironmentTextBox_FoundFamilies
        };
        ProfileTypes.Add(headerProfileType);

        //FamilyTypes
        if (_mode.CrossProfiles.Any())
        {
            // Sorts family profiles alphabetically by symbol name; a symbol that cannot be found
            // sorts as an empty name and so comes first.
            foreach (CrossProfile crossProfile in _mode.CrossProfiles.OrderBy(x =>
                         _doc.GetElement(x.SymbolId)?.Name ?? ""))
            {
                //Add profile found in the drawing
                CrossSectionProfileType foundedFamilies = new CrossSectionProfileType
                {
                    ProfileType = AlignmentCreator.Common.Data.Enums.ProfileType.FamilySymbolProfile,
                    FamilySymbolId = crossProfile.SymbolId,
                    ProfileTypeName = _doc.GetElement(crossProfile.SymbolId)?.Name ?? "",
                    IconKey = @"TrLine_v12"
                };
                ProfileTypes.Add(foundedFamilies);
            }
        }
        else
        {
            CrossSectionProfileType foundedFamilies = new CrossSectionProfileType
            {
                ProfileType = AlignmentCreator.Common.Data.Enums.ProfileType.None,
                IsHeader = false,
                IsEnabled = false,
                ProfileTypeName = EnvironmentTextBox.Names.EnvironmentTextBox_ThereAreNoSuitableFamiliesInTheDrawing
            };
            // Disabled and not a header, so it shows the no-families message and cannot be
            // selected.
            ProfileTypes.Add(foundedFamilies);
        }

        //Default select first profile
        SelectedProfileType = ProfileTypes?.FirstOrDefault();
    }

    #endregion

    #region Properties
    
    public ObservableCollection<CrossSectionProfileType> ProfileTypes
    {
        get => _profileTypes;
        set => _profileTypes = value;
    }

    public double Width
    {
        get => _width;
        set
        {
            _width = value;
            var width = AlignmentSetup.Connector?.ConvertFromInternalUnits(_doc, value, InternalUnitType.Length) ?? 0;
            // Decimal commas are turned into points before formatting. For example, 1,5 in a comma
            // culture becomes "1.5" before ChangeTextToExternalUnitFormat adds the unit format.
            _mode.crossSectionsPanel.widthTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(width.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
            // The box stays editable only while the selected section still has a valid Revit
            // element.
            _mode.crossSectionsPanel.widthTextBox.IsEnabled = _mode.GetSelectedCrossSection()?.Element?.IsValidObject == true;
        }
    }

    public double Slope
    {
        get => _slope;
        set
        {
            _slope = value;
            // Formats the slope with the project's slope units for editing, instead of converting
            // it through the connector the way length values are converted.
            _mode.crossSectionsPanel.slopeTextBox.Text =
                UnitFormatUtils.Format(AlignmentSetup.Units, SpecTypeId.Slope, _slope, true);
            _mode.crossSectionsPanel.slopeTextBox.IsEnabled = _mode.GetSelectedCrossSection()?.Element?.IsValidObject == true;
        }
    }

    public double Station
    {
        get => _station;
        set
        {
            _station = value;
            // Unlike StationAlongTrajectory, this stores the value before the station text box is
            // refreshed.
            ChangeHandleValue(_station);
        }
    }

    /// <summary>
    /// Refreshes the station text without changing the stored station.
    /// </summary>
    public double StationAlongTrajectory
    {
        get => _station;
        set => ChangeHandleValue(value);
    }

    /// <summary>
    /// Shows the station in project units in the selected-section panel; the box is editable only
    /// while the selected section has a valid element.
    /// </summary>
    private void ChangeHandleValue(double value)
    {
        var station = AlignmentSetup.Connector?.ConvertFromInternalUnits(_doc, value, InternalUnitType.Length) ?? 0;
        // Uses the same comma-to-point normalisation as Width before unit formatting.
        _mode.selectedSectionPanel.stationTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(station.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
        _mode.selectedSectionPanel.stationTextBox.IsEnabled = _mode.GetSelectedCrossSection()?.Element?.IsValidObject == true;
    }

    /// <summary>
    /// Returns the station to use for the selected section. An align-to-edge section keeps its
    /// current Station. A candidate on an occupied position reverts to Station. A candidate outside
    /// 0..TrajectoryLength is replaced by TrajectoryLength. Any other candidate is returned
    /// unchanged.
    /// </summary>
    public double GetCompatibleValueTowardsEvenIndex(double stationCandidate)
    {
        if (_mode?.GetSelectedCrossSection()?.Profile?.ProfileType.Equals(AlignmentCreator.Common.Data.Enums.ProfileType.AlignToEdge) == true)
            return Station;
        // If the occupied position is the section's own, because the candidate matches Station to
        // three decimals, the candidate is accepted without a warning.
        if (IsStationOccupied(stationCandidate))
        {
            // Rounding to 3 decimals means 12.3454 against a current 12.3451 counts as the same
            // station, so no warning is shown.
            if (!Math.Round(Station, 3).Equals(Math.Round(stationCandidate, 3)))
            {
                ShowStationMessage(TaskDialogIcon.TaskDialogIconWarning, ResourceStrings.rg(102802799));
                stationCandidate = Station;
            }
        }
        else if (stationCandidate < 0 || stationCandidate > _mode.alignment.Structure.TrajectoryLength)
        {
            ShowStationMessage(TaskDialogIcon.TaskDialogIconInformation, ResourceStrings.rg(102802778));
            stationCandidate = _mode.alignment.Structure.TrajectoryLength;
        }
        return stationCandidate;
    }

    /// <summary>Occupied means another section lies within 1e-5 in normalized parameter.</summary>
    private bool IsStationOccupied(double stationCandidate)
    {
        double normalizedParameter = _mode.alignment.Structure.GetNormalizedParameterByTrajectory(stationCandidate);
        // Compares every section, including the selected one. Parameters 0.250000 and 0.250004
        // differ by 4e-6, which is below 1e-5, so that position counts as occupied.
        return _mode.alignment.CrossSections.Any(x => Math.Abs(normalizedParameter - x.NormalizedParameter) < 1e-5);
    }

    private static void ShowStationMessage(TaskDialogIcon icon, string content)
    {
        // The tool window is disabled while the modal dialog is open and enabled again after Show
        // returns.
        UIControlHandler.Window?.Disable();
        new TaskDialog(LocalizationHelper.Translate(ResourceStrings.rg(102794288)))
        {
            // Turns off Revit's automatic title prefix so the translated title is shown as it is.
            TitleAutoPrefix = false,
            MainIcon = icon,
            MainContent = LocalizationHelper.Translate(content)
        }.Show();
        UIControlHandler.Window?.Enable();
    }

    /// <summary>
    /// The first family profile can only be chosen for a section at the very start or end of the
    /// path; the list is refreshed with the selection guard off so the selection is not rewritten.
    /// </summary>
    internal void OnCrossSectionSelected()
    {
        try
        {
            if (_mode?.GetSelectedCrossSection() == null || _mode.alignment?.CrossSections == null || !_mode.alignment.CrossSections.Any())
                return;
            CrossSectionProfileType familyProfileType = ProfileTypes?.FirstOrDefault(x => x.FamilySymbolId != ElementId.InvalidElementId);
            if (familyProfileType == null)
                return;
            // Exact comparison: only a section whose normalized parameter is exactly 0.0 or 1.0
            // enables the entry. A section at 0.9999 leaves it disabled.
            familyProfileType.IsEnabled = _mode.GetSelectedCrossSection().NormalizedParameter.Equals(0.0) || _mode.GetSelectedCrossSection().NormalizedParameter.Equals(1.0);
            _isFirstRunning = false;
            // Refresh makes the combo box reread IsEnabled; during the refresh the guard ignores
            // any selection the control writes back.
            _mode.crossSectionsPanel?.typeComboBox?.Items?.Refresh();
            _isFirstRunning = true;
        }
        catch
        {
            // Restores the guard on failure; otherwise every later profile-type selection would be
            // ignored.
            _isFirstRunning = true;
        }
    }

    /// <summary>
    /// Stores the flag on the selected section's profile. For a break-point profile it then
    /// rebuilds the geometry from a transition section or from the computed transition shape.
    /// </summary>
    public bool MaintainTransitionShape
    {
        get => _maintainTransitionShape;
        set
        {
            _maintainTransitionShape = value; 
            NotifyPropertyChanged(nameof(MaintainTransitionShape));
            // The values assigned are ignored: both setters recompute the enablement from
            // SelectedProfileType and raise their change notifications.
            IsEnabledWidthField = _enableWidthField;
            IsEnabledStationField = _enableStationField;
            if (_mode.GetSelectedCrossSection()?.Element?.IsValidObject != true)
                return;
            _mode.GetSelectedCrossSection().Profile.MaintainTransitionShape = _maintainTransitionShape;
            if (_mode.GetSelectedCrossSection().Profile.ProfileType.Equals(AlignmentCreator.Common.Data.Enums.ProfileType.BreakPoint))
            {
                if (_mode.GetSelectedCrossSection().Profile.MaintainTransitionShape == false)
                {
                    // Uses the align-to-edge section farthest along the path, which is the one
                    // with the highest normalized parameter.
                    var transitionSection = _mode.alignment.CrossSections
                        .OrderBy(x => x.NormalizedParameter)
                        .LastOrDefault(x =>
                            x.Profile.ProfileType.Equals(AlignmentCreator.Common.Data.Enums.ProfileType.AlignToEdge));
                    if (transitionSection != null)
                    {
                        _mode.GetSelectedCrossSection().Profile.Slope = transitionSection.Profile.Slope;
                        _mode.GetSelectedCrossSection().Profile.SymbolId = transitionSection.Profile.SymbolId;
                        _mode.GetSelectedCrossSection().Profile.ProfileLoop =
                            CurveLoop.CreateViaCopy(transitionSection.Profile.ProfileLoop);
                        _mode.GetSelectedCrossSection().Profile.Width =
                            transitionSection.Profile.Width;
                    }
                    else
                    {
                        // When no align-to-edge section exists, a new break-point profile is built
                        // from the current Width with a slope of 0.
                        _mode.GetSelectedCrossSection().Profile = CrossProfileFactory.CreateBreakPointProfile(Width, 0,
                            MaintainTransitionShape);
                    }
                }
                else
                {
                    // With the flag on, the profile is replaced by the transition shape the mode
                    // computes at the section's parameter from the current Width and Slope.
                    _mode.GetSelectedCrossSection()
                        .Profile = _mode.CalculateMainTransitionShape(_mode.GetSelectedCrossSection()
                                .NormalizedParameter, Width, Slope);
                }
            }
            
            // Reapplies the selected section so the mode applies the changed profile.
            _mode.SetSelectedCrossSection(_mode.selectedCrossSection);
        }
    }

    public CrossSectionProfileType SelectedProfileType
    {
        get => _selectedProfileType;
        set
        {
            // Blocked while OnCrossSectionSelected refreshes the list, because that refresh can
            // write the selection back.
            if (!_isFirstRunning)
                return;
            _selectedProfileType = value;
            NotifyPropertyChanged(nameof(SelectedProfileType));
            IsEnabledWidthField = _enableWidthField;
            IsEnabledStationField = _enableStationField;
            if (_mode.GetSelectedCrossSection()?.Element?.IsValidObject != true)
                return;
            // The clone is taken before the type and symbol are overwritten, so the previous
            // profile stays available. Only these two fields change; width, slope and loop are
            // kept.
            CrossProfileBackup = _mode.GetSelectedCrossSection().Profile.Clone();
            _mode.GetSelectedCrossSection().Profile.ProfileType = SelectedProfileType.ProfileType;
            _mode.GetSelectedCrossSection().Profile.SymbolId = SelectedProfileType.FamilySymbolId;
            _mode.SetSelectedCrossSection(_mode.selectedCrossSection);
        }
    }

    public bool IsEnabledWidthField
    {
        get => _enableWidthField;
        set
        {
            var typeCross = SelectedProfileType?.ProfileType.Equals(AlignmentCreator.Common.Data.Enums.ProfileType.CrossSlope) == true;
            var typeAlign = SelectedProfileType?.ProfileType.Equals(AlignmentCreator.Common.Data.Enums.ProfileType.AlignToEdge) == true;

            // Width is editable only for the cross-slope and align-to-edge types; break point and
            // family profiles disable it.
            _enableWidthField = typeCross || typeAlign;
            NotifyPropertyChanged(nameof(IsEnabledWidthField));
        }
    }

    public bool IsEnabledStationField
    {
        get => _enableStationField;
        set
        {
            // Station editing is turned off only for align-to-edge, which matches
            // GetCompatibleValueTowardsEvenIndex returning the current station for that type.
            _enableStationField = !SelectedProfileType.ProfileType.Equals(AlignmentCreator.Common.Data.Enums.ProfileType.AlignToEdge);
            NotifyPropertyChanged(nameof(IsEnabledStationField));
        }
    }

    public bool AlignToEdgeModeIsActive
    {
        get => _alignToEdgeModeIsActive;
        set
        {
            _alignToEdgeModeIsActive = value;
            NotifyPropertyChanged(nameof(AlignToEdgeModeIsActive));
        }
    }

    #endregion
}
