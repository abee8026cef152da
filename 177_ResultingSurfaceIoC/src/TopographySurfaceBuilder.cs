/*
 * Turns groups of triangles into Revit topography surfaces. BuildSurfaceElements stores the
 * document and distance, merges all groups into one when the settings ask to modify an existing
 * surface, and builds one surface per group. Each build passes the triangles' corners and the
 * distance to the injected point query, indexes the returned points by position, and maps each
 * triangle's corners to those indexes. It then calls ClearIndex on the query, and any exception
 * gives null for that group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TopographySurfaceBuilder : ISurfaceRunner, ISurfaceBuilder
{
    private readonly ISpatialPointQuery _pointCollectionCreator;
    private readonly ResultingSurfaceIoC.Entities.NewLoggerNS.INewLogger _newLogger;
    private readonly IRevitCommandState _currentProjectInformation;
    private Document _doc;
    /// <summary>
    /// Distance handed to the point query, set from the offset argument of BuildSurfaceElements.
    /// </summary>
    private double _widthAccordingToImperialUnit;
    private UIApplication _uiapp;

    public TopographySurfaceBuilder(ISpatialPointQuery pointCollectionCreator
        , ResultingSurfaceIoC.Entities.NewLoggerNS.INewLogger newLogger
        , IRevitCommandState currentProjectInformation)
    {
        _pointCollectionCreator = pointCollectionCreator;
        _newLogger = newLogger;
        _currentProjectInformation = currentProjectInformation;
    }
    
    private void Init(UIApplication uiapp, double widthAccordingToImperialUnit)
    {
        this._doc = uiapp.ActiveUIDocument.Document;
        this._widthAccordingToImperialUnit = widthAccordingToImperialUnit;
        this._uiapp = uiapp;
    }
    
    /// <summary>
    /// Flattens every group into a single group, so the caller gets one surface for all triangles.
    /// </summary>
    private IList<IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle>> ClearArch(IList<IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle>> simpleTriangles)
    {
        List<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> triangles = simpleTriangles.SelectMany(singleList => singleList).ToList();
        return new List<IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle>> { triangles };
    }

    private bool IsModifyCreation(SurfaceSelection requestExternalWallAndSurface)
    {
        return requestExternalWallAndSurface.GetSettings().CreationMode.Equals(Model.CreationMode.ModifyExisting);
    }

    /// <summary>
    /// One topography surface per triangle group; when an existing surface is modified, all groups make one surface.
    /// A build that fails gives null in its place.
    /// </summary>
    public IList<Element> BuildSurfaceElements(UIApplication uiApplication, IList<IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle>> triangleGroups, double offset, SelectionResult selectionResult, SurfaceSelection selection)
    {
        Init(uiApplication, offset);
        var groups = IsModifyCreation(selection) ? ClearArch(triangleGroups) : triangleGroups;
        return groups.Select(PutBuildingConstructors).ToList();
    }

    /// <summary>
    /// Always reports success without reading the application.
    /// </summary>
    public SelectionResult GetSurfaceContext(UIApplication uiapp)
    {            
        return SelectionResult.Success();
    }

    private Element PutBuildingConstructors(IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> evaluatedSimpleTriangles)
    {
        // Any exception while building yields null, so the other groups still build. Examples are
        // a corner missing from the point index or two equal returned points.
        try
        {
            return this._PutBuildingConstructors(evaluatedSimpleTriangles);
        }
        catch 
        {
            return null;
        }            
    }

    private TopographySurface _PutBuildingConstructors(IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> evaluatedSimpleTriangles)
    {
        // Each returned point maps to its position in the list. ToDictionary throws if two
        // returned points are equal.
        Dictionary<EnvPoint, int> getDecriminator = _pointCollectionCreator.FindPointsWithin(evaluatedSimpleTriangles.SelectMany(t => t.Points).ToList(), this._widthAccordingToImperialUnit, true).Select((p, i) => (p, i)).ToDictionary(t => t.p, t => t.i);
        
        List<PolymeshFacet> arrPolymeshFacet = new List<PolymeshFacet>();           

        foreach (ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle singleTriangle in evaluatedSimpleTriangles)
        {
            // Corners are copied and looked up by value, then repeated indexes are removed. A
            // triangle with two corners on one indexed point gives fewer than three indexes and is
            // skipped.
            List<int> xyzs = singleTriangle.Points.Select(p => p.Copy()).Select(p => getDecriminator[p]).Distinct().ToList();
            if (xyzs.Count == 3)
            {
                arrPolymeshFacet.Add(new PolymeshFacet(xyzs[0], xyzs[1], xyzs[2]));
            }
        }

        // ClearIndex runs once all lookups of this group are done. It is skipped if an exception
        // is thrown earlier.
        _pointCollectionCreator.ClearIndex();            
        

        // Facet indexes refer to positions in this point list, which is taken from the dictionary
        // keys.
        return TopographySurface.Create(_doc
            , getDecriminator.Select(p => p.Key).Select(p => p.ToXYZ()).ToList()
            , arrPolymeshFacet.ToList());
    }
}
