/*
 * Sets up the alignment command and starts it. Start runs once per application to read version
 * info and initialise the translator and the message. AlignToSurface runs per command: it resets
 * the shared state and reads the document's units, then gathers the elements to align. It shows
 * the selection window and hands those elements to the selection provider. Any exception there
 * cancels the licence run and is shown in a dialog with its message and stack trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlignToSurface.Entities.Common;
using AlignToSurface.Entities.Converter;
using AlignToSurface.Entities.Filters;
using AlignToSurface.Entities.Messages.NotAllElementsFoundHostMessageNS;
using AlignToSurface.Entities.MultilangManagerNS;
using AlignToSurface.Entities.SelectionProvider;
using AlignToSurface.Entities.View;
using AlignToSurface.Services;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LicenseManager;
using MultiLan;

namespace AlignToSurface; // the alignment tool's own facade: other parts hold global classes of the same name

internal sealed class RevitApplicationFacade : IApplicationFacade
{
    private IFilterFactory filterFactory;
    private ISelectionView selectionView;
    private ISelectionProvider selectionProvider;
    private UIDocument uIDocument;
    private Document document;
    private IUnitsConverter unitsConverter;

    private readonly ICurrentState currentState;
    private readonly IMultiLangManager multiLangManager;
    private readonly INotAllElementsFoundHostMessage notAllElementsFoundHostMessage;
    private readonly IRevitVersionInfo revitVersionInfo;

    public RevitApplicationFacade(IFilterFactory filterFactory, ISelectionView selectionView,
        ISelectionProvider selectionProvider, IUnitsConverter unitsConverter, ICurrentState currentState,
        INotAllElementsFoundHostMessage notAllElementsFoundHostMessage,
        IRevitVersionInfo revitVersionInfo, IMultiLangManager multiLangManager)
    {
        this.filterFactory = filterFactory;
        this.selectionView = selectionView;
        this.selectionProvider = selectionProvider;
        this.unitsConverter = unitsConverter;
        this.currentState = currentState;
        this.notAllElementsFoundHostMessage = notAllElementsFoundHostMessage;
        this.revitVersionInfo = revitVersionInfo;
        this.multiLangManager = multiLangManager;
    }

    public void AlignToSurface(UIApplication application)
    {
        try
        {
            InitializeData(application);
            var elements = SelectAlignElements();
            // An empty result (no qualifying preselection and the pick was cancelled or empty)
            // ends the command before the window opens.
            if (!elements.Any())
            {
                EnvLicenseManagerProvider.GetInstance().Cancel(application, Assembly.GetExecutingAssembly().Location);
                return;
            }

            selectionView.Show(application);
            selectionProvider.Start(application, elements);
        }
        catch (Exception e)
        {
            EnvLicenseManagerProvider.GetInstance().Cancel(application, Assembly.GetExecutingAssembly().Location);
            var td = new TaskDialog(MultiLanString.GetMultiLang(MultiLangKey.ErrorMessageTitle)) {MainInstruction = e.Message, MainContent = e.StackTrace};
            td.Show();
        }
    }
    
    private void InitializeData(UIApplication application)
    {
        filterFactory.Init();
        // These defaults make each run start in element-picking mode with a User status, which the
        // provider's loop treats as "keep prompting".
        currentState.SelectionMode = SelectionMode.AlignToSelectedElements;
        uIDocument = application.ActiveUIDocument;
        document = uIDocument.Document;
        unitsConverter.SetUnits(document.GetUnits());
        currentState.Status = Status.User;
        currentState.IsHostSelectionStarted = false;
    }

    public void Start(UIControlledApplication application)
    {
        InitializeVersionInfo(application);
        InitializeMultiLang();
        InitializeMessages();
    }

    private void InitializeVersionInfo(UIControlledApplication application)
    {
        revitVersionInfo.ReadVersionNumber(application);
    }

    private void InitializeMultiLang()
    {
        multiLangManager.InitTranslator();
    }

    private void InitializeMessages()
    {
        notAllElementsFoundHostMessage.Init();
    }

    private IList<Element> SelectAlignElements()
    {
        var elements = GetPreselection();
        // Preselection is used only if some of it passes the scatter filter; for example, 3
        // preselected elements with 1 passing gives that 1 element and no prompt, while 0 passing
        // falls back to picking.
        if (!elements.Any())
        {
            return SelectElementsToAlign();
        }
        else
        {
            return elements;
        }
    }

    private IList<Element> GetPreselection()
    {
        return uIDocument.Selection.GetElementIds().Select(document.GetElement)
            .Where(filterFactory.ScatterElementFilter().AllowElement).ToList();
    }

    private IList<Element> SelectElementsToAlign()
    {
        try
        {
            return uIDocument.Selection
                .PickObjects(ObjectType.Element, filterFactory.ScatterElementFilter(),
                    multiLangManager.Translate2(MultiLangKey.FilterSelectElementsToAlign))
                .Select(document.GetElement).ToList();
        }
        catch
        {
            return new List<Element>();
        }
    }
}
