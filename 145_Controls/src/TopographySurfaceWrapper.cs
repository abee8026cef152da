/*
 * Wraps a Revit TopographySurface behind ITopoElementWrapper. It keeps the document and several
 * helpers in readonly fields, while the surface, its id and a visualisation callback can change.
 * The reported kind is fixed to TopographySurface. The id can only be changed by the class itself,
 * and the document is exposed read-only.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ImportList;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Controls;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.BsplineAnalyserNS;
using UltimateTopographyEditTool.Entities.DrawingNS.TopoSurfaceCreatorNS;
using UltimateTopographyEditTool.Entities.SketchingNS.SketchNS;
using UltimateTopographyEditTool.Entities.TransactionsNS;
using UltimateTopographyEditTool.ExternalDependencies.GeomUtils.RevitGeomUtils;
using UltimateTopographyEditTool.Logging;
using static System.Math;
using UltimateTopographyEditTool.Common.InterTypesCommunicationNS;
using MeshProcessing.Common.ExtensionsNS.GeometryNS;
using MeshProcessing.Common.ExtensionsNS.CurveNS;
using MeshProcessing.Common.StaticMethodsNS;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using MeshProcessing.Entities.DirectContextVisualisatorNS.CommonDataNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographySurfaceWrapper : ITopoElementWrapper
{
    /// <summary>
    /// Not readonly, so the wrapped surface can be replaced during the wrapper's lifetime.
    /// </summary>
    private TopographySurface topographySurface;
    private readonly Document document;
    private readonly SketchService sketchService;
    private readonly ITopoBordersAnalyser topoBordersAnalyser;
    private readonly IElementPairHandler elementPairHandler;
    private readonly IPointSampler pointSampler;
    private ElementId id;
    /// <summary>
    /// Callback that receives a point role and a list of visualisation data. It is null until
    /// assigned, so any caller must check before invoking it.
    /// </summary>
    private Action<PointRole, IList<VisualisationData>> visualisationHandler;

    public TopoKind Type
    {
        get
        {
            return TopoKind.TopographySurface;
        }
        // The setter discards its value, so assigning any kind leaves Type reporting
        // TopographySurface.
        set
        {
        }
    }

    public ElementId Id
    {
        get
        {
            return id;
        }
        // Private, so only this class can change the id exposed through the interface.
        private set
        {
            id = value;
        }
    }

    public Document Document
    {
        get
        {
            return document;
        }
    }
}
