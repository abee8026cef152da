/*
 * Turns a hole profile into a solid with a material assigned and places it in the document as a
 * DirectShape in the Floors category, returning the new element's id. The solid extrudes the outer
 * profile together with its opening loops, each tessellated and translated down. The extrusion
 * overshoots the bounding box height by a fifth at each end.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Holes.Profiles;
using RevitFloorHoleCaps.Entities.TessellatorToLinesNS;
using RevitFloorHoleCaps.Utils.Extensions;

namespace RevitFloorHoleCaps.Entities.Holes.Visualization
{
    public class RevitHoleProfileVisualizationElementFactory : IHoleProfileVisualizationElementFactory
    {
        private readonly ITessellatorToLines tessellatorToLines;
        private readonly ElementId holeCapCategoryId;

        public RevitHoleProfileVisualizationElementFactory(ITessellatorToLines tessellatorToLines)
        {
            this.tessellatorToLines = tessellatorToLines;
            holeCapCategoryId = new ElementId(BuiltInCategory.OST_Floors);
        }

        public ElementId CreateVisualization(IHoleProfile holeProfile, HoleProfileVisualizationCreationOptions options)
        {
            var visualizationSolid = CreateHoleProfileVisualizationSolid(holeProfile, options.MaterialId,
                options.BoundingBox);
            // Creating the DirectShape changes the document, so Revit requires an open transaction
            // around this call.
            var directShape = DirectShape.CreateElement(options.SourceDocument, holeCapCategoryId);

            directShape.SetShape(new GeometryObject[] { visualizationSolid });

            return directShape.Id;
        }

        private Solid CreateHoleProfileVisualizationSolid(IHoleProfile profile, ElementId materialId,
            BoundingBoxXYZ bounding)
        {
            // Example: bounding Z from 0 to 10 gives height 10. The bottom is then lowered by 2
            // and the height later grows to 14, so the extrusion runs 2 past each end of the
            // original span.
            var height = (bounding.Max - bounding.Min).Z;
            var bottom = bounding.Min.Z - profile.Elevation + bounding.Transform.Origin.Z;
            bottom -= 0.2 * height;

            var translation = Transform.CreateTranslation(bottom * XYZ.BasisZ);

            // The outer profile loop comes first, followed by one loop per opening, all moved by
            // the same translation.
            var curveLoops = new List<CurveLoop>
            {
                ConvertToCurveLoop(profile.Profile, translation)
            };
            curveLoops.AddRange(
                profile.Openings.Select(x => ConvertToCurveLoop(x, translation)));

            var tessellatedCurveLoops = curveLoops.Select(tessellatorToLines.Tessellate).ToList();

            height += 0.4 * height;

            var solidOptions = new SolidOptions(materialId, ElementId.InvalidElementId);
            return GeometryCreationUtilities.CreateExtrusionGeometry(tessellatedCurveLoops, XYZ.BasisZ, height,
                solidOptions);
        }

        private static CurveLoop ConvertToCurveLoop(CurveArray curveArray, Transform transform)
        {
            return CurveLoop.CreateViaTransform(curveArray.AsCurveLoop(), transform);
        }
    }
}
