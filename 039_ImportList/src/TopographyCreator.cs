using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using ImportList.Common;
using ImportList.UI.Views.DataBaseView.ViewEntities;
using ImportList.UI.Views.DataBaseView.ViewModels;

namespace ImportList; // beside the import list's own localizer, which it reads (other parts hold global classes named Localizer)

/// <summary>
/// Class for creating topography from a data base.
/// </summary>
internal sealed class TopographyCreator
{
    #region VARIABLES & PROPERTIES

    /// <summary>
    /// Current Revit document.
    /// </summary>
    private Document _document;

    /// <summary>
    /// Converter unit class from <see cref="Autodesk.Revit.DB.Units"/>.
    /// </summary>
    private DocumentUnitConverter _converterUnits;

    /// <summary>
    /// Data from a ImportList.
    /// </summary>
    private List<EnvDataFromDatabase> _dataFromDatabase = new List<EnvDataFromDatabase>();

    /// <summary>
    /// Main view model.
    /// </summary>
    private GeneralDatabaseViewModel _importTopographyViewModel;

    /// <summary>
    /// Shared unit position.
    /// </summary>
    private BasePoint _projectBasePoint;

    /// <summary>
    /// Rotation angle in radians about Z, used by SortingPointCoordinatesData. It stays 0 when
    /// there is no project base point.
    /// </summary>
    private double _angleDelta=0;
    private bool _isStartedFromTopographyTools = false;

    /// <summary>
    /// Coordinates of imported points.
    /// </summary>
    public List<XYZ> points = new List<XYZ>();
    #endregion


    #region CONSTRUCTORS
    /// <summary>
    /// Constructor of base class.
    /// </summary>
    /// <param name="document">Current Revit document.</param>
    /// <param name="importTopographyViewModel">Main view model.</param>
    /// <param name="isStartedFromTopographyTools">Is Import Lis widow Show from Modeling Tools report.</param>
    public TopographyCreator
        (Document document,
        GeneralDatabaseViewModel importTopographyViewModel,
        bool isStartedFromTopographyTools)
    {
        _document = document;
        _importTopographyViewModel = importTopographyViewModel;
        _isStartedFromTopographyTools = isStartedFromTopographyTools;

        _converterUnits = new DocumentUnitConverter(document);

        _projectBasePoint = BasePoint.GetProjectBasePoint(document);
        // Without a project base point no rotation is applied.
        _angleDelta = (_projectBasePoint is null) ? 0d :
            (_projectBasePoint.get_Parameter(BuiltInParameter.BASEPOINT_ANGLETON_PARAM)?.AsDouble() ?? 0d);
    }
    #endregion


    #region METHODS
    /// <summary>
    /// Create topography.
    /// </summary>
    /// <returns>
    /// Create topography or not.
    /// </returns>
    public bool TryCreateTopography()
    {
        // Data has been imported from a data base.
        bool isImportFromDataBase =
            _importTopographyViewModel
            .GetDataFromDataBase(_importTopographyViewModel.ImportListViewModel.ImportAll);
        // Data has been imported correctly.
        if (isImportFromDataBase == false)
        {
            // The view model reported that reading from the data table failed.
            return false;
        }

        _dataFromDatabase = _importTopographyViewModel.DataFromDatabase;
        if (CheckDataFromDatabase() == false)
        {
            return false;
        }

        // Apply the selected units temporarily for parsing values.
        Transaction transaction = new Transaction(_document);
        Units originalUnits = _document?.GetUnits();
        if (!_document.IsModifiable)
        {
            // A transaction is started only when none is open. If the caller already holds one,
            // the unit change below runs inside it.
            transaction.Start("CreateTopology");
        }
        Units units = _converterUnits?.CreateUnits(_importTopographyViewModel.ImportListViewModel.SelectedUnitsItem.Units);
        // Document units are switched to the selected units so TryParseBig reads cell text in
        // those units.
        _document?.SetUnits(units);
        _document?.Regenerate();

        var parsedPoints = new List<XYZ>();
        isImportFromDataBase = TryParsePointCoordinates(out parsedPoints);
        if (transaction.HasStarted())
        {
            // Rolling back restores the original document units. Only the parsed values outlive
            // this block.
            transaction.RollBack();
        }
        else if (originalUnits != null)
        {
            _document.SetUnits(originalUnits);
        }
        if (isImportFromDataBase == false)
        {
            return false;
        }

        // Data from a data base quantity is less than a three row.
        if ((parsedPoints.Count < 3)
                 && (_isStartedFromTopographyTools == false))
        {
            // The import window is disabled while the modal TaskDialog is open, then enabled
            // again.
            _importTopographyViewModel?.IsEnabledWindow(false);
            var td = new TaskDialog(Localizer.Translate("Error"))
            {
                MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                MainInstruction = Localizer.Translate
                ("Data from a data base quantity is less than a three row!"),
                CommonButtons = TaskDialogCommonButtons.Ok,
                TitleAutoPrefix = false,
            };

            _ = td.Show();
            _importTopographyViewModel?.IsEnabledWindow(true);
            return false;
        }

        // Points are converted to project coordinates and elevation before they are stored or
        // used.
        points = SortingPointCoordinatesData(parsedPoints);
        if (_isStartedFromTopographyTools == false)
        {
            // Create the topography Element.
            CreateTopography(points);
        }
        return true;
    }

