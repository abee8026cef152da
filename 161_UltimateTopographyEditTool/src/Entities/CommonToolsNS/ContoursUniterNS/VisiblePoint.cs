/*
 * Holds a contour point with its previous and next neighbours and the sketch loop it belongs to.
 * It lets another point test whether it is one of those neighbours, and it can mark itself in the
 * active view with a point shape and a text note showing its Id.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS
{
    class VisiblePoint
    {
        public VisiblePoint(XYZ point, XYZ prevPoint, XYZ nextPoint, SketchLoop visibleLoop)
        {
            Point = point;
            ConnectedPoints = new List<XYZ> { prevPoint, nextPoint };
            VisibleLoop = visibleLoop;
        }
        public XYZ Point { get; }

        public SketchLoop VisibleLoop { get; }

        public IList<XYZ> ConnectedPoints { get; }

        /// <summary>
        /// Stays 0 until SetId is called, so every undrawn or unnumbered point shows 0.
        /// </summary>
        public int Id { get; private set; }

        public bool IsConnectingPoint(VisiblePoint nextPoint) =>
            ConnectedPoints.Contains(nextPoint.Point);

        public void SetId(int id)
        {
            Id = id;            
        }

        public void Draw(Document doc)
        {
            IoCContainer.ResolveMain<IDirectShapeCreator>().Create(Autodesk.Revit.DB.Point.Create(Point), false);
            TextNote.Create(doc, doc.ActiveView.Id, Point, 0.02, Id.ToString(), doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType));
        }
    }
}
