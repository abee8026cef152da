/*
 * Wraps an EnvAlignment for geometry work: the constructor stores the alignment it is given, and
 * the class also keeps a curve loop and a plane as private state.
 */
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using g3;
using Newtonsoft.Json;
using System.Collections.Concurrent;

internal sealed class EnvAlignmentGeometry
{
    private EnvAlignment alignment;
    private CurveLoop curveLoop;
    private Plane plane;

    public EnvAlignmentGeometry(EnvAlignment envAlignment)
    {
        alignment = envAlignment;
    }
}
