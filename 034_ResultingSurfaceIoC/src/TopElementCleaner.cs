/*
 * Prepares the set of Revit elements to analyse and can export element ids through a view made for
 * that purpose. Clean wraps CleanElements in one logged step. ExportIds stores the document,
 * creates a view for the ids, adds a boundary built from curve loops, shows the ids together with
 * the boundary in that view and exports it under a composed name. Services for triangles, view
 * colouring and naming, surface lookup, view creation, selection filters, a document command and
 * localized text are injected.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.MultilangManagerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.TopElementCleanerNS;
using ResultingSurfaceIoC.Utils;

internal sealed partial class TopElementCleaner : ITopElementCleaner
{
    /// <summary>
    /// Every service is stored as given. The document is not among them and is set later through
    /// SetDocument.
    /// </summary>
    public TopElementCleaner(
        ITopographyTriangleSource triangleSource,
        IViewColorizer viewColorizer,
        IViewNameFormatter viewNameFormatter,
        ISurfaceFinder surfaceFinder,
        IViewFactory viewFactory,
        INewLogger logger,
        ISelectionFilterFactory selectionFilterFactory,
        IDocumentCommand documentCommand,
        IMultilingualTextProvider textProvider)
    {
        this.triangleSource = triangleSource;
        this.viewColorizer = viewColorizer;
        this.viewNameFormatter = viewNameFormatter;
        this.surfaceFinder = surfaceFinder;
        this.viewFactory = viewFactory;
        this.logger = logger;
        this.selectionFilterFactory = selectionFilterFactory;
        this.documentCommand = documentCommand;
        this.textProvider = textProvider;
    }

    /// <summary>
    /// The step title comes from the text provider, and 3 is passed as the step's second argument.
    /// The step is finished only after CleanElements returns, and its list is returned as is.
    /// </summary>
    public IList<ElementId> Clean(Document document, IList<ElementId> elementIds)
    {
        string stepName = this.textProvider.GetText(MultiLangKey.TxtDefiningElementsToAnalyse);
        EnvStep step = this.logger.StartNewStep(stepName, 3, null);
        IList<ElementId> result = CleanElements(document, elementIds);
        this.logger.FinishStep(step);
        return result;
    }

    /// <summary>
    /// SetDocument runs before any view or boundary is made. Each later call consumes the previous
    /// one's output: the view receives the boundary, and the combined id list is what the view
    /// shows.
    /// </summary>
    public string ExportIds(Document document, IList<ElementId> elementIds, IList<CurveLoop> curveLoops, string suffix = "")
    {
        SetDocument(document);
        View view = CreateExportView(elementIds);
        ElementId boundaryId = CreateBoundary(view, curveLoops);
        // Combines the caller's ids with the new boundary id, so the exported view contains the
        // boundary as well as the elements.
        IList<ElementId> shownIds = AddBoundary(elementIds, boundaryId);
        ShowElements(view, shownIds);
        // The export name is the suffix placed between two looked-up strings. With the default
        // empty suffix, it is just those two strings joined.
        return ExportView(view, StringLookup.Get(-502849888) + suffix + StringLookup.Get(-502856178));
    }

	class ExportTextHolder
	{
	    public string Text;
	}

	/// <summary>
	/// Static delegate slots for the export path. They cover picking an id from an id pair, a
	/// layer's index, an element's name and bounds, and checks or conversions on names, integers
	/// and bounding boxes.
	/// </summary>
	[Serializable]
	class ExportSelectorCache
	{
	    public static Func<KeyValuePair<ElementId, ElementId>, ElementId> PairToElementId;

	    public static Func<CompoundStructureLayer, int> LayerToIndex;

	    public static Func<Element, string> ElementName;

	    public static Func<string, bool> IsNameValid;

	    public static Func<int, string> IntToString;

	    public static Func<ElementId, ElementId> ElementIdSelector;

	    public static Func<Element, BoundingBoxXYZ> ElementBounds;

	    public static Func<BoundingBoxXYZ, bool> IsBoundsValid;

	    public static Func<BoundingBoxXYZ, double> BoundsToDouble;

	    public static readonly ExportSelectorCache Instance = new ExportSelectorCache();
	}

	class IdStringsHolder
	{
	    public List<string> Names;
	}

	/// <summary>
	/// Maps element ids to element ids. PairToElementId in the selector cache reads one side of
	/// such a pair.
	/// </summary>
	class ElementIdMapHolder
	{
	    public Dictionary<ElementId, ElementId> ElementMap;
	}

        private readonly ITopographyTriangleSource triangleSource;

        private readonly IViewColorizer viewColorizer;

        private readonly IViewNameFormatter viewNameFormatter;

        private readonly ISurfaceFinder surfaceFinder;

        private readonly IViewFactory viewFactory;

        private readonly INewLogger logger;

        private readonly ISelectionFilterFactory selectionFilterFactory;

        private readonly IDocumentCommand documentCommand;

        private readonly IMultilingualTextProvider textProvider;

        /// <summary>
        /// Mutable and empty after construction. ExportIds fills it through SetDocument before
        /// creating the view.
        /// </summary>
        private Document document;
}
