/*
 * Holds a point on a sketch loop together with its previous and next points. This lets two such
 * points be tested for adjacency. It can also be drawn as a point shape labelled with its number.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS
{
    internal class VisiblePoint
    {
        public XYZ Point { get; }
        public SketchLoop VisibleLoop { get; }
        public IList<XYZ> ConnectedPoints { get; }
        /// <summary>
        /// Stays 0 until SetId is called, so Draw labels unnumbered points with 0.
        /// </summary>
        public int Id { get; private set; }

        public VisiblePoint(XYZ point, XYZ prevPoint, XYZ nextPoint, SketchLoop visibleLoop)
        {
            Point = point;
            ConnectedPoints = new List<XYZ>() { prevPoint, nextPoint };
            this.VisibleLoop = visibleLoop;
        }

        public bool IsConnectingPoint(VisiblePoint nextPoint)
        {
            // Adjacency is tested only against the two neighbour coordinates stored at
            // construction.
            return ConnectedPoints.Contains(nextPoint.Point);
        }

        public void SetId(int id)
        {
            Id = id;
        }

        public void Draw(Document doc)
        {
            IoCContainer.ResolveMain<IDirectShapeCreator>().Create(Autodesk.Revit.DB.Point.Create(Point),
            true);
            // TextNote.Create adds an element to the document, so it needs an open transaction on
            // doc. The label is placed at the point in the active view.
            TextNote.Create(doc, doc.ActiveView.Id, Point, 10, Id.ToString(), doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType));
        }
    }
}
