using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;

/// <summary>
/// Description for IFamilyInserter.
/// </summary>
public interface IFamilyInserter
{
    /// <summary>
    /// Inserts curve and retrieves its points.
    /// </summary>
    /// <param name="uiapp">ui application.</param>
    /// <returns>The collection of points.</returns>
    IList<XYZ> InsertPoints(UIApplication uiapp);
}
