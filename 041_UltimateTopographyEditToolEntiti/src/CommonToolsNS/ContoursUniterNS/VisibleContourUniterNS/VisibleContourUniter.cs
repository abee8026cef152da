/*
 * Links a list of visible contours into a closed chain. Every contour is first added to its loop,
 * and only after that is each contour connected to the next one in list order. The last contour
 * wraps around to the first.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleContourUniterNS
{
    internal class VisibleContourUniter : IVisibleContourUniter
    {
        private Document _doc;
        
        /// <summary>
        /// Contours are added to loops before being connected, so each one already has the lines
        /// and directions that connecting reads and removes.
        /// </summary>
        public void Unite(Document doc, IList<VisibleContour> visibleContours)
        {
            Initialise(doc);
            AddVisibleContourToLoop(visibleContours);
            ConnectVisibleContours(visibleContours);
        }

        private void Initialise(Document doc)
        {
            _doc = doc;
        }

        private void AddVisibleContourToLoop(IList<VisibleContour> visibleContours)
        {
            foreach (var visibleContour in visibleContours)
            {
                visibleContour.AddToLoop();
            }
        }

        private void ConnectVisibleContours(IList<VisibleContour> visibleContours)
        {
            for (int i = 0; i < visibleContours.Count; i++)
            {
                VisibleContour prevVisibleContour = visibleContours[i];
                // Wrap-around index: with three contours the connections are 0→1, 1→2 and 2→0. A
                // single contour connects to itself, and an empty list makes no connections.
                int index = i == visibleContours.Count - 1 ? 0 : i + 1;
                VisibleContour nextVisibleContour = visibleContours[index];
                prevVisibleContour.Connect(nextVisibleContour);
            }
        }
    }
}
