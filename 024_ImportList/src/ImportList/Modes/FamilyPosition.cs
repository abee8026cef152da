/*
 * Builds the placement data for one database row. The constructor derives a point from the row's
 * coordinate cells and sorts the row's parameter cells into instance and type groups, keeping the
 * row itself in DataRow. Coordinate values are parsed through the shared connector from
 * ImportListController, so the point is only found when that connector is set.
 */
using Autodesk.Revit.DB;
using ImportList.UI.Views.DataBaseView.ViewEntities;
using System.Collections.Generic;
using System.Linq;

namespace ImportList.Modes;

public class FamilyPosition
{
    private Document doc;
    

    public EnvDataFromDatabase DataRow;
    public string FamilyTypeName = string.Empty;
    public XYZ Position = XYZ.Zero;

    public List<EnvCellFromDatabase> InstanceParameters = [];
    public List<EnvCellFromDatabase> TypeParameters = [];

    public FamilyPosition(Document doc, EnvDataFromDatabase dataRow)
    {
        this.doc = doc;
        DataRow = dataRow;
        // May leave Position null, replacing the XYZ.Zero initializer, when the row lacks a
        // parsable X or Y.
        Position = GetXYZFromDatabaseRow(dataRow);

        var lst = dataRow.DatabaseRow.Where(i => i.Parameter != null).ToList();
        // Cells for the type-name parameter, which are kept out of both lists built below.
        var firstfield = lst.Where(i => (i.Parameter.Id.Equals(SpecialElementIds.ParameterTypeName)));

        // Only cells whose parameter id is one of the seven fixed ids go to the instance group.
        InstanceParameters = lst.Where(i =>
            !firstfield.Any(e => ReferenceEquals(e, i)) &&
            (i.Parameter.Id.Equals(SpecialElementIds.ParameterTimeCreated) ||
            i.Parameter.Id.Equals(SpecialElementIds.ParameterCreatedBy) ||
            i.Parameter.Id.Equals(SpecialElementIds.ParameterComments) ||
            i.Parameter.Id.Equals(SpecialElementIds.ParameterMark) ||
            i.Parameter.Id.Equals(SpecialElementIds.ParameterWidth) ||
            i.Parameter.Id.Equals(SpecialElementIds.ParameterHeight) ||
            i.Parameter.Id.Equals(SpecialElementIds.ParameterLength))).ToList();

        // Every other cell with a parameter lands here, including cells whose ids are not in the
        // fixed set, such as coordinate cells.
        TypeParameters = lst.Where(i => !firstfield.Contains(i) && !InstanceParameters.Contains(i)).ToList();

        var typeName = InstanceParameters.FirstOrDefault(i => i.Parameter.Id.Equals(SpecialElementIds.ParameterTypeName));
        if (typeName != null)
        {
            InstanceParameters.Remove(typeName);
            TypeParameters.Add(typeName);
        }
    }

    private XYZ GetXYZFromDatabaseRow(EnvDataFromDatabase dataRow)
    {
        double valDouble;
        // Type-name cells are skipped, and each remaining cell is tried as a coordinate.
        var coordinateParameters = dataRow.DatabaseRow.Where(i => i.Parameter is not null).Where(i => i.Parameter.Id != SpecialElementIds.ParameterTypeName);

        double? X = null, Y = null, Z = null;
        foreach (var item in coordinateParameters)
        {
            try
            {
                valDouble = 0;
                // When the connector is null, the null-conditional gives null, which is not true,
                // so the cell is skipped. A later cell with the same id overwrites an earlier
                // value, and exceptions from a cell are swallowed.
                if (ImportListController.SharedConnector?.TryParseBig(doc, item.Value, out valDouble) == true)
                {
                    if (item.Parameter.Id.Equals(SpecialElementIds.FirstSpecialId))
                    {
                        X = valDouble;
                    }
                    else if (item.Parameter.Id.Equals(SpecialElementIds.SecondSpecialId))
                    {
                        Y = valDouble;
                    }
                    else if (item.Parameter.Id.Equals(SpecialElementIds.ThirdSpecialId))
                    {
                        Z = valDouble;
                    }
                }
            }
            catch { }
        }

        XYZ xyz = null;
        // X and Y are required while Z defaults to 0. For example, parsed X and Y with no Z cell
        // give (X, Y, 0).
        if (X != null && Y != null)
        {
            xyz = new XYZ(X.Value, Y.Value, Z.GetValueOrDefault());
        }

        return xyz;
    }
}
