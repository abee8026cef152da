/*
 * Holds one wall face with its boundary curve loops, the wall and, depending on the constructor, a
 * horizontal curve, a reference, a flattened curve list or a warning flag. Any field a constructor
 * does not set stays null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace prjUE;

public class ClFaceInfo
{
    public ClFaceInfo(Face mface, Curve mHorCurve, List<CurveLoop> mcloop, Wall mW)
    {
        IsWarning = false;
        face = mface;
        HorCurve = mHorCurve;
        cloop = mcloop;
        W = mW;
    }

    public ClFaceInfo(Face face1, Reference ref1, List<CurveLoop> cloop1, Wall W1)
    {
        IsWarning = false;
        face = face1;
        Ref = ref1;
        cloop = cloop1;
        W = W1;
        crvs = mFunction.ListOfCurveLoopsToListOfCurve(cloop);
        // Only the first loop is used to derive the horizontal curve, so an empty loop list throws
        // here.
        HorCurve = mGeometricG.GetHorizontalCurve(cloop[0], W1);
    }

    public ClFaceInfo(List<CurveLoop> mcloop, bool misWarning, Face mface)
    {
        IsWarning = false;
        IsWarning = misWarning;
        cloop = mcloop;
        face = mface;
    }

    public Wall W;
    public Face face;

    public Curve HorCurve;

    public List<CurveLoop> cloop;

    public List<Curve> crvs;
    public Reference Ref;

    public bool IsWarning;
}
