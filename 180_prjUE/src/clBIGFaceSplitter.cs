/*
 * Builds copies of a face's boundary loops. For each input loop it clones every curve into a new
 * list, turns that list into a CurveLoop through mFunction.ListOfCurvToCurveLoop, and stores the
 * result next to the face's material id.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace prjUE
{
    public class clBIGFaceSplitter
    {
        public List<Autodesk.Revit.DB.Curve> geom;

        public Autodesk.Revit.DB.ElementId Mat;

        public Autodesk.Revit.DB.Face face;

        public List<CurveLoop> FaceCurveloops;

        public clBIGFaceSplitter(Autodesk.Revit.DB.Face face1, List<CurveLoop> FaceCurveloops1)
        {
            this.FaceCurveloops = new List<CurveLoop>();
            this.Mat = face1.MaterialElementId;
            // The loops run to count - 1 inclusive, so an empty input list leaves FaceCurveloops
            // empty, and each new loop holds the curves in their input order.
            var loopCount = FaceCurveloops1.Count() - 1;
            for (var j = 0; j <= loopCount; j += 1)
            {
                var geom = new List<Autodesk.Revit.DB.Curve>();
                var oldCurveCOunt = FaceCurveloops1[j].Count() - 1;
                for (var k = 0; k <= oldCurveCOunt; k += 1)
                    geom.Add(FaceCurveloops1[j].ToList()[k].Clone());
                var cLoop = mFunction.ListOfCurvToCurveLoop(geom, false);
                this.FaceCurveloops.Add(cLoop);
            }
        }

    }
}
