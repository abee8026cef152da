using System.Collections.Generic;
using g3;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;
using ClipperLib = Clipper2Lib;
using Curve = Autodesk.Revit.DB.Curve;
using Autodesk.Revit.DB.DirectContext3D;

/// <summary>
/// Shapes of direct shapes and conversions of the curve parameters of control and vertex points.
/// </summary>
internal static class TriangleMeshCache
{
    /// <summary>
    /// Replaces the geometry of the direct shape with the given objects.
    /// </summary>
    public static void SetShape(DirectShape directShape, List<GeometryObject> geometryObjects)
    {
        directShape.SetShape(geometryObjects);
    }

    /// <summary>
    /// The curve drawer's settings for the same curve: its type (the two enums share their numbers)
    /// and the radius, spiral lengths and part flags of the transition.
    /// </summary>
    public static CurveDrawerNS.Entities.Data.CurveSettings ToCurveSettings(AlignmentCreator.Common.Modes.Core.CurveParameters curveParameters)
    {
        var options = curveParameters.TransitionCreationOptions;
        var curveSettings = new CurveDrawerNS.Entities.Data.CurveSettings
        {
            CurveType = (CurveDrawerNS.Misc.AssociatedSpiralType)(int)curveParameters.CurveType
        };
        curveSettings.InscribedCreationOptions.Radius = options.Radius;
        curveSettings.InscribedCreationOptions.SpiralLengthIn = options.SpiralLengthIn;
        curveSettings.InscribedCreationOptions.SpiralLengthOut = options.SpiralLengthOut;
        curveSettings.InscribedCreationOptions.CreateSpiralIn = options.CreateSpiralIn;
        curveSettings.InscribedCreationOptions.CreateArc = options.CreateArc;
        curveSettings.InscribedCreationOptions.CreateSpiralOut = options.CreateSpiralOut;
        return curveSettings;
    }

    /// <summary>
    /// The alignment's curve parameters for the curve drawer's settings (the inverse of
    /// ToCurveSettings): the type and the transition's radius, spiral lengths and part flags.
    /// </summary>
    public static AlignmentCreator.Common.Modes.Core.CurveParameters ToCurveParameters(this CurveDrawerNS.Entities.Data.CurveSettings curveSettings)
    {
        var options = curveSettings.InscribedCreationOptions;
        var curveType = (AlignmentCreator.Common.Data.Enums.AssociatedSpiralType)(int)curveSettings.CurveType;
        return new AlignmentCreator.Common.Modes.Core.CurveParameters
        {
            CurveType = curveType,
            TransitionCreationOptions = new InsertCivilData.TransitionCreationFactoryNS.TransitionCreationOptions(
                (InsertCivilData.TransitionCreationFactoryNS.SpiralType)(curveType == AlignmentCreator.Common.Data.Enums.AssociatedSpiralType.Arc ? AlignmentCreator.Common.Data.Enums.AssociatedSpiralType.Clothoid : curveType),
                options.Radius, options.SpiralLengthIn, options.SpiralLengthOut)
            {
                CreateSpiralIn = options.CreateSpiralIn,
                CreateArc = options.CreateArc,
                CreateSpiralOut = options.CreateSpiralOut
            }
        };
    }

    /// <summary>
    /// A copy of the options with the given radius; the spiral type, lengths and part flags stay.
    /// </summary>
    public static InsertCivilData.TransitionCreationFactoryNS.TransitionCreationOptions WithRadius(InsertCivilData.TransitionCreationFactoryNS.TransitionCreationOptions options, double radius)
    {
        return new InsertCivilData.TransitionCreationFactoryNS.TransitionCreationOptions(options.SpiralType, radius, options.SpiralLengthIn, options.SpiralLengthOut)
        {
            CreateSpiralIn = options.CreateSpiralIn,
            CreateArc = options.CreateArc,
            CreateSpiralOut = options.CreateSpiralOut
        };
    }

    /// <summary>
    /// A copy of the options with the given entry (spiral-in) length; the rest stays.
    /// </summary>
    public static InsertCivilData.TransitionCreationFactoryNS.TransitionCreationOptions SetEntryTransitionLength(InsertCivilData.TransitionCreationFactoryNS.TransitionCreationOptions options, double length)
    {
        return new InsertCivilData.TransitionCreationFactoryNS.TransitionCreationOptions(options.SpiralType, options.Radius, length, options.SpiralLengthOut)
        {
            CreateSpiralIn = options.CreateSpiralIn,
            CreateArc = options.CreateArc,
            CreateSpiralOut = options.CreateSpiralOut
        };
    }

    /// <summary>
    /// A copy of the options with the given exit (spiral-out) length; the rest stays.
    /// </summary>
    public static InsertCivilData.TransitionCreationFactoryNS.TransitionCreationOptions SetExitTransitionLength(InsertCivilData.TransitionCreationFactoryNS.TransitionCreationOptions options, double length)
    {
        return new InsertCivilData.TransitionCreationFactoryNS.TransitionCreationOptions(options.SpiralType, options.Radius, options.SpiralLengthIn, length)
        {
            CreateSpiralIn = options.CreateSpiralIn,
            CreateArc = options.CreateArc,
            CreateSpiralOut = options.CreateSpiralOut
        };
    }
}
