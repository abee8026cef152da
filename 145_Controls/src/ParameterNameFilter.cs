/*
 * Holds settings for copying element data. It keeps a fixed list of six built-in parameters to
 * carry over and a list of four identifier strings built during construction. The data copier,
 * element linker and relation linker are kept as fields. The geometry buffer, topography binder,
 * surface provider and curve generator are read only inside the constructor and are not stored.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ParameterNameFilter : ICopySettingsApplier
{
    private readonly IDataCopier2 dataCopier;
    private readonly IElementLinker2 elementLinker;
    private readonly IElementRelationLinker relationLinker;
    private IList<string> schemaGuids;
    private IList<BuiltInParameter> copiedParameters = new List<BuiltInParameter>()
    {
        BuiltInParameter.LEVEL_PARAM,
        BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS,
        BuiltInParameter.PHASE_DEMOLISHED,
        BuiltInParameter.PHASE_CREATED,
        BuiltInParameter.TOPOSOLID_SUBDIVIDE_HEIGHT,
        BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM
    };

    public ParameterNameFilter(IDataCopier2 dataCopier, IElementLinker2 elementLinker, IGeometryBuffer geometryBuffer, ITopographyBinder topographyBinder, ISurfaceProvider surfaceProvider, IElementCurveGenerator curveGenerator, IElementRelationLinker relationLinker)
    {
        this.dataCopier = dataCopier;
        this.elementLinker = elementLinker;
        this.relationLinker = relationLinker;
        // Entries are added in the order binder, surface, buffer, curve, which differs from the
        // constructor's parameter order; each value is turned into text with ToString.
        schemaGuids = new List<string>()
        {
            topographyBinder.__neca71f1ca2f05ac50c9c90fd().ToString(),
            surfaceProvider.ProvideSurface().ToString(),
            geometryBuffer.GetBufferGuid().ToString(),
            curveGenerator.GetCurveGuid().ToString()
        };
    }
}
