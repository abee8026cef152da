/*
 * Describes a view cone as an origin with two boundary points. It can draw the two boundary rays
 * as one direct shape.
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
        public XYZ Origin { get; }
        public XYZ PositivePoint { get; }
        public XYZ NegativePoint { get; }

        public VisibleRegion(XYZ point, XYZ positivePoint, XYZ negativePoint)
        {
            Origin = point;
            PositivePoint = positivePoint;
            NegativePoint = negativePoint;
        }
        
        public void Draw(Document doc)
        {
            List<Line> lines = new List<Line>()
            {
                Line.CreateBound(Origin, PositivePoint),
                Line.CreateBound(Origin, NegativePoint)
            };
            // Both rays go into a single direct shape, not one shape per line.
            IoCContainer.ResolveMain<IDirectShapeCreator>().Create(lines.Cast<GeometryObject>().ToList());
        }
    }
}
