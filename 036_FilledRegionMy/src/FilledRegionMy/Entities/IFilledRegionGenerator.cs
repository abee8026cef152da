/*
 * Contract for drawing filled regions in a document from the given closed curve loops.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FilledRegionMy.Entities
{
    public interface IFilledRegionGenerator
    {
        void CreateFilledRegion(UIDocument uidoc, IList<CurveLoop> boundaries);
    }
}