    /// <summary>
    /// Check quantity and columns of data from a data base.
    /// </summary>
    /// <returns>Data from a data base is suitable or not.</returns>
    private bool CheckDataFromDatabase()
    {
        // Data from a data base quantity is less than a three row.
        if ((_dataFromDatabase.Count < 3)
                 && (_isStartedFromTopographyTools == false))
        {
            // This row-count check is skipped when started from Topography tools.
            _importTopographyViewModel?.IsEnabledWindow(false);
            var td = new TaskDialog(Localizer.Translate("Error"))
            {
                MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                MainInstruction = Localizer.Translate
                ("Data from a data base quantity is less than a three row!"),
                CommonButtons = TaskDialogCommonButtons.Ok,
                TitleAutoPrefix = false,
            };

            _ = td.Show();
            _importTopographyViewModel?.IsEnabledWindow(true);
            return false;
        }
        // The helper returns true for a row missing a coordinate column. Any stops at the first
        // such row, so only one error dialog is shown.
        var getIsValidCurrentUnits = _dataFromDatabase.Any(TryParseCurrentData);
        if (getIsValidCurrentUnits)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Check that a row contains all coordinate columns.
    /// </summary>
    /// <param name="databaseRow">Cells of a row.</param>
    /// <returns>Row contains all coordinate columns or not.</returns>
    private bool TryParseCurrentData(List<EnvCellFromDatabase> databaseRow)
    {
        // An empty string means all three columns are present. Only the first missing column, in
        // X, Y, Z order, is reported.
        string missingColumn = string.Empty;
        if (!databaseRow.Any((cell) => cell.Parameter.Id.Equals(PlantingParameterHelper.CoordinateXId)))
        {
            missingColumn = "X";
        }
        else if (!databaseRow.Any((cell) => cell.Parameter.Id.Equals(PlantingParameterHelper.CoordinateYId)))
        {
            missingColumn = "Y";
        }
        else if (!databaseRow.Any((cell) => cell.Parameter.Id.Equals(PlantingParameterHelper.CoordinateZId)))
        {
            missingColumn = "Z";
        }

        if (!string.IsNullOrWhiteSpace(missingColumn))
        {
            _importTopographyViewModel?.IsEnabledWindow(false);
            var td = new TaskDialog(Localizer.Translate("Error"))
            {
                MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                MainInstruction = missingColumn + ": " + Localizer.Translate("Column is missing in the data base!"),
                CommonButtons = TaskDialogCommonButtons.Ok,
                DefaultButton = TaskDialogResult.Ok,
                TitleAutoPrefix = false,
            };

            _ = td.Show();
            _importTopographyViewModel?.IsEnabledWindow(true);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Check and convert all values from import list to feet units.
    /// </summary>
    /// <param name="parsedPoints">Parsed point coordinates.</param>
    /// <returns>Always true.</returns>
    private bool TryParsePointCoordinates(out List<XYZ> parsedPoints)
    {
        // Rows that fail to parse are reported but not excluded. Only rows with all three of X, Y
        // and Z become points.
        parsedPoints = new List<XYZ>();
        // Rows with wrong data.
        var wrongRows = new List<int>();
        for (int i = 0; i < _dataFromDatabase.Count; i++)
        {
            double? x = null;
            double? y = null;
            double? z = null;

            // Cells with data.
            var evnCells = _dataFromDatabase[i].DatabaseRow.Where
                ((eNCell) => ((eNCell.Value != string.Empty) && (eNCell.Parameter?.ReadOnlyParameter == false)));
            // Checking value on the contents for suitability of type.
            foreach (var eNCell in evnCells)
            {
                try
                {
                    double doubleValue = 0d;
                    // Parsing follows the document units set earlier in TryCreateTopography.
                    bool? isValideValue = ImportListController.OldConnector?.TryParseBig(_document, eNCell.Value, ref doubleValue);
                    if (isValideValue == true)
                    {
                        if (eNCell.Parameter.Id.Equals(PlantingParameterHelper.CoordinateXId))
                        { x = doubleValue; }
                        else if (eNCell.Parameter.Id.Equals(PlantingParameterHelper.CoordinateYId))
                        { y = doubleValue; }
                        else if (eNCell.Parameter.Id.Equals(PlantingParameterHelper.CoordinateZId))
                        { z = doubleValue; }
                    }
                    else
                    {
                        // A row index can be added once per failing cell, so duplicates are
                        // removed below.
                        wrongRows.Add(i);
                    }
                }
                catch
                {
                    wrongRows.Add(i);
                }

                // Checked after every cell. A row yields a point once all three of its coordinates
                // are set.
                if (x.HasValue && y.HasValue && z.HasValue)
                {
                    parsedPoints.Add(new XYZ(x.Value, y.Value, z.Value));
                }
            }
        }

        wrongRows = wrongRows.Distinct().ToList();
        // No dialog is shown when the only failing row is row 0.
        if ((wrongRows.Any()) && (!(wrongRows.Count.Equals(1) && wrongRows.First().Equals(0))))
        {
            _importTopographyViewModel?.IsEnabledWindow(false);
            // Create TaskDialog for information about error of data from a data base.
            var td = new TaskDialog(Localizer.Translate("Error"))
            {
                MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                MainInstruction = Localizer.Translate
                    ("Error of data from a data base!"),
                CommonButtons = TaskDialogCommonButtons.Ok,
                DefaultButton = TaskDialogResult.Ok,
                TitleAutoPrefix = false,
            };

            _ = td.Show();

            _importTopographyViewModel?.IsEnabledWindow(true);
        }
        // Points with the same planar position, compared to 6 digits, are reduced to one, because
        // a surface needs a single Z per XY.
        parsedPoints = ViewSupport.DistinctByPlanarPosition(parsedPoints, 6);
        return true;
    }

    /// <summary>
    /// Convert points coordinate to Revit project coordinates.
    /// </summary>
    /// <param name="dataFromDatabase">Data from a data base.</param>
    /// <returns>Converted points coordinate.</returns>
    private List<XYZ> SortingPointCoordinatesData(List<XYZ> dataFromDatabase)
    {
        // If choose shared coordinates.
        if (_importTopographyViewModel.ImportListViewModel.CoordinateSystemBasis.Equals
            (CoordinateSystemBasis.Shared))
        {
            // Remove shared position of project Base point.
            var revitPointCoordinatesData = dataFromDatabase.
                Select(item => item - _projectBasePoint.SharedPosition).ToList();
            // Data to Revit format.
            dataFromDatabase =
                revitPointCoordinatesData.Select(item => item + _projectBasePoint.Position).ToList();

            // Rotate points in accordance with the angle and position of the project base point.
            Transform basePointRotationTransform = Transform.CreateRotationAtPoint
                (XYZ.BasisZ, _angleDelta, _projectBasePoint.Position);
            // Example with shared position (1000,2000,50), position (0,0,0), no rotation: point
            // (1010,2005,52) becomes (10,5,2).
            dataFromDatabase =
                 dataFromDatabase.Select(item => basePointRotationTransform.OfPoint(item)).ToList();
        }
        // Converting elevation values of object by the selected elevation base.
        dataFromDatabase =
            dataFromDatabase.Select(ConverToLoacalAbsoluteElevationData).ToList();
        // The selected elevation base height is always added, in both coordinate modes.
        return dataFromDatabase;
    }

    /// <summary>
    /// Create Topography Element.
    /// </summary>
    /// <param name="pointCoordinatesData">Data from a data base.</param>
    /// <returns>Topography Element.</returns>
    private Element CreateTopography(List<XYZ> pointCoordinatesData)
    {
        Element createdObj = null;

        Transaction transaction = new Transaction(_document);
        if (!_document.IsModifiable)
        {
            // The creation is committed only when this method opened the transaction. Otherwise
            // the caller's transaction owns it.
            transaction.Start(Localizer.Translate("Create topography"));
        }
        /// For Revit 2020-2023
        if (Int32.Parse(_document.Application.VersionNumber) < 2024)
        {
            // Revit versions before 2024 take this path.
            createdObj = CreateTopographyObsolete(pointCoordinatesData);
        }
        /// For Revit 2024-2026
        else
        {
            createdObj = CreateTopographyNew(pointCoordinatesData);
        }
        if (transaction.HasStarted())
        {
            _ = transaction.Commit();
        }
        return createdObj;
    }

    private Element CreateTopographyObsolete(List<XYZ> pointCoordinatesData)
    {
        return null;
    }

    /// <summary>
    /// Create Topography By New Revit API for Revit 2024 year.
    /// </summary>
    /// <param name="pointCoordinatesData">Data from a data base.</param>
    /// <returns>New Topography Element.</returns>
    private Element CreateTopographyNew(List<XYZ> pointCoordinatesData)
    {
        var toposolidIsValid = _importTopographyViewModel?.ImportListViewModel?.SelectedToposolidType?.IsValidObject;
        Element createdToposolidValue = null;
        // Elevation base.
        if (toposolidIsValid == true)
        {
            // With no level on the elevation base, the lowest level is used, with ties broken by
            // name.
            Level levelBase = _importTopographyViewModel.ImportListViewModel.SelectedElevationBase.Level ??
                new FilteredElementCollector(_document).OfClass(typeof(Level)).Cast<Level>().
                OrderBy((p) => p.Elevation).ThenBy((p) => p.Name).FirstOrDefault();

            ToposolidType toposolidTypePromt =
                _importTopographyViewModel.ImportListViewModel.SelectedToposolidType as ToposolidType;

            TopographySurface topographySurfieldPromt = null;
            try
            {
                topographySurfieldPromt =
                         TopographySurface.Create(_document, pointCoordinatesData);
                // Regeneration is needed so the new surface can serve as the source for the
                // toposolid.
                _document.Regenerate();

                createdToposolidValue = Toposolid.CreateFromTopographySurface(_document,
                    topographySurfieldPromt.Id,
                    toposolidTypePromt.Id,
                    levelBase.Id);
            }
            catch (Exception ex)
            {
                _importTopographyViewModel?.IsEnabledWindow(false);
                var td = new TaskDialog(Localizer.Translate("Error"))
                {
                    MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                    MainInstruction = ex.Message,
                    CommonButtons = TaskDialogCommonButtons.Ok,
                    DefaultButton = TaskDialogResult.Ok,
                    TitleAutoPrefix = false,
                };

                _ = td.Show();
                _importTopographyViewModel?.IsEnabledWindow(true);
            }
            finally
            {
                // Remove the temporary topography surface.
                if ((_document?.IsValidObject == true) && (topographySurfieldPromt?.IsValidObject == true))
                {
                    // The surface is only an intermediate for the toposolid. It is deleted on both
                    // success and failure.
                    _document.Delete(topographySurfieldPromt.Id);
                }
            }
        }

        return createdToposolidValue;
    }

    /// <summary>
    /// Check that a row from a data base misses coordinate columns.
    /// </summary>
    /// <param name="dataFromDatabase">Data from a data base.</param>
    /// <returns>
    /// If true - <paramref name="dataFromDatabase"/> misses coordinate columns.
    /// </returns>
    private bool TryParseCurrentData(EnvDataFromDatabase dataFromDatabase)
    {
        // Inverted: true means the row is unusable, which is how CheckDataFromDatabase's Any
        // works.
        return !TryParseCurrentData(dataFromDatabase.DatabaseRow);
    }

    /// <summary>
    /// Converter elevation values of object by the selected elevation base.
    /// </summary>
    /// <param name="pointCoordinateItem">Point with coordinates.</param>
    /// <returns>Converted current coordinates in accordance with the selected item of the elevation.</returns>
    private XYZ ConverToLoacalAbsoluteElevationData(XYZ pointCoordinateItem)
    {
        // Example: Z 2.0 with elevation base 10.0 gives 12.0. X and Y are unchanged.
        return new XYZ
        (pointCoordinateItem.X, pointCoordinateItem.Y,
            (pointCoordinateItem.Z + _importTopographyViewModel.ImportListViewModel.SelectedElevationBase.Elevation));
    }
    #endregion
}
