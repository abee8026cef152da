using Autodesk.Revit.DB;

namespace prjUE
{
    /// <summary>
    /// The face of a wall that a wall layout runs along: the picked face of the first wall, and for
    /// each next wall of a chain the side face on the same side as the face before it (the rule of
    /// prjUEMain.GetReferenceByAnoterWallAndReference). Holds that face's reference, its horizontal
    /// curve and the wall's location curve.
    /// </summary>
    public class clCheckRight
    {
        private readonly Document doc;

        /// <summary>The chosen face.</summary>
        public Reference CorrectReference;

        /// <summary>The chosen face's horizontal curve at Z = 0.</summary>
        public Curve CorrectCurveReference;

        /// <summary>The location curve of the wall the face belongs to.</summary>
        public Curve CorrectWLC;

        /// <summary>
        /// An end ("torc") piece: its curve and reference are set by the piece itself.
        /// </summary>
        public clCheckRight(Document doc1)
        {
            doc = doc1;
        }

        /// <summary>
        /// The picked face R of wall w, whose horizontal curve is crvZ0.
        /// </summary>
        public clCheckRight(Document doc1, Wall w, Curve crvZ0, Reference R)
        {
            doc = doc1;
            CorrectReference = R;
            CorrectCurveReference = crvZ0;
            CorrectWLC = mGeometricG.WallToWLC(w);
        }

        /// <summary>
        /// The face of wall wNext that continues the face whose horizontal curve is crvPrevious on
        /// wall wPrevious: the exterior face (curve crvExt) when its side of wNext matches the
        /// previous face's side of wPrevious, the interior one otherwise; the rule turns over when
        /// the two walls run in opposite directions.
        /// </summary>
        public clCheckRight(Document doc1, Wall wPrevious, Wall wNext, Curve crvPrevious, Curve crvExt, Curve crvInt, Reference rExt, Reference rInt, double Epsilon)
        {
            doc = doc1;
            CorrectWLC = mGeometricG.WallToWLC(wNext);
            iCurve iCrvNext = new iCurve(wNext);
            iCurve iCrvPrevious = new iCurve(wPrevious);
            bool sameSide = mGeometricG.IsRighhtXDirection(doc, iCrvPrevious.C, crvPrevious, true) == mGeometricG.IsRighhtXDirection(doc, iCrvNext.C, crvExt, true);
            if (iCrvNext.IsReversed(iCrvPrevious))
                sameSide = !sameSide;
            if (sameSide)
            {
                CorrectReference = rExt;
                CorrectCurveReference = crvExt;
            }
            else
            {
                CorrectReference = rInt;
                CorrectCurveReference = crvInt;
            }
        }

        /// <summary>
        /// Turns the face's curve to run the way the wall's location curve runs.
        /// </summary>
        public void GetCorrectCurve()
        {
            if (CorrectWLC != null && CorrectCurveReference != null)
                CorrectCurveReference = mGeometricG.SetCorrectLine(CorrectWLC, CorrectCurveReference);
        }
    }
}
