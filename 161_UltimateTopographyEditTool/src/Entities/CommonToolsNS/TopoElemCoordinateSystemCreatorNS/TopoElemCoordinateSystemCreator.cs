/*
 * Builds a coordinate system for a topography element by choosing between two definers. When the
 * version is 2024 or higher, a Toposolid gets a sketch-based system. That system is made from its
 * sketch curves and an elevation derived from its level and height offset. A TopographySurface
 * gets a system from the topography definer. Null input, or any other combination of element and
 * version, yields null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.TopographyBySketchCutterNS.TopographyCoordinateSystemDefinerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS.SketchCoordinationSystemDefinerNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElemCoordinateSystemCreatorNS
{
    internal class TopoElemCoordinateSystemCreator : ITopoElemCoordinateSystemCreator
    {
        private readonly ISketchCoordinationSystemDefiner _sketchCoordinationSystemDefiner;
        private readonly ITopographyCoordinateSystemDefiner _topographyCoordinateSystemDefiner;

        public TopoElemCoordinateSystemCreator(
            ISketchCoordinationSystemDefiner sketchCoordinationSystemDefiner,
            ITopographyCoordinateSystemDefiner topographyCoordinateSystemDefiner)
        {
            _sketchCoordinationSystemDefiner = sketchCoordinationSystemDefiner;
            _topographyCoordinateSystemDefiner = topographyCoordinateSystemDefiner;
        }

        public ITopoElemCoordinateSystem Create(Element element, int? version)
        {
            if (element is null)
            {
                return null;
            }

            // A null version counts as below 2024. A Toposolid then falls through to the
            // TopographySurface test, fails it because it is not a TopographySurface, and the
            // method returns null.
            if (IsVersion2024OrHigher(version)
                && IsToposolid(element))
            {
                return CreateFromTopoSolid(element);
            }
            else if (element is TopographySurface topo)
            {
                return CreateFromTopographySurface(topo);
            }

            return null;
        }

        private bool IsToposolid(Element element)
        {
            return element is Toposolid;
        }

        private bool IsVersion2024OrHigher(int? version)
        {
            if (version != null
                && version >= 2024)
            {
                return true;
            }

            return false;
        }

        private ITopoElemCoordinateSystem CreateFromTopographySurface(TopographySurface topographySurface)
        {
            return _topographyCoordinateSystemDefiner.Get(topographySurface);
        }

        private ITopoElemCoordinateSystem CreateFromTopoSolid(Element element)
        {
            Toposolid elem = element as Toposolid;
            var elevation = GetToposolidElevation(elem);
            // The curve elements of the toposolid's own sketch form the contour. Together with the
            // computed elevation, they are handed to the sketch definer, which builds the system.
            IList<CurveElement> skCoordinationSystemContour = GeomUtils.GetSketchCurveElements(elem.Document.GetElement(elem.SketchId) as Sketch);

            return _sketchCoordinationSystemDefiner.Create(skCoordinationSystemContour, elevation);
        }

        private double GetToposolidElevation(Toposolid toposolid)
        {
            var topSolidLevel = toposolid.Document.GetElement(toposolid.LevelId) as Level;
            // A missing level or a missing height offset parameter each contribute 0. For example,
            // a level at project elevation 10 with an offset of 2.5 gives 12.5, in the document's
            // internal length units.
            var levelElevation = topSolidLevel is null ? 0 : topSolidLevel.ProjectElevation;

            var heightOffsetParam = toposolid.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
            var heightOffset = heightOffsetParam is null ? 0 : heightOffsetParam.AsDouble();

            return levelElevation + heightOffset;
        }
    }
}
