/*
 * Helpers that read the screen cursor and compare positions, where a flag chooses a looser
 * tolerance for model lines.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.NewPickObjectAndOptionsBar.Handlers;
using Point = System.Drawing.Point;


namespace ML.NewPickObjectAndOptionsBar.Common
{
    public static class CommonRevitUtils
    {
        /// <summary>
        /// Takes the cursor's screen position, applies the scale factor WindowHandlers computes for
        /// that point, and wraps the scaled X and Y in a UV.
        /// </summary>
        public static UV Get2dCursorCoordinate(UIApplication uiapp)
        {
            UV pickedXYZCoordinate = null;
            var cursorPos = Cursor.Position;
            double scale = WindowHandlers.GetScale(cursorPos, uiapp);
            Point newPoint = WindowHandlers.ScalePoint(cursorPos, scale);
            pickedXYZCoordinate = new UV(newPoint.X, newPoint.Y);  

            return pickedXYZCoordinate;
        }

        /// <summary>
        /// Compares by straight-line distance: under 5 with the model-line flag, under 0.01
        /// without. Example: (0,0) and (3,3) are 4.24 apart, so they count as equal only with the
        /// flag.
        /// </summary>
        public static bool EqualCoordinate(UV currentCursorPosition, UV lastCursorPosition, bool toleranceForModelLines)
        {
            bool isEqual = false;
            if (toleranceForModelLines)
            {
                isEqual = currentCursorPosition.DistanceTo(lastCursorPosition) < 5;
            }
            else
            {
                isEqual = currentCursorPosition.DistanceTo(lastCursorPosition) < 0.01;
            }
            return isEqual;
        }

        /// <summary>
        /// Tests each axis on its own, unlike EqualCoordinate, which uses the distance between the
        /// points.
        /// </summary>
        public static bool ComparePositions(Point pushPosition, Point currentPosition, bool toleranceForModelLines)
        {
            if (toleranceForModelLines)
            {
                // с округлением для модельных линий 12.03.2018
                return ((Math.Abs(pushPosition.X - currentPosition.X) < 0.1) &&
                        (Math.Abs(pushPosition.Y - currentPosition.Y) < 0.1));
            }

            return ((Math.Abs(pushPosition.X - currentPosition.X) < 0.0001) &&
                    (Math.Abs(pushPosition.Y - currentPosition.Y) < 0.0001));
        }
    }
}
