/*
 * Chooses which reference grouper to build for a picked reference, based on the element it points
 * to. The checks run in a fixed order: the element data writer's test gives a ChainFinder, the
 * filter provider's test gives a ConnectedCurveFinder, an ImportInstance gives a CurveLoopFinder,
 * and anything else falls back to a ReferenceGrouper. The constructor only stores the injected
 * services, and each one is passed to the grouper that uses it.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementEditorFactory : IReferenceGroupFactory
{
    private readonly IToolContext toolContext;

    private readonly ICurveExtractor curveExtractor;

    private readonly ISelectionFilterFactory selectionFilterFactory;

    private readonly IReferenceComparer comparer;

    private readonly IElementDataWriter elementDataWriter;

    private readonly ISpatialIndexer spatialIndexer;

    private readonly IFilterProvider2 filterProvider;

    /// <summary>
    /// Set anew on each CreateGrouper call from the tool context, not in the constructor.
    /// </summary>
    private Document document;

    /// <summary>
    /// The parameter names do not match the fields they fill, so rely on the assignments below for
    /// the mapping.
    /// </summary>
    public ElementEditorFactory(IToolContext activeUiDocument,
               ICurveExtractor importInstanceCollectorSelection,
               ISelectionFilterFactory linkInstanceCollectorSelection,
               IReferenceComparer referenceComparer,
               IElementDataWriter castFamilyInstanceGeneralToTopography,
               ISpatialIndexer onLocationReferenceGetterProvider,
               IFilterProvider2 castFamilyInstanceGeneralToTopographyEditingMember)
    {
        toolContext = activeUiDocument;
        curveExtractor = importInstanceCollectorSelection;
        selectionFilterFactory = linkInstanceCollectorSelection;
        comparer = referenceComparer;
        elementDataWriter = castFamilyInstanceGeneralToTopography;
        spatialIndexer = onLocationReferenceGetterProvider;
        filterProvider = castFamilyInstanceGeneralToTopographyEditingMember;
    }

    public IReferenceGroup CreateGrouper(Reference reference)
    {
        // Reading the document on every call keeps the lookup tied to the tool context's current
        // document.
        document = toolContext.Document;
        var element = document.GetElement(reference);

        // Order matters: an element that passes more than one test gets the grouper of the first
        // test it passes.
        if (IsChainSource(element))
            return new ChainFinder(toolContext, elementDataWriter, spatialIndexer);

        if (IsConnectedCurveSource(element))
            return new ConnectedCurveFinder(toolContext, filterProvider);

        if (element is ImportInstance)
            return new CurveLoopFinder(toolContext, curveExtractor);

        return new ReferenceGrouper(toolContext, selectionFilterFactory, comparer);
    }

    private bool IsConnectedCurveSource(Element element)
    {
        // CreateFilter returns a bool here, and that value is used directly as the test.
        return filterProvider.CreateFilter(element);
    }

    private bool IsChainSource(Element element)
    {
        return elementDataWriter.__n2817c1ab501caba2b86c432e(element);
    }
}
