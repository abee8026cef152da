/*
 * Places instances of a selected family type at positions read from database rows, inside one
 * Revit transaction group. Import resolves the selected FamilySymbol, asks the view model to load
 * rows into _dataFromDatabase and checks every row for its size and elevation columns. It then
 * switches the document units for a moment so that FamilyPosition reads values in the chosen
 * units, and rolls that switch back. Next it shifts the positions when the shared coordinate basis
 * is chosen and passes them to PlacementOfInstances. The active view is saved before the group
 * starts and restored in finally, and each validation failure shows a TaskDialog while the
 * view-model window is disabled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ImportList.Database;
using ImportList.Modes;
using ImportList.UI.Views.DataBaseView.ViewEntities;
using ImportList.UI.Views.DataBaseView.ViewModels;
using ImportList.Common;
using ImportList.Common.DimensionUnits;

internal sealed partial class FamilyImporter
{
    /// <summary>
    ///     Последняя информация, полученная из БД
    /// </summary>
    private List<EnvDataFromDatabase> _dataFromDatabase = new();

    private readonly Autodesk.Revit.DB.Document _doc;
    private readonly DocumentUnitConverter _unitConverter;

    /// <summary>
    /// Source of the selected symbol id, units item, ImportAll flag, coordinate basis and loaded
    /// rows; its window is disabled around every dialog shown here.
    /// </summary>
    private readonly GeneralDatabaseViewModel _selectionPlantingEnvironmentViewModel;

    /// <summary>
    /// Для публикации семейства необходимо получить ид. 
    /// </summary>
    private FamilySymbol _actualSelectedFamilySymbol;
    /// <summary>
    /// Read once in the constructor and may be null when the document has no project base point.
    /// </summary>
    private BasePoint _projectBasePoint;

    private double _projectBasePointHeight = 0.0;
    /// <summary>
    /// Suffix added after a space to the type name in GetFamilySymbolTypeName.
    /// </summary>
    private readonly string _startPostfixName = UserParameterConnector.ImportParameterName;
    public FamilyImporter(Autodesk.Revit.DB.Document doc, GeneralDatabaseViewModel generalDatabaseViewModel)
    {
        _doc = doc;
        _selectionPlantingEnvironmentViewModel = generalDatabaseViewModel;
        _unitConverter = new DocumentUnitConverter(doc);
        _projectBasePoint = BasePoint.GetProjectBasePoint(doc);
        // Elevation in internal units, falling back to 0 when no base point was found.
        _projectBasePointHeight = _projectBasePoint?.GetElevation() ?? 0;
    }

    public bool Import()
    {
        // The as-cast yields null for a missing element or one that is not a FamilySymbol, so the
        // validity check below rejects deleted, absent and wrong-type ids alike.
        _actualSelectedFamilySymbol =
            _doc.GetElement(_selectionPlantingEnvironmentViewModel.ImportListViewModel.SelectedFamilySymbol) as
                FamilySymbol;
        if (!(_actualSelectedFamilySymbol?.IsValidObject ?? false))
        {
            return false;
        }

        //Распакуем выделенный ображец в готовый объект для работы или из БД, или Excel ???.
        if (!_selectionPlantingEnvironmentViewModel.GetDataFromDataBase(_selectionPlantingEnvironmentViewModel
                .ImportListViewModel.ImportAll))
        {
            // The view model could not load rows; the ImportAll flag passed above decides whether
            // all rows or only the selected ones are requested.
            return false;
        }
        _dataFromDatabase = _selectionPlantingEnvironmentViewModel.DataFromDatabase;

        // A single row without the required columns aborts the import before the document is
        // touched.
        if (!ValidityCheckInDataFromDatabase())
        {
            return false;
        }

        ViewNavigator viewNavigator = new ViewNavigator();
        // Saved before any transaction so that the finally block can restore the view after
        // commit, rollback or exception.
        viewNavigator.Save(new Autodesk.Revit.UI.UIDocument(_doc));

        try
        {
            //создадим рабочую среду.
            using (TransactionGroup transGroup = new TransactionGroup(_doc))
            {
                // Every change made inside the group is either merged into one undo step by
                // Assimilate or discarded by RollBack.
                transGroup.Start(UserParameterConnector.ResultParameterName);

                using Transaction transaction = new(_doc);
                // SetUnits needs an open transaction, but a new one is started only when the
                // document is not already modifiable.
                if (!_doc.IsModifiable) transaction.Start(@"Временная транзакция для установки единиц измерения");

                // Regenerate makes the new units take effect before the FamilyPosition objects
                // read their values.
                _doc?.SetUnits(_unitConverter?.CreateUnits(_selectionPlantingEnvironmentViewModel.ImportListViewModel.SelectedUnitsItem.Units));
                _doc?.Regenerate();

                //теперь все проверки в реальных еденицах!
                List<FamilyPosition> familyPositions = new List<FamilyPosition>();
                // Positions are computed while the temporary units are active.
                bool isCompliant = ControlForCompliance(out familyPositions);
                // Rolling back restores the original document units; the positions already
                // computed stay as plain values.
                if (transaction.HasStarted())
                    transaction.RollBack();

                if (!isCompliant)
                {
                    transGroup.RollBack();
                    return false;
                }

                // Every row was skipped, so there is nothing to place.
                if (!familyPositions.Any())
                {
                    transGroup.RollBack();
                    return false;
                }

                //Перед формированием получим модифицированный список позиций  
                familyPositions = PositioningRelativeToTheBasePoint(familyPositions);

                if (!PlacementOfInstances(familyPositions))
                {
                    transGroup.RollBack();
                    return false;
                }

                // Merges the transactions run inside the group into a single undo entry.
                transGroup.Assimilate();
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            viewNavigator.Restore();
        }

        return true;
    }

    /// <summary>
    /// Tries the type name plus the suffix, then appends "_" and the counter to the previous
    /// candidate on each try, so "T P" becomes "T P_1" and then "T P_1_2". It returns an empty
    /// string when the counter runs out.
    /// </summary>
    private string GetFamilySymbolTypeName(FamilySymbol familySymbol)
    {
        var csName = familySymbol.Name + " " + _startPostfixName;
        if (NamingUtils.IsValidName(csName))
        {
            return csName;
        }

        var i = 1;
        while (i < 999999999)
        {
            csName = csName + "_" + i.ToString();
            if (NamingUtils.IsValidName(csName))
            {
                return csName;
            }

            i++;
        }

        return string.Empty;
    }

    /// <summary>
    /// Starts its own transaction only when none is open. It commits or rolls back only that
    /// transaction and returns null when Duplicate throws, for example on a name that is already
    /// taken.
    /// </summary>
    private FamilySymbol DuplicateNewFamilySymbol(FamilySymbol familySymbolValue, string nameInstance)
    {
        using var subTransaction = new Transaction(_doc);
        if (!_doc.IsModifiable) subTransaction.Start(@"DuplicateFamilySymbol");
        try
        {
            var newFs = familySymbolValue.Duplicate(nameInstance);

            if (subTransaction.HasStarted())
            {
                subTransaction.Commit();
            }

            return (FamilySymbol)newFs;
        }
        catch
        {
            if (subTransaction.HasStarted())
            {
                subTransaction.RollBack();
            }

            return null;
        }
    }

    #region Валидационные процессы

    /// <summary>
    ///     Проверка последних данных на ошибки
    /// </summary>
    /// <returns></returns>
    private bool ValidityCheckInDataFromDatabase()
    {
        // Locker is true for a failing row, and Any stops at the first such row, so at most one
        // warning dialog appears per call.
        return !_dataFromDatabase.Any(Locker);
    }

    /// <summary>
    ///     Проверка на незаполненность главных полей + полностью незаполненные строки или со значениями уровней
    /// </summary>
    /// <param name="cellFromDatabases"></param>
    /// <returns></returns>
    private bool ValidityCheckInListRow(List<EnvCellFromDatabase> cellFromDatabases)
    {
        var warning = string.Empty;

        // The columns are found by the parameter id as a string. The second id is checked only
        // when the first is present, so a row yields at most one warning.
        if (!cellFromDatabases.Any(cell => cell.Parameter.Id.ToString().Equals("-1006010")))
        {
            warning = "Не выделен или неправильно выделен столбец, содержащий габариты !";
        }
        else if (!cellFromDatabases.Any(cell => cell.Parameter.Id.ToString().Equals("-1160010")))
        {
            warning = "Не выделен или неправильно выделен столбец, содержащий высотные отметки !";
        }

        if (!string.IsNullOrWhiteSpace(warning))
        {
            // Disabled while the modal dialog is shown and enabled again after it closes.
            _selectionPlantingEnvironmentViewModel?.IsEnabledWindow(false);
            var td = new TaskDialog(CommonLocalization.warning)
            {
                MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                MainInstruction = warning + " " + localLanguageTranslation.pleaseRepeat,
                CommonButtons = TaskDialogCommonButtons.Ok,
                DefaultButton = TaskDialogResult.Ok,
                TitleAutoPrefix = false
            };
            td.Show();
            _selectionPlantingEnvironmentViewModel?.IsEnabledWindow(true);
            return false;
        }
        return true;
    }

    /// <summary>
    ///     Проверка, что все строки не пустые, то есть выделенные заведомо парные не являются пустыми 
    ///     и не содержат при этом значения уровней.
    /// </summary>
    /// <param name="familyPositions"></param>
    /// <returns></returns>
    private bool ControlForCompliance(out List<FamilyPosition> familyPositions)
    {
        // Rows whose FamilyPosition has no Position are recorded by index in black and left out of
        // the result.
        familyPositions = new List<FamilyPosition>();
        List<int> black = new();
        //цикл, перебирающий один за другим все позиции.
        for (var item = 0; item < _dataFromDatabase.Count; item++)
        {
            var newItem = new FamilyPosition(_doc, _dataFromDatabase[item]);
            if (newItem.Position == null)
            {
                black.Add(item);
                continue;
            }
            familyPositions.Add(newItem);
        }

        black = black.Distinct()
            .ToList();
        if (black.Any())
        {
            // A skipped row at index 0 on its own is passed over silently. For example, black [0]
            // shows no dialog, while [0, 3] or [2] does.
            if (!black.Count.Equals(1) || !black.First().Equals(0))
            {
                _selectionPlantingEnvironmentViewModel?.IsEnabledWindow(false);
                var td = new TaskDialog(CommonLocalization.warning)
                {
                    MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                    MainInstruction = localLanguageTranslation.checkMultivaluedCellsInEnvironment,
                    CommonButtons = TaskDialogCommonButtons.Ok,
                    DefaultButton = TaskDialogResult.Ok,
                    TitleAutoPrefix = false
                };
                td.Show();
                _selectionPlantingEnvironmentViewModel?.IsEnabledWindow(true);
            }
        }

        familyPositions = familyPositions.Where(item => item.Position != null).ToList();
        // Returns true in every case, so Import stops only when no positions remain.
        return true;
    }
    #endregion

    #region Алгоритмы вычисления положения относительно базовой точки
    /// <summary>
    /// Runs only for the Shared basis. Each point first has the shared position subtracted and the
    /// project position added: with shared (100,50,0), position (10,5,0) and point (110,60,0), the
    /// result is (20,15,0). The points are then rotated about the vertical axis through the base
    /// point position. For any other basis the same list is returned unchanged.
    /// </summary>
    private List<FamilyPosition> PositioningRelativeToTheBasePoint(List<FamilyPosition> familyPositions)
    {
        //Задействован ли в работе текущий флаг
        if (_selectionPlantingEnvironmentViewModel.ImportListViewModel.CoordinateSystemBasis.Equals(CoordinateSystemBasis.Shared))
        {
            foreach (var item in familyPositions)
            {
                //Теперь перерасчитываем используя маркер базовой точки и маркер общих настроек
                item.Position = item.Position.Subtract(_projectBasePoint.SharedPosition).Add(_projectBasePoint.Position);
            }

            Transform rotateTransform =
                Transform.CreateRotationAtPoint(XYZ.BasisZ, _projectBasePointHeight, _projectBasePoint.Position);

            foreach (var item in familyPositions)
            {
                // сдвигаем
                item.Position = rotateTransform.OfPoint(item.Position);
            }
        }

        return familyPositions;
    }

    #endregion

    #region Метод замены свойства методом Set

    /// <summary>
    /// Null or read-only parameters are left alone. A string is first passed to SetValueString,
    /// which reads it as display-unit text, and is stored raw through Set when that returns false.
    /// ElementId and double values are set directly, with doubles taken as internal units. Other
    /// types are ignored, and exceptions from the API leave the parameter unchanged.
    /// </summary>
    private void SetParameterMethod(Parameter parameter, object propertyObjectValue)
    {
        if (parameter == null || parameter.IsReadOnly)
        {
            return;
        }

        try
        {
            if (propertyObjectValue is string propetyString)
            {
                if (!parameter.SetValueString(propetyString))
                {
                    parameter.Set(propetyString);
                }
            }
            else if (propertyObjectValue is ElementId idProperty)
            {
                parameter.Set(idProperty);
            }
            else if (propertyObjectValue is double doubleProperty)
            {
                parameter.Set(doubleProperty);
            }
        }
        catch
        {
            //ignore
        }
    }

    #endregion



    /// <summary>
    /// Условие заполненности БД
    /// </summary>
    /// <returns></returns>
    private bool Locker(EnvDataFromDatabase envDataFromDatabase)
    {
        // Inverts the row check so that Any in ValidityCheckInDataFromDatabase finds failing rows.
        return !ValidityCheckInListRow(envDataFromDatabase.DatabaseRow);
    }
}
