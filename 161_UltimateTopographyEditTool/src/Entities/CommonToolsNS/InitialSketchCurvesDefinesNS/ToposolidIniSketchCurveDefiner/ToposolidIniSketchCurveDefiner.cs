using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS.ToposolidIniSketchCurveDefiner
{
    internal class ToposolidIniSketchCurveDefiner : IToposolidIniSketchCurveDefiner
    {
        public (IList<Curve>, IList<IList<Curve>>) Get(Document doc, ElementId elemId)
        {
            // Get toposolid related sketch curve
            if (doc.GetElement(elemId) is not Toposolid toposolid)
                return (new List<Curve>(), new List<IList<Curve>>());
            var responseCurveElems = GeomUtils.GetSketchCurveElements(doc.GetElement(toposolid.SketchId) as Sketch);
            var curves = responseCurveElems.Select(s => s.GeometryCurve).ToList();
            var level = doc.GetElement(toposolid.LevelId) as Level;
            // Fall back to a default value; the user doesn't have the option to remove the level,
            // consequently it won't be null when the user edits the sketch.
            var toposolidEditorSketchElevation = level is null ? default : level.ProjectElevation;

            // The Z of the first tessellated point of the first curve is taken as the sketch's
            // base height, so all curves are assumed to share one plane.
            var firstCurve = curves.FirstOrDefault();
            var sketchBaseElevation = firstCurve?.Tessellate().FirstOrDefault()?.Z;
            // Example: level at 10 and sketch base at 2 shift every curve up by 8. With no curves
            // the offset is the level elevation alone.
            var transform = Transform.CreateTranslation(XYZ.BasisZ * (toposolidEditorSketchElevation - sketchBaseElevation.GetValueOrDefault()));
            // Only the outline is filled; the second list is always empty here.
            return (curves.Select(s => s.CreateTransformed(transform)).ToList(), new List<IList<Curve>>());
        }
    }
}
