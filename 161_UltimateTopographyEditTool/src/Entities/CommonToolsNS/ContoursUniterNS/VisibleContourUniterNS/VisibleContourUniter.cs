/*
 * Joins visible contours into one closed chain. Every contour first adds itself to the loop, then
 * each contour is connected to the next one, and the last wraps back to the first.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleContourUniterNS
{
    class VisibleContourUniter : IVisibleContourUniter
    {
        private Document _doc;

        /// <summary>
        /// Adding to the loop must run before connecting, so each contour already has the lines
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
            for (int i = 0; i < visibleContours.Count; i += 1)
            {
                var currentContour = visibleContours[i];
                // The last index wraps to 0. Three contours connect 0→1, 1→2 and 2→0, and a single
                // contour connects to itself.
                var nextIndex = i == visibleContours.Count - 1 ? 0 : i + 1;
                var nextContour = visibleContours[nextIndex];
                currentContour.Connect(nextContour);
            }
        }
    }
}
