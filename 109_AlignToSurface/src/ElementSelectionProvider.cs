/*
 * Runs one interactive selection session in the active Revit document, then either aligns the
 * given elements or reports a cancellation. Start resets the per-run state and opens a transaction
 * group. It initializes the selection and calls SelectNext repeatedly until an exception from it
 * lets TryFinishSelection end the loop. Everything changed during picking is rolled back, with the
 * view saved before the rollback and restored after it.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeZa.InterfaceTools;
using NordeZa.InterfaceTools.ViewNavigatorNS;
using AlignToSurface.Entities.Common;
using AlignToSurface.Entities.Filters;
using AlignToSurface.Entities.HostElementsCollectorNS;
using AlignToSurface.Entities.Messages.NotAllElementsFoundHostMessageNS;
using AlignToSurface.Entities.SelectedElement;
using AlignToSurface.Entities.SelectionProvider;
using AlignToSurface.Entities.SurfaceAligner;
using LicenseManager;

internal sealed partial class ElementSelectionProvider : ISelectionProvider
{
    private readonly IFilterFactory filterFactory;
    private readonly ISelectedElemFactory selectedElemFactory;
    private readonly ICurrentState currentState;
    private readonly IElementSettings elementSettings;
    private readonly ISurfaceAligner surfaceAligner;
    /// <summary>
    /// Not readonly because Start takes it fresh from WindowTools.ViewNavigator on each run.
    /// </summary>
    private IViewNavigator viewNavigator;
    private readonly IHostElementsCollector hostElementsCollector;
    private readonly INotAllElementsFoundHostMessage notAllElementsFoundHostMessage;
    private readonly IMultiLangTranslator translator;
    private Document document;
    private UIDocument uiDocument;
    private Dictionary<Reference, ISelectedElement> selectedElements;
    private HighliteOptions highliteOptions;
    private IList<Reference> hostReferences;
    /// <summary>
    /// Start resets this to false; after the loop it decides between reporting a cancellation and
    /// aligning.
    /// </summary>
    private bool isCompleted = false;
    private UIApplication uiApplication;

    public ElementSelectionProvider(
        IFilterFactory filterFactory,
        ISelectedElemFactory selectedElemFactory,
        ICurrentState currentState,
        IElementSettings vmFactory,
        ISurfaceAligner surfaceAligner,
        IHostElementsCollector hostElementsCollector,
        INotAllElementsFoundHostMessage notAllElementsFoundHostMessage,
        IMultiLangTranslator langManager)
    {
        this.filterFactory = filterFactory;
        this.selectedElemFactory = selectedElemFactory;
        this.currentState = currentState;
        elementSettings = vmFactory;
        this.surfaceAligner = surfaceAligner;
        this.hostElementsCollector = hostElementsCollector;
        this.notAllElementsFoundHostMessage = notAllElementsFoundHostMessage;
        translator = langManager;
    }

    public void Start(UIApplication uiApp, IList<Element> elements)
    {
        // Every run resets the collections, options and document handles, so a second Start call
        // sees nothing left over from the previous one.
        isCompleted = false;
        uiApplication = uiApp;
        uiDocument = uiApp.ActiveUIDocument;
        document = uiApp.ActiveUIDocument.Document;
        viewNavigator = WindowTools.ViewNavigator;
        selectedElements = new Dictionary<Reference, ISelectedElement>();
        hostReferences = new List<Reference>();
        highliteOptions = new HighliteOptions(uiDocument);

        // The group gathers every temporary change made while picking, so a single RollBack below
        // undoes them all together.
        TransactionGroup tran = new TransactionGroup(document);
        try
        {
            tran.Start();
            InitializeSelection();

            // The only way out is an exception from SelectNext followed by TryFinishSelection
            // returning true; any other exception just leads to another pick.
            while (true)
            {
                try
                {
                    SelectNext();
                }
                catch (Exception)
                {
                    if (TryFinishSelection())
                        break;
                }
            }

            // The view is saved before the rollback and restored after it, so undoing the
            // temporary changes does not leave the user's view changed.
            viewNavigator.Save(uiDocument);
            tran.RollBack();
            viewNavigator.Restore();
        }
        finally
        {
            // This runs even when an exception escapes the loop, so the transaction group is
            // always released.
            tran?.Dispose();
        }

        // Alignment runs only after the group has been rolled back and disposed, so its changes
        // are not undone with the temporary ones.
        if (!isCompleted)
        {
            EnvLicenseManagerProvider.GetInstance().Cancel(uiApplication, System.Reflection.Assembly.GetExecutingAssembly().Location);
        }
        else
        {
            AlignElements(elements);
        }
    }
}
