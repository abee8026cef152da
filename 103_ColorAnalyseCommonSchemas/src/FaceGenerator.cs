/*
 * Turns the meshes of an analysis source into coloured tessellated geometry for one view.
 * GetGeometry first stores the application, document, source, analysis type and view in fields,
 * then asks the calculation service for a Z range and collects the range elements inside it. It
 * splits every mesh into triangles, and the colorizer groups them into sloped faces per range
 * element. Each group gets that element's analysis material and becomes tessellated faces. Faces
 * that cannot produce valid geometry are dropped before the builder returns the final list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.MaterialsManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Misc;

internal sealed class FaceGenerator : IGeometryProvider
{
    private readonly IAnalysisColorizer ivnwService;
    private readonly IMaterialsManager materialsManager;
    private readonly IGeometryBuilder geometryBuilder;
    private readonly ICalculationService calculationService;
    /// <summary>
    /// Per-call state written by AddLocalTempStorage at the start of GetGeometry and read by the
    /// helpers. Another GetGeometry call overwrites it.
    /// </summary>
    private UIApplication uiApplication;
    private AnalysisSource analysisSource;
    private Document document;
    private AnalysType analysType;
    private ElementId currentViewId;

    public FaceGenerator(IAnalysisColorizer ivnwService, IMaterialsManager materialsManager, IGeometryBuilder geometryBuilder, ICalculationService calculationService)
    {
        this.ivnwService = ivnwService;
        this.materialsManager = materialsManager;
        this.geometryBuilder = geometryBuilder;
        this.calculationService = calculationService;
    }

    public IList<GeometryObject> GetGeometry(UIApplication application, AnalysisSource meshOutputable, EnvRangeSchema currentEnv, ElementId currentViewId)
    {
        AddLocalTempStorage(application, meshOutputable, currentEnv, currentViewId);

        // The range comes from the calculation service for the analysis type, not from the
        // source's own vertex range.
        var (minZ, maxZ) = calculationService.GetRange(meshOutputable, currentEnv.AnalysType);
        
        // Null range elements are dropped. If the helper does not accept the remaining list, an
        // empty geometry list is returned before any mesh work is done.
        var uniqueElements = currentEnv.GetElementsInRange(document, minZ, maxZ).Where(x => x != null).ToList();
        if (!CollectionHelper.IsValid<EnvRangeElementNew>(uniqueElements))
        {
            return new List<GeometryObject>();
        }

        // Flattens every mesh into one list of its raw triangles.
        var triangles = meshOutputable.GetMeshes().SelectMany(GetTriangleMesh).ToList();

        var facesMappingInfo = GetTrianglesMapping(triangles, uniqueElements, currentEnv.AnalysType);
        return GenerateTessellatedFaces(facesMappingInfo);
    }

    private IList<GeometryObject> GenerateTessellatedFaces(Dictionary<EnvRangeElementNew, IList<SlopedFace>> facesMappingInfo)
    {
        // Each face is built once for real output and once more inside the validity check.
        var tfs = GetTessellatedFaceFromMapping(facesMappingInfo).Where(IsValidTessellatedFace).ToList();
        return geometryBuilder.ToGeometry(tfs.ToList());
    }


    private bool IsValidTessellatedFace(TessellatedFace tessellatedFace)
    {
        // Rebuilds the face from its boundary loops with an invalid element id. It is accepted
        // only if the builder can turn that copy into at least one valid geometry object.
        var tf = new TessellatedFace(tessellatedFace.GetBoundaryLoops(), ElementId.InvalidElementId);
        return IsHasSolider(tf) && tf.IsValidObject;
    }


    private bool IsHasSolider(TessellatedFace tessellatedFace)
    {
        var mappedMeshes = geometryBuilder.ToGeometry(new List<TessellatedFace>() { tessellatedFace });
        return mappedMeshes.Any(x => x.IsValidObject);
    }



    private IList<TessellatedFace> GetTessellatedFaceFromMapping(Dictionary<EnvRangeElementNew, IList<SlopedFace>> facesMappingInfo)
    {
        var tesseletedFaces = facesMappingInfo
            .SelectMany(x => GetTessellatedFaceFromMapping(x)).ToList();

        return tesseletedFaces;
    }

    private IList<TessellatedFace> GetTessellatedFaceFromMapping(KeyValuePair<EnvRangeElementNew, IList<SlopedFace>> keyValuePairs)
    {
        // One material per range element, chosen for the stored analysis type and view, is shared
        // by all faces in that group.
        var materialId = materialsManager.GetBimAnalysisMaterial(keyValuePairs.Key, analysType, currentViewId);
        var tessellatedFaces = keyValuePairs.Value.Select(x => x.CreateTessellatedFace(materialId));
        // Faces whose Revit object is not valid are dropped here, before the geometry check.
        return tessellatedFaces.Where(x => x.IsValidObject).ToList();
    }

    private Dictionary<EnvRangeElementNew, IList<SlopedFace>> GetTrianglesMapping(IList<MeshTriangle> distributeTriangle, IList<EnvRangeElementNew> uniqueElements, AnalysType analysType)
    {
        // The colorizer also receives the stored analysis source, so AddLocalTempStorage must have
        // run first.
        return ivnwService.BuildColorMap(distributeTriangle, uniqueElements, analysType, analysisSource);
    }

    /// <summary>
    /// 获取原始的三角面片
    /// </summary>
    /// <param name="mesh"></param>
    /// <returns></returns>
    private IList<MeshTriangle> GetTriangleMesh(Mesh mesh)
    {
        // Reads triangles by index from 0 to NumTriangles minus 1, so a mesh with no triangles
        // yields an empty list.
        var triangles = Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).ToList();
        return triangles;
    }

    private void AddLocalTempStorage(UIApplication application, AnalysisSource meshOutputable, EnvRangeSchema currentEnv, ElementId currentViewId)
    {
        uiApplication = application;
        // Needs an active UI document, because the document is taken from it.
        document = application.ActiveUIDocument.Document;
        analysisSource = meshOutputable;
        analysType = currentEnv.AnalysType;
        this.currentViewId = currentViewId;
    }
}
