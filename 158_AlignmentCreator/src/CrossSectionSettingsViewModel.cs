/*
 * Keeps cross-section profile settings in step with the text boxes of the cross-sections mode
 * panel and applies user changes to the item that crossSectionsMode.bzt() returns. The constructor
 * builds the profile type list and selects its first entry. The profile type and transition-shape
 * setters change that item's Profile only while its Element is still a valid Revit object, then
 * pass crossSectionsMode.bzj to bzt(...). The Width, Slope and Station setters only reformat the
 * panel text. ValidateStation checks a typed station against the occupied positions and the
 * trajectory length, and shows a dialog when it changes the value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using AlignmentCreator.Common.Data.Entities;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Management;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.MVVM.ViewModels.CrossSectionsViewModels;
using Autodesk.Revit.UI;
using System.Windows.Controls;
using AlignmentCreator.Common.AlignmentCreation;

internal sealed class CrossSectionSettingsViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Used to convert internal lengths for display and to read family symbol names.
    /// </summary>
    private Document document;

    private CrossSectionsMode crossSectionsMode;

    /// <summary>
    /// Copy of the profile taken just before SelectedProfileType changes its type and symbol.
    /// </summary>
    internal CrossProfile savedProfile;

    private CrossSectionProfileType selectedProfileType;

    internal double initialWidth = 1.0;

    internal double defaultTolerance = 0.1;

    private ObservableCollection<CrossSectionProfileType> profileTypes = new ObservableCollection<CrossSectionProfileType>();

    private double width;

    private double slope;

    private double station;

    private bool maintainTransitionShape;

    private bool isEnabledWidthField;

    private bool isEnabledStationField;

    /// <summary>
    /// Turned off by RefreshProfileSelection while the list refreshes, so that any
    /// SelectedProfileType assignment made during the refresh is ignored.
    /// </summary>
    private bool isSelectionChangeAllowed = true;

    private bool alignToEdgeModeIsActive;

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public ObservableCollection<CrossSectionProfileType> ProfileTypes
    {
        get
        {
            return this.profileTypes;
        }
        set
        {
            this.profileTypes = value;
        }
    }

    /// <summary>
    /// The value stays in internal units. Only the text box is reformatted, and no PropertyChanged
    /// is raised.
    /// </summary>
    public double Width
    {
        get
        {
            return this.width;
        }
        set
        {
            this.width = value;
            // If no Connector is set, the displayed number falls back to 0.
            double num = AlignmentSetup.Connector?.ConvertFromInternalUnits(this.document, value, InternalUnitType.Length) ?? 0.0;
            // Commas become dots before unit formatting, so a culture that writes 1,5 still gives
            // a parseable "1.5".
            this.crossSectionsMode.bzp.dlk.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(num.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
            TextBox dlk = this.crossSectionsMode.bzp.dlk;
            bool? flag = this.crossSectionsMode.bzt()?.Element?.IsValidObject;
            // The box is editable only while the item from bzt() has a valid element; a null item
            // or element leaves it disabled.
            dlk.IsEnabled = flag.GetValueOrDefault();
        }
    }

    public double Slope
    {
        get
        {
            return this.slope;
        }
        set
        {
            this.slope = value;
            // Revit formats the slope in its editable form using the document units held in
            // AlignmentSetup.Units.
            this.crossSectionsMode.bzp.dlj.Text = UnitFormatUtils.Format(AlignmentSetup.Units, SpecTypeId.Slope, this.slope, forEditing: true);
            TextBox dlj = this.crossSectionsMode.bzp.dlj;
            bool? flag = this.crossSectionsMode.bzt()?.Element?.IsValidObject;
            dlj.IsEnabled = flag.GetValueOrDefault();
        }
    }

    public double Station
    {
        get
        {
            return this.station;
        }
        set
        {
            this.station = value;
            this.UpdateStationText(this.station);
        }
    }

    /// <summary>
    /// Refreshes the station box from any internal length without changing the stored Station
    /// value.
    /// </summary>
    internal void UpdateStationText(double value)
    {
        double num = AlignmentSetup.Connector?.ConvertFromInternalUnits(this.document, value, InternalUnitType.Length) ?? 0.0;
        this.crossSectionsMode.bzn.dmi.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(num.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
        TextBox dmi = this.crossSectionsMode.bzn.dmi;
        bool? flag = this.crossSectionsMode.bzt()?.Element?.IsValidObject;
        dmi.IsEnabled = flag.GetValueOrDefault();
    }

    public bool MaintainTransitionShape
    {
        get
        {
            return this.maintainTransitionShape;
        }
        set
        {
            this.maintainTransitionShape = value;
            this.RaisePropertyChanged(ResourceStrings.rg(102802459));
            // These assignments ignore their value and recompute both enable flags from the
            // selected profile type.
            this.IsEnabledWidthField = this.isEnabledWidthField;
            this.IsEnabledStationField = this.isEnabledStationField;
            if (!(this.crossSectionsMode.bzt()?.Element?.IsValidObject ?? false))
            {
                return;
            }
            // The flag is always written to the profile, but only break-point profiles have their
            // shape rebuilt below.
            this.crossSectionsMode.bzt().Profile.MaintainTransitionShape = this.maintainTransitionShape;
            if (this.crossSectionsMode.bzt().Profile.ProfileType.Equals(ProfileType.BreakPoint))
            {
                if (!this.crossSectionsMode.bzt().Profile.MaintainTransitionShape)
                {
                    // After sorting by NormalizedParameter, the last match is the nearest earlier
                    // section that is not a break point. Example: with sections at 0.0 (cross
                    // slope), 0.3 (cross slope) and 0.5 (break point), and the current one at 0.7,
                    // the result is the section at 0.3.
                    AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection crossSection = this.crossSectionsMode.bzm.CrossSections.OrderBy((AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection x) => x.NormalizedParameter).LastOrDefault(this.IsPrecedingNonBreakPointSection);
                    if (crossSection != null)
                    {
                        this.crossSectionsMode.bzt().Profile.Slope = crossSection.Profile.Slope;
                        this.crossSectionsMode.bzt().Profile.SymbolId = crossSection.Profile.SymbolId;
                        // Copying the loop keeps the two sections from sharing one CurveLoop
                        // instance.
                        this.crossSectionsMode.bzt().Profile.ProfileLoop = CurveLoop.CreateViaCopy(crossSection.Profile.ProfileLoop);
                        this.crossSectionsMode.bzt().Profile.Width = crossSection.Profile.Width;
                    }
                    else
                    {
                        // With no earlier non-break-point section, a fresh break-point profile is
                        // built from the current Width, a slope of 0 and the flag.
                        this.crossSectionsMode.bzt().Profile = CrossProfileFactory.CreateBreakPointProfile(this.Width, 0.0, this.MaintainTransitionShape);
                    }
                }
                else
                {
                    // With the flag on, the whole profile is replaced by a shape computed for this
                    // parameter from the current Width and Slope.
                    this.crossSectionsMode.bzt().Profile = this.crossSectionsMode.CalculateMainTransitionShape(this.crossSectionsMode.bzt().NormalizedParameter, this.Width, this.Slope);
                }
            }
            // Runs for every profile type once the element is valid, including when nothing above
            // changed the shape.
            this.crossSectionsMode.bzt(this.crossSectionsMode.bzj);
        }
    }

    public CrossSectionProfileType SelectedProfileType
    {
        get
        {
            return this.selectedProfileType;
        }
        set
        {
            // While RefreshProfileSelection has the guard off, the assignment is dropped and no
            // PropertyChanged is raised.
            if (!this.isSelectionChangeAllowed)
            {
                return;
            }
            this.selectedProfileType = value;
            this.RaisePropertyChanged(ResourceStrings.rg(102802937));
            this.IsEnabledWidthField = this.isEnabledWidthField;
            this.IsEnabledStationField = this.isEnabledStationField;
            if (this.crossSectionsMode.bzt()?.Element?.IsValidObject ?? false)
            {
                // The clone is taken before the type and symbol are overwritten, so it holds the
                // previous profile.
                this.savedProfile = this.crossSectionsMode.bzt().Profile.Clone();
                this.crossSectionsMode.bzt().Profile.ProfileType = this.SelectedProfileType.ProfileType;
                this.crossSectionsMode.bzt().Profile.SymbolId = this.SelectedProfileType.FamilySymbolId;
                this.crossSectionsMode.bzt(this.crossSectionsMode.bzj);
            }
        }
    }

    public bool IsEnabledWidthField
    {
        get
        {
            return this.isEnabledWidthField;
        }
        set
        {
            // The width field is enabled for CrossSlope and AlignToEdge. It is disabled when
            // nothing is selected and for every other type.
            bool? flag = this.SelectedProfileType?.ProfileType.Equals(ProfileType.CrossSlope);
            this.isEnabledWidthField = ((flag != true) ? (this.SelectedProfileType?.ProfileType.Equals(ProfileType.AlignToEdge) ?? false) : true);
            this.RaisePropertyChanged(ResourceStrings.rg(102802883));
        }
    }

    public bool IsEnabledStationField
    {
        get
        {
            return this.isEnabledStationField;
        }
        set
        {
            // Only AlignToEdge locks the station. This reads SelectedProfileType without a null
            // check.
            this.isEnabledStationField = !this.SelectedProfileType.ProfileType.Equals(ProfileType.AlignToEdge);
            this.RaisePropertyChanged(ResourceStrings.rg(102802853));
        }
    }

    public bool AlignToEdgeModeIsActive
    {
        get
        {
            return this.alignToEdgeModeIsActive;
        }
        set
        {
            this.alignToEdgeModeIsActive = value;
            this.RaisePropertyChanged(ResourceStrings.rg(102802825));
        }
    }

    /// <summary>
    /// The entries are added in a fixed order: cross slope, break point, align to edge, a disabled
    /// header, then the family profiles. Selecting the first entry at the end therefore picks cross
    /// slope.
    /// </summary>
    public CrossSectionSettingsViewModel(Document doc, CrossSectionsMode crossSectionsMode)
    {
        this.document = doc;
        this.crossSectionsMode = crossSectionsMode;
        CrossSectionProfileType item = new CrossSectionProfileType
        {
            ProfileType = ProfileType.CrossSlope,
            ProfileTypeName = Localizer.GetLocalizedText(ResourceStrings.rg(102802601)),
            IconKey = ResourceStrings.rg(102802609)
        };
        this.ProfileTypes.Add(item);
        CrossSectionProfileType item2 = new CrossSectionProfileType
        {
            ProfileType = ProfileType.BreakPoint,
            ProfileTypeName = Localizer.GetLocalizedText(ResourceStrings.rg(102802560)),
            IconKey = ResourceStrings.rg(102802536)
        };
        this.ProfileTypes.Add(item2);
        CrossSectionProfileType item3 = new CrossSectionProfileType
        {
            ProfileType = ProfileType.AlignToEdge,
            ProfileTypeName = Localizer.GetLocalizedText(ResourceStrings.rg(102802555)),
            IconKey = ResourceStrings.rg(102802498)
        };
        this.ProfileTypes.Add(item3);
        CrossSectionProfileType item4 = new CrossSectionProfileType
        {
            ProfileType = ProfileType.None,
            IsHeader = true,
            IsEnabled = false,
            ProfileTypeName = ResourceStrings.rg(102802476)
        };
        this.ProfileTypes.Add(item4);
        // Each known cross profile becomes an entry named after its family symbol and sorted by
        // that name. If there are none, one disabled placeholder entry is added instead.
        if (CollectionUtilities.AnyItems(this.crossSectionsMode.CrossProfiles))
        {
            foreach (CrossProfile crossProfile in this.crossSectionsMode.CrossProfiles.OrderBy(this.GetProfileName))
            {
                CrossSectionProfileType item5 = new CrossSectionProfileType
                {
                    ProfileType = ProfileType.FamilySymbolProfile,
                    FamilySymbolId = crossProfile.SymbolId,
                    ProfileTypeName = this.document.GetElement(crossProfile.SymbolId).Name,
                    IconKey = ResourceStrings.rg(102802493)
                };
                this.ProfileTypes.Add(item5);
            }
        }
        else
        {
            CrossSectionProfileType item6 = new CrossSectionProfileType
            {
                ProfileType = ProfileType.None,
                IsHeader = false,
                IsEnabled = false,
                ProfileTypeName = ResourceStrings.rg(102802441)
            };
            this.ProfileTypes.Add(item6);
        }
        this.SelectedProfileType = this.ProfileTypes?.FirstOrDefault();
    }

    internal void RefreshProfileSelection()
    {
        try
        {
            // Nothing happens when no item is selected or the mode has no cross sections.
            if (this.crossSectionsMode?.bzt() == null || this.crossSectionsMode?.bzm?.CrossSections == null || !CollectionUtilities.AnyItems(this.crossSectionsMode.bzm.CrossSections))
            {
                return;
            }
            // Picks the first entry whose FamilySymbolId differs from InvalidElementId.
            CrossSectionProfileType crossSectionProfileType = this.ProfileTypes?.FirstOrDefault((CrossSectionProfileType x) => x.FamilySymbolId != ElementId.InvalidElementId);
            if (crossSectionProfileType == null)
            {
                return;
            }
            // The comparison is exact, so that entry is enabled only when the selected item sits
            // at parameter 0.0 or 1.0.
            crossSectionProfileType.IsEnabled = this.crossSectionsMode.bzt().NormalizedParameter.Equals(0.0) || this.crossSectionsMode.bzt().NormalizedParameter.Equals(1.0);
            // The guard stays off only for the list refresh so the selection is not rewritten; the
            // catch swallows any refresh failure and turns the guard back on.
            this.isSelectionChangeAllowed = false;
            this.crossSectionsMode?.bzp?.dli?.Items?.Refresh();
            this.isSelectionChangeAllowed = true;
        }
        catch
        {
            this.isSelectionChangeAllowed = true;
        }
    }

    /// <summary>
    /// Returns the station to apply. An align-to-edge profile keeps the current Station whatever is
    /// typed.
    /// </summary>
    public double ValidateStation(double stationCandidate)
    {
        if (this.crossSectionsMode?.bzt()?.Profile?.ProfileType.Equals(ProfileType.AlignToEdge) ?? false)
        {
            return this.Station;
        }
        // A candidate on an occupied position is accepted only if it equals the current station to
        // three decimals. Example: with Station 12.3456, typing 12.3458 rounds to 12.346 on both
        // sides and passes unchanged.
        if (this.IsStationOccupied(stationCandidate))
        {
            if (!Math.Round(this.Station, 3).Equals(Math.Round(stationCandidate, 3)))
            {
                // The plugin window is disabled while the modal dialog is open and enabled again
                // after it closes.
                UIControlHandler.Window?.Disable();
                new TaskDialog(Localizer.GetLocalizedText(ResourceStrings.rg(102794288)))
                {
                    TitleAutoPrefix = false,
                    MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                    MainContent = Localizer.GetLocalizedText(ResourceStrings.rg(102802799))
                }.Show();
                UIControlHandler.Window?.Enable();
                stationCandidate = this.Station;
            }
        }
        else if (stationCandidate < 0.0 || (stationCandidate > this.crossSectionsMode.bzm.Structure.TrajectoryLength && !this.IsStationOccupied(stationCandidate)))
        {
            UIControlHandler.Window?.Disable();
            new TaskDialog(Localizer.GetLocalizedText(ResourceStrings.rg(102794288)))
            {
                TitleAutoPrefix = false,
                MainIcon = TaskDialogIcon.TaskDialogIconInformation,
                MainContent = Localizer.GetLocalizedText(ResourceStrings.rg(102802778))
            }.Show();
            UIControlHandler.Window?.Enable();
            // Both a negative candidate and one past the trajectory end are replaced by
            // TrajectoryLength. Example: with length 100, both -5 and 120 become 100.
            stationCandidate = this.crossSectionsMode.bzm.Structure.TrajectoryLength;
        }
        return stationCandidate;
    }

    private bool IsStationOccupied(double stationCandidate)
    {
        // The station is mapped to the trajectory's normalized parameter, so the tolerance below
        // applies in normalized terms.
        double normalizedParameter = this.crossSectionsMode.bzm.Structure.GetNormalizedParameterByTrajectory(stationCandidate);
        // Any section whose parameter lies within 1e-5 of the candidate's counts as occupying it.
        bool result = this.crossSectionsMode.bzm.CrossSections.Any((AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection cross) => Math.Abs(normalizedParameter - cross.NormalizedParameter) < 1.0E-05);
        return result;
    }

    /// <summary>
    /// Reads the name of the profile's family symbol element. It is used as the sort key for the
    /// family profile entries.
    /// </summary>
    private string GetProfileName(CrossProfile x)
    {
        return this.document.GetElement(x.SymbolId).Name;
    }

    /// <summary>
    /// Matches sections that lie strictly before the item from bzt() and do not use a break-point
    /// profile.
    /// </summary>
    private bool IsPrecedingNonBreakPointSection(AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection a)
    {
        double normalizedParameter = a.NormalizedParameter;
        CrossSectionsMode crossSectionsMode = this.crossSectionsMode;
        if (normalizedParameter < crossSectionsMode.bzt().NormalizedParameter)
        {
            return !a.Profile.ProfileType.Equals(ProfileType.BreakPoint);
        }

        return false;
    }
}
