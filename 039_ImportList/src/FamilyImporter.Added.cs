using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using ImportList.Database;
using ImportList.Modes;
using ImportList.UI.Views.DataBaseView.ViewEntities;

// The other half of the family import: placing one instance per row.
internal sealed partial class FamilyImporter
{
    /// <summary>
    /// Places one instance of the row's type at each position, on the chosen elevation base's
    /// level (else the lowest level), and writes the row's cells into the type's and the
    /// instance's parameters. A row's type is the family's type named in its type-name cell
    /// (a duplicate of the chosen type when the family has none of that name); without such a cell
    /// it is the chosen type, or, when the type is to be duplicated, one duplicate of it made for
    /// the whole import. False when there is no level to place on.
    /// </summary>
    private bool PlacementOfInstances(List<FamilyPosition> familyPositions)
    {
        var importList = _selectionPlantingEnvironmentViewModel.ImportListViewModel;
        Level level = importList.SelectedElevationBase?.Level ?? new FilteredElementCollector(_doc).OfClass(typeof(Level)).Cast<Level>()
            .OrderBy(l => l.Elevation).ThenBy(l => l.Name).FirstOrDefault();
        if (level == null)
        {
            return false;
        }

        using var transaction = new Transaction(_doc);
        if (!_doc.IsModifiable) transaction.Start(UserParameterConnector.ResultParameterName);

        FamilySymbol importType = null;
        foreach (var position in familyPositions)
        {
            var typeName = position.TypeParameters.FirstOrDefault(cell => cell.Parameter.IsTypeName && !string.IsNullOrWhiteSpace(cell.Value));
            FamilySymbol symbol = _actualSelectedFamilySymbol;
            if (typeName != null)
            {
                symbol = _actualSelectedFamilySymbol.Family.GetFamilySymbolIds().Select(id => _doc.GetElement(id)).OfType<FamilySymbol>()
                    .FirstOrDefault(s => s.Name == typeName.Value) ?? DuplicateNewFamilySymbol(_actualSelectedFamilySymbol, typeName.Value);
            }
            else if (importList.DuplicateFamilyType)
            {
                symbol = importType ??= DuplicateNewFamilySymbol(_actualSelectedFamilySymbol, GetFamilySymbolTypeName(_actualSelectedFamilySymbol));
            }

            if (symbol == null)
            {
                continue;
            }

            foreach (var cell in position.TypeParameters.Where(cell => cell != typeName))
            {
                SetParameterMethod(FindParameter(symbol, cell.Parameter), cell.Value);
            }

            if (!symbol.IsActive) symbol.Activate();
            var instance = _doc.Create.NewFamilyInstance(position.Position, symbol, level, StructuralType.NonStructural);
            foreach (var cell in position.InstanceParameters)
            {
                SetParameterMethod(FindParameter(instance, cell.Parameter), cell.Value);
            }
        }

        if (transaction.HasStarted()) transaction.Commit();
        return true;
    }

    private static Parameter FindParameter(Element element, EnvPlantingParameter parameter)
    {
        return element.Parameters.Cast<Parameter>().FirstOrDefault(p => p.Id.Equals(parameter.Id));
    }
}
