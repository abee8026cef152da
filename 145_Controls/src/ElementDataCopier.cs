/*
 * Replaces one element's data with another's. SubstituteData first checks the old and new element
 * pair, then gets one nullable int from delegate_notifier for the UI application. It then runs
 * three steps in a fixed order: substituting pairs, substituting creases on the old element, and
 * creating creases with both elements.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.DataCopierNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ElementDataCopier : IDataCopier
{
    private readonly ICopySettingsApplier copySettingsApplier;
    private readonly IGeometryBuffer geometryBuffer;
    private readonly IParameterAccessor parameterAccessor;
    private readonly IBbsResolver bbsResolver;
    private readonly IElementLineUpdater lineUpdater;
    private readonly IElementCurveGenerator curveGenerator;
    private readonly IAdditionalCreasesStorage creaseStorage;
    private IList<BuiltInParameter> _brParams;
    public ElementDataCopier(ICopySettingsApplier copySettingsApplier, IGeometryBuffer geometryBuffer, IParameterAccessor parameterAccessor, IBbsResolver bbsResolver, IElementLineUpdater lineUpdater, IElementCurveGenerator curveGenerator, IAdditionalCreasesStorage creaseStorage)
    {
        this.copySettingsApplier = copySettingsApplier;
        this.geometryBuffer = geometryBuffer;
        this.parameterAccessor = parameterAccessor;
        this.bbsResolver = bbsResolver;
        this.lineUpdater = lineUpdater;
        this.curveGenerator = curveGenerator;
        this.creaseStorage = creaseStorage;
        // _brParams starts as an empty list, not null, so it can be read or added to straight
        // after construction.
        _brParams = new List<BuiltInParameter>();

    }

    public void SubstituteData(UIApplication uiApp, Element oldElement, Element newElement, CopySettings settings)
    {
        // If check_elems rejects the pair, the method returns before delegate_notifier runs, so
        // none of the later steps happen.
        if (!check_elems(oldElement, newElement)) return;
        // val is obtained once, and the same value, possibly null, goes to both subst_pairs and
        // create_creases, so both work from one result.
        int? val = delegate_notifier(uiApp);
        subst_pairs(oldElement, newElement, settings, val);
        subst_creases(oldElement, settings);
        create_creases(oldElement, newElement, settings, val);
    }

}
