/*
 * Contract that creates a filled region in a UI document from curve loops; the facade calls it
 * once per floor outline.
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
