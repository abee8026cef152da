using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

// The other half of ToposolidHelper: the toposolids that the terrain is built of (Revit 2024 and later).
internal static partial class ToposolidHelper
{
    /// <summary>
    /// One toposolid of the type on the level for each set of points, each in its own transaction, so a
    /// set that fails is rolled back alone and the others are kept.
    /// </summary>
    public static List<Element> CreateToposolids(Document document, List<List<XYZ>> pointSets, Level level, ElementType toposolidType)
    {
        var toposolids = new List<Element>();

        foreach (var points in pointSets)
        {
            using (var transaction = new Transaction(document))
            {
                transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(new FailurePreprocessor());
                transaction.Start(ResourceStrings.GetString(1498863511));

                try
                {
                    toposolids.Add(Toposolid.Create(document, points, toposolidType.Id, level.Id));
                    transaction.Commit();
                }
                catch (System.Exception)
                {
                    transaction.RollBack();
                }
            }
        }

        return toposolids;
    }
}
