/*
 * Holds the j-th edge loop of a face as a list of curves, together with the face and its material
 * id. The constructor never sets FaceCurveloops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace prjUE;

public class clFaceSplitter
{
      public List<Curve> geom;
        public ElementId Mat;
        public Face face;
        public List<CurveLoop> FaceCurveloops;

        public clFaceSplitter(int j, Face face1)
        {
            geom = face1.GetEdgesAsCurveLoops()[j].ToList();
            Mat = face1.MaterialElementId;
            face = face1;
        }
}
