/*
 * Describes a visible wedge as an origin and two boundary points. It draws the wedge as two lines
 * from the origin to each boundary point through the direct shape creator.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleRegionFactoryNS
{
    public class VisibleRegion
    {
        public VisibleRegion(XYZ point, XYZ positivePoint, XYZ negativePoint)
        {
            Origin = point;
            PositivePoint = positivePoint;
            NegativePoint = negativePoint;
        }

        public XYZ Origin { get; }

        public XYZ PositivePoint { get; }

        public XYZ NegativePoint { get; }

        public void Draw(Document doc)
        {
            // Line.CreateBound throws if a boundary point coincides with the origin, so drawing
            // needs points distinct from it.
            var lines = new List<Line>()
            {
                Line.CreateBound(Origin, PositivePoint),
                Line.CreateBound(Origin, NegativePoint)
            };
            IoCContainer.ResolveMain<IDirectShapeCreator>().Create(lines.Cast<GeometryObject>().ToList());
        }
    }
}
